/*
 * Event data with a progress percentage that is fixed at construction, and a polling number that
 * handlers can later overwrite through its setter.
 */
using System;

namespace DRALETO.Framework
{
	public class BasicEditEventArgs : EventArgs
	{
		private int _percentComplete;
		public int PercentComplete{get{return _percentComplete;}}

		private int _pollingNumber;
		public int PollingNumber{get{return _pollingNumber;} set{this._pollingNumber = value;}}

		public BasicEditEventArgs(int percentComplete, int pollingNumber)
		{
			this._percentComplete = percentComplete;
			this._pollingNumber = pollingNumber;
		}
	}
}
