using System;

namespace DRALETO.Encoder.Utils
{
	/// <summary>
	/// Class to control a Bicom IP Camera
	/// </summary>
	public class BicomIPCameraControl : CameraControl, IDisposable
	{
        #region ●●●●● 构造方法 Constructor
        /// <summary>
		/// Initializes a new instance of the <see cref="BicomIPCameraControl"/> class.
		/// </summary>
		public BicomIPCameraControl()
		{
			// Set flags
			this.IPCamera = true;
		}
        #endregion

        #region ● CameraControl overrides

        /// <summary>
        /// Sends the command over http.
        /// </summary>
        /// <param name="command">The command.</param>
        public override void SendCommand(Command command)
		{
			// The command ID is the same for all commands.
			var cmd = "0x09A5";

			// Compose HTTP command
			var httpString = "http://" + this.PortName + "/rcp.xml?command=" + cmd + "&type=P_OCTET&direction=WRITE&num=1&payload=" + getPayload(command);

			// The URL is logged without credentials; they travel only in the Authorization header
			// added by SendHttpRequest.
			DRALETO.Framework.Logging.Logger.Log("Sending IP camera command " + httpString);
            // Send HTTP command
            AxisIPCameraControl.SendHttpRequest(httpString, this.UserName, this.Password);
		}

		/// <summary>
		/// Opens the port. Redundant for an IP camera as there
		/// is nothing to open.
		/// </summary>
		public override void Open()
		{
			this.IsOpen = true;
		}

		/// <summary>
		/// Opens the port. Redundant for an IP camera as there
		/// is nothing to open.
		/// </summary>
		/// <param name="portName">Port name</param>
		public override void Open(string portName)
		{
			this.PortName = portName;
			this.IsOpen = true;
		}

		/// <summary>
		/// Closes the port. Redundant for an IP camera as there
		/// is nothing to close.
		/// </summary>
		public override void Close()
		{
			this.IsOpen = false;
		}
		#endregion

		static string getSpeed(int speed)
		{
			// Scales 0-100 onto a single hex digit 0-F with truncation, e.g. 50 gives 7.5, so "7";
			// out-of-range input is clamped.
			var normalizedSpeed = (int)(speed * 15d / 100d);
			if (normalizedSpeed > 15)
				normalizedSpeed = 15;
			else if (normalizedSpeed < 0)
				normalizedSpeed = 0;

			// Format "X" with a value of 0-15 always gives one character, which the fixed-width
			// payload strings below rely on.
			return normalizedSpeed.ToString("X");
		}

		private string getPayload(Command command)
		{
			// Movement cases append six hex digits to this prefix; a leading 8 in a nibble marks
			// the opposite direction from 0, e.g. MoveRight with PanSpeed 100 appends "8F0000".
			var cmd = "0x800006011085";

			switch (command)
			{
				case Command.MoveDown:
					cmd += "000" + getSpeed(this.TiltSpeed) + "00";
					break;
				case Command.GoPreset1:
					cmd = "0x80000201B080070501";
					break;
				case Command.GoPreset2:
					cmd = "0x80000201B080070502";
					break;
				case Command.GoPreset3:
					cmd = "0x80000201B080070503";
					break;
				case Command.GoPreset4:
					cmd = "0x80000201B080070504";
					break;
				case Command.GoPreset5:
					cmd = "0x80000201B080070505";
					break;
				case Command.GoPreset6:
					cmd = "0x80000201B080070506";
					break;
				// Home, Init, power and Reset return the bare prefix with no movement digits
				// appended.
				case Command.Home:
					break;
				case Command.Init:
					break;
				case Command.MoveLeft:
					cmd += "0" + getSpeed(this.PanSpeed) + "0000";
					break;
				case Command.MoveLeftDown:
					cmd += "0" + getSpeed(this.PanSpeed) + "0" + getSpeed(this.TiltSpeed) + "00";
					break;
				case Command.MoveLeftUp:
					cmd += "0" + getSpeed(this.PanSpeed) + "8" + getSpeed(this.TiltSpeed) + "00";
					break;
				case Command.MoveStop:
					cmd += "000000";
					break;
				case Command.PowerOff:
					break;
				case Command.PowerOn:
					break;
				case Command.Reset:
					break;
				case Command.MoveRight:
					cmd += "8" + getSpeed(this.PanSpeed) + "0000";
					break;
				case Command.MoveRightDown:
					cmd += "8" + getSpeed(this.PanSpeed) + "0" + getSpeed(this.TiltSpeed) + "00";
					break;
				case Command.MoveRightUp:
					cmd += "8" + getSpeed(this.PanSpeed) + "8" + getSpeed(this.TiltSpeed) + "00";
					break;
				case Command.SetPreset1:
					cmd = "0x80000201B080070401";
					break;
				case Command.SetPreset2:
					cmd = "0x80000201B080070402";
					break;
				case Command.SetPreset3:
					cmd = "0x80000201B080070403";
					break;
				case Command.SetPreset4:
					cmd = "0x80000201B080070404";
					break;
				case Command.SetPreset5:
					cmd = "0x80000201B080070405";
					break;
				case Command.SetPreset6:
					cmd = "0x80000201B080070406";
					break;
				case Command.MoveUp:
					cmd += "008" + getSpeed(this.TiltSpeed) + "00";
					break;
				case Command.ZoomIn:
					cmd += "00008" + getSpeed(this.ZoomSpeed);
					break;
				case Command.ZoomOut:
					cmd += "00000" + getSpeed(this.ZoomSpeed);
					break;
				case Command.ZoomStop:
					cmd += "000000";
					break;
			}

			return cmd;
		}

		public void Dispose()
		{
		}
	}
}
