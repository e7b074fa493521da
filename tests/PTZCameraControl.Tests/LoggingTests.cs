/*
 * Checks that Logger.Log output reaches the Trace listeners with its severity, using a collecting
 * listener that the file tests also reuse.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DRALETO.Framework.Logging;
using Xunit;

namespace PTZCameraControl.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// Only WriteLine is recorded and Write calls are dropped; the lock guards the list in case
        /// listeners are called from more than one thread.
        /// </summary>
        internal class RecordingListener : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { lock (Lines) Lines.Add(message); }
        }

        [Fact]
        public void LogReachesTraceWithMessageAndSeverity()
        {
            var listener = new RecordingListener();
            Trace.Listeners.Add(listener);
            try
            {
                Logger.Log("camera moved left", TraceEventType.Warning);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // The recorded line is expected to carry the severity as "[Warning]" together with the
            // message.
            Assert.Contains(listener.Lines, l => l.Contains("[Warning]") && l.Contains("camera moved left"));
        }
    }
}
