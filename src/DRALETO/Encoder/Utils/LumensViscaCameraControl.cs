namespace DRALETO.Encoder.Utils
{
	/// <summary>
	/// Control for Lumens Visca cameras
	/// </summary>
	public class LumensViscaCameraControl : SonyCameraControl
	{
		/// <summary>
		/// All commands and addressing come from SonyCameraControl unchanged.
		/// </summary>
		public LumensViscaCameraControl()
		{
		}
	}
}
