using System;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace DRALETO.Framework.Logging
{
    /// <summary>
    /// Writes messages through Enterprise Library logging, with the severity as the entry's
    /// category, the same way Utilities writes its entries.
    /// </summary>
    public class Logger
    {
        private Logger()
        {
        }

        public static void Log(string message)
        {
            Log(message, TraceEventType.Information);
        }

        public static void Log(string message, TraceEventType severity)
        {
            LogEntry theLogEntry = new LogEntry();
            theLogEntry.Message = message;
            theLogEntry.Severity = severity;
            theLogEntry.Categories.Add(theLogEntry.Severity.ToString());
            Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(theLogEntry);
        }

        public static void Log(Exception e)
        {
            Log(Utilities.ComposeExceptionMessage(e), TraceEventType.Error);
        }
    }
}
