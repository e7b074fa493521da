/*
 * Read-only event data with a text message from a thread, set once by the constructor.
 */
using System;

namespace DRALETO.Framework
{
	public class ThreadMessageEventArgs : EventArgs
	{
		private string _messageFromThread;
		public string MessageFromThread{get{return _messageFromThread;}}

		public ThreadMessageEventArgs(string message)
		{
			this._messageFromThread = message;
		}

	}
}
