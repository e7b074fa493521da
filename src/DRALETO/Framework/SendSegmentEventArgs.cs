/*
 * Read-only event data for one sent segment of a file: its name, byte count, byte offset, elapsed
 * seconds and an exception. The constructor fixes all five values. The exception is whatever the
 * caller passes, possibly null.
 */
using System;

namespace DRALETO.Framework
{
	public class SendSegmentEventArgs : EventArgs
	{
		private Exception _ex;
		private int _byteCount;
		private int _offsetBytes;
		private string _fileName;
		private double _elapsedSeconds;

		public SendSegmentEventArgs(Exception ex, int byteCount, int offsetBytes, string fileName, double elapsedSeconds)
		{
			this._ex = ex;
			this._byteCount = byteCount;
			this._offsetBytes = offsetBytes;
			this._fileName = fileName;
			this._elapsedSeconds = elapsedSeconds;
		}

		public Exception SendSegmentException{get{return this._ex;}}
		public int ByteCount{get{return this._byteCount;}}
		public int OffsetBytes{get{return this._offsetBytes;}}
		public string Filename{get{return this._fileName;}}
		public double ElapsedSeconds{get{return this._elapsedSeconds;}}
	}
}
