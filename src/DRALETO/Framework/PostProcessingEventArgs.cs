/*
 * Event data with an exception from post-processing; the message constructor builds a plain
 * Exception that was never thrown.
 */
using System;

namespace DRALETO.Framework
{
	public class PostProcessingEventArgs : EventArgs
	{
		private Exception _exception;
		public Exception Exception{get{return _exception;}}

		public PostProcessingEventArgs(Exception exception)
		{
			this._exception = exception;
		}
		public PostProcessingEventArgs(string message)
		{
			this._exception = new Exception(message);
		}

	}
}
