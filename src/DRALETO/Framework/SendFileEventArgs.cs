using System;

namespace DRALETO.Framework
{
	/// <summary>
	/// Summary description for SendFileEventArgs.
	/// </summary>
	public class SendFileEventArgs : EventArgs
	{
		/// <summary>
		/// Filename has no default value and stays null unless it is set.
		/// </summary>
		string _filename;
		public string Filename{get{return _filename;}set{_filename = value;}}
	}
}
