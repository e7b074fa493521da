using System;
using System.Drawing;

namespace DRALETO.Framework
{
	/// <summary>
	/// Carries the frame image of a capture event.
	/// </summary>
	public class CaptureFrameEventArgs : EventArgs
	{
		private Image _frameImage;
		public Image FrameImage
		{
			get{return _frameImage;}
			set{_frameImage = value;}
		}
	}
}
