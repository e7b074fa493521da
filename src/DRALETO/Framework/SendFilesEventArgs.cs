/*
 * Settable counts of queued files and queued bytes, both starting at zero; the byte count is a
 * 32-bit int.
 */
using System;

namespace DRALETO.Framework
{
	/// <summary>
	/// Summary description for SendFilesEventArgs.
	/// </summary>
	public class SendFilesEventArgs : EventArgs
	{
		int _filesInQueue=0;
		public int FilesInQueue{get{return _filesInQueue;}set{_filesInQueue = value;}}

		int _bytesInQueue=0;
		public int BytesInQueue{get{return _bytesInQueue;}set{_bytesInQueue = value;}}
	}
}
