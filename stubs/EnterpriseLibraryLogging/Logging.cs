// Stand-in for Microsoft Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging),
// which no package registry here serves. It holds only the members this code base calls, and
// writes each entry to System.Diagnostics.Trace instead of the configured Enterprise Library sinks.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>
    /// One log message with its title, severity and categories.
    /// </summary>
    public class LogEntry
    {
        public LogEntry()
        {
            Categories = new List<string>();
            Severity = TraceEventType.Information;
        }

        public string Message { get; set; }

        public string Title { get; set; }

        public TraceEventType Severity { get; set; }

        public ICollection<string> Categories { get; set; }
    }

    /// <summary>
    /// Writes log entries to the Trace listeners.
    /// </summary>
    public static class Logger
    {
        public static void Write(LogEntry log)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}: {3} (categories: {4})",
                DateTime.Now, log.Severity, log.Title, log.Message, string.Join(", ", log.Categories)));
        }
    }
}
