/*
 * Carries an exception from a worker thread. The string constructor wraps the message in a new
 * Exception, so that exception has no stack trace.
 */
using System;

namespace DRALETO.Framework
{
	public class ThreadErrorEventArgs : EventArgs
	{
		private Exception _exceptionFromThread;
		public Exception ExceptionFromThread{get{return _exceptionFromThread;}}

		public ThreadErrorEventArgs(Exception exception)
		{
			this._exceptionFromThread = exception;
		}
        public ThreadErrorEventArgs(string message)
		{
			this._exceptionFromThread = new Exception(message);
		}

	}
}
