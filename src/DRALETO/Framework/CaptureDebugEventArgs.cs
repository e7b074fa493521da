/*
 * Read-only event data for a capture comparison: a threshold, the current and previous measured
 * values, and a count of slides captured. The constructor fixes all of them.
 */
using System;

namespace DRALETO.Framework
{
	/// <summary>
	/// Summary description for CaptureDebugEventArgs.
	/// </summary>
	public class CaptureDebugEventArgs : System.EventArgs
	{

		#region ThresholdEventArgs
		/// <summary>
		/// The parameter order (threshold, current, previous, count) differs from the property
		/// order below, so callers passing positional arguments must follow this order.
		/// </summary>
		public CaptureDebugEventArgs(double threshold, double currentvalue, double previousvalue, int slidescaptured)
		{
			this._threshold = threshold;
			this._currentValue = currentvalue;
			this._previousValue = previousvalue;
			this._slidesCaptured = slidescaptured;
		}
		#endregion
	
		#region SlidesCaptured
		private int _slidesCaptured;
		public int SlidesCaptured{get{return this._slidesCaptured;}}
		#endregion

		#region PreviousValue
		private double _previousValue;
		public double PreviousValue{get{return this._previousValue;}}
		#endregion
		#region CurrentValue
		private double _currentValue;
		public double CurrentValue{get{return this._currentValue;}}
		#endregion
		#region Threshold
		private double _threshold;
		public double Threshold{get{return this._threshold;}}
		#endregion
		
	}
}
