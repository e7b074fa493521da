/*
 * A serializable pair of source and destination path strings; both are settable and null until
 * assigned.
 */
using System;

namespace DRALETO.Framework
{
	/// <summary>
	/// Summary description for FilePackage.
	/// </summary>
	[Serializable]
	public class FilePackage
	{
		string _source;
		public string Source{get{return _source;}set{_source = value;}}

		string _destination;
		public string Destination{get{return _destination;}set{_destination = value;}}
	}
}
