/*
 * Event data holding a settable slide-transition image; it only stores the reference and never
 * disposes the image.
 */
using System;
using System.Drawing;

namespace DRALETO.Framework
{
	/// <summary>
	/// Summary description for SlideTransitionEventArgs.
	/// </summary>
	public class SlideTransitionEventArgs : EventArgs
	{
		private Image _transitionImage;
		public Image TransitionImage
		{
			get{return _transitionImage;}
			set{_transitionImage = value;}
		}
	}
}
