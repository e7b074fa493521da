/*
 * Event data with an exception for a directory-creation failure. The string constructor wraps the
 * message in a new Exception that was never thrown, so its StackTrace is null.
 */
using System;

namespace DRALETO.Framework
{
	public class CreateDirectoryErrorEventArgs : EventArgs
	{
		private Exception _exception;
		public Exception Exception{get{return _exception;}}

		public CreateDirectoryErrorEventArgs(Exception exception)
		{
			this._exception = exception;
		}
        public CreateDirectoryErrorEventArgs(string message)
		{
			this._exception = new Exception(message);
		}

	}
}
