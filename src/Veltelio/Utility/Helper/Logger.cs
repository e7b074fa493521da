/*
 * Forwards log calls to DRALETO.Framework.Logging.Logger; the message-only overload logs at
 * Verbose level, and exceptions are passed through whole.
 */
namespace Veltelio.Utility.Helper;

using System.Diagnostics;

using DRALETO.Framework.Logging;

class Logger
{
    public static void Log(string message, TraceEventType eventType)
    {
        DRALETO.Framework.Logging.Logger.Log(message, eventType);
    }
    public static void Log(string message)
    {
        DRALETO.Framework.Logging.Logger.Log(message, TraceEventType.Verbose);
    }

    public static void Log(System.Exception ex)
    {
        DRALETO.Framework.Logging.Logger.Log(ex);
    }
}
