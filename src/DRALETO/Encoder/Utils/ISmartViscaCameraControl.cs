using System;
using DRALETO.Framework.Logging;

namespace DRALETO.Encoder.Utils
{
	/*
	from the doco for the IP cameras.  363pages

	Control for Serial RS-422 connections -

		115.2Kbit/s, 1 Start bit, 8 Data Bit, No Parity bit, 1 Stop bit
		
		7 Address 
		No flow control (S/W H/W)

	Note  1 MSB must be set to 1.
	Note  2 LSB must be set to 0
	Note  3 Only when DIP switch on the back of the camera is set to ON this command via RSA-422 will be accepted.
	Note  2 For network ID, LSB is assigned to 0
	Note  3 Only when DIP switch on the back of the camera is set to ON this command via network will be accepted.
	Note  4 3Fh is a special command to set protocol mode. (DIP switch #2 must be set to ON to receive this command).

	https://www.bsccomponents.com/blog/pan-and-tilt-function-of-pan-tilt-camera-represented-by-pelco-d-protocol/


		eg.  BCU


	*/


	/// <summary>
	/// Control for ISmart Visca cameras
	/// </summary>
	public class ISmartViscaCameraControl : CameraControl
	{
		/// <summary>
		/// The address byte is 0x80 plus the camera number, so camera 1 is 0x81 and camera 7 is
		/// 0x87.
		/// </summary>
		private const byte ISmartViscaFirstCameraNumber = 0x81;
		private const byte ISmartViscaPanSpeedMin = 0x00;
		private const byte ISmartViscaTiltSpeedMin = 0x00;
		private const byte ISmartViscaPanSpeedMax = 40;
		private const byte ISmartViscaTiltSpeedMax = 40;

		internal ISmartViscaCameraControl()
		{
			// ZoomSpeed is a percentage; 100 gives the top zoom step 7.
			this.ZoomSpeed = 100;
		}

		/// <summary>
		/// CameraNumber is taken to start at 1; camera 0 would give 0x80, and values that push the
		/// sum past 0xFF wrap when cast to byte.
		/// </summary>
		private byte ISmartViscaCameraNumber
		{
			get
			{
				return (byte)(ISmartViscaFirstCameraNumber + this.CameraNumber - 1);
			}
		}

		/// <summary>
		/// PanSpeed is a percentage scaled onto 0..40 and truncated; 50 gives 20 and 99 gives 39.
		/// Nothing clamps it, so values above 100 exceed 40.
		/// </summary>
		private byte ISmartViscaPanSpeed
		{
			get
			{
				return (byte)((decimal)this.PanSpeed / 100m * ISmartViscaPanSpeedMax);
			}
		}

		/// <summary>
		/// TiltSpeed uses the same percentage-to-0..40 scaling as pan, truncated toward zero.
		/// </summary>
		private byte ISmartViscaTiltSpeed
		{
			get
			{
				return (byte)((decimal)this.TiltSpeed / 100m * ISmartViscaTiltSpeedMax);
			}
		}

		/// <summary>
		/// The zoom speed goes in the low nibble and 0x2 in the high nibble marks zoom in; a speed
		/// of 5 gives 0x25.
		/// </summary>
		private byte ISmartViscaZoomInSpeed
		{
			get
			{
				var zoomSpeed = normalizeZoomSpeed(this.ZoomSpeed);

				return (byte)(zoomSpeed + 0x20);
			}
		}

		/// <summary>
		/// Here 0x3 in the high nibble marks zoom out; a speed of 5 gives 0x35.
		/// </summary>
		private byte ISmartViscaZoomOutSpeed
		{
			get
			{
				var zoomSpeed = normalizeZoomSpeed(this.ZoomSpeed);

				return (byte)(zoomSpeed + 0x30);
			}
		}

		/// <summary>
		/// Each frame is the address byte, the command bytes, then 0xFF as the terminator. Pan/tilt
		/// frames carry the two speed bytes followed by the pan and tilt direction codes.
		/// </summary>
		protected override byte[] GetCommand(Command command)
		{
			switch (command)
			{
				case Command.MoveDown:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x01, this.ISmartViscaPanSpeed, this.ISmartViscaTiltSpeed, 0x03, 0x02, 0xFF };
				case Command.GoPreset1:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x00, 0xFF };
				case Command.GoPreset2:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x01, 0xFF };
				case Command.GoPreset3:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x02, 0xFF };
				case Command.GoPreset4:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x03, 0xFF };
				case Command.GoPreset5:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x04, 0xFF };
				case Command.GoPreset6:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x05, 0xFF };
				case Command.Home:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x04, 0xFF };
				case Command.Init:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x51, 0xFF };
				case Command.MoveLeft:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x01, this.ISmartViscaPanSpeed, this.ISmartViscaTiltSpeed, 0x01, 0x03, 0xFF };
				case Command.MoveLeftDown:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x01, this.ISmartViscaPanSpeed, this.ISmartViscaTiltSpeed, 0x01, 0x02, 0xFF };
				case Command.MoveLeftUp:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x01, this.ISmartViscaPanSpeed, this.ISmartViscaTiltSpeed, 0x01, 0x01, 0xFF };
				case Command.MoveStop:
					// Stop sends fixed speeds of 1 with both direction codes at 3, so the speed
					// settings have no effect here.
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x01, 0x01, 0x01, 0x03, 0x03, 0xFF };
				case Command.PowerOff:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x00, 0x03, 0xFF };
				case Command.PowerOn:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x00, 0x02, 0xFF };
				case Command.Reset:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x05, 0xFF };
				case Command.MoveRight:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x01, this.ISmartViscaPanSpeed, this.ISmartViscaTiltSpeed, 0x02, 0x03, 0xFF };
				case Command.MoveRightDown:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x01, this.ISmartViscaPanSpeed, this.ISmartViscaTiltSpeed, 0x02, 0x02, 0xFF };
				case Command.MoveRightUp:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x01, this.ISmartViscaPanSpeed, this.ISmartViscaTiltSpeed, 0x02, 0x01, 0xFF };
				case Command.SetPreset1:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x01, 0x00, 0xFF };
				case Command.SetPreset2:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x01, 0x01, 0xFF };
				case Command.SetPreset3:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x01, 0x02, 0xFF };
				case Command.SetPreset4:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x01, 0x03, 0xFF };
				case Command.SetPreset5:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x01, 0x04, 0xFF };
				case Command.SetPreset6:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x01, 0x05, 0xFF };
				case Command.MoveUp:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x06, 0x01, this.ISmartViscaPanSpeed, this.ISmartViscaTiltSpeed, 0x03, 0x01, 0xFF };
				case Command.ZoomIn:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x07, this.ISmartViscaZoomInSpeed, 0xFF };
				case Command.ZoomOut:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x07, this.ISmartViscaZoomOutSpeed, 0xFF };
				case Command.ZoomStop:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x07, 0x00, 0xFF };
					
				case Command.UnInit:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x50, 0xFF };

                //* Set goto preset to 5,  activated by  - decoder video out sends 80 (first sequence number)
                //* Set goto preset to 6,  activated by  - decoder video out sends 81 (second sequence number)
                case Command.GoPreset80:
					// GoPreset80 and GoPreset81 produce the same bytes as UnInit and Init
					// respectively.
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x50, 0xFF };
				case Command.GoPreset81:
					return new byte[] { this.ISmartViscaCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x51, 0xFF };

				default:
					// Any command without a frame here throws, so a new Command value needs a case
					// before it can be sent.
					throw new ArgumentOutOfRangeException("command");
			}
		}


		/// <summary>
		/// UnInit goes out before the base close so the link is still open for it. A failure is
		/// logged instead of thrown, and the port is closed anyway, so Close never throws from
		/// this class.
		/// </summary>
		public override void Close()
		{
			try
			{
				if (this.IsOpen)
				{
					SendCommand(Command.UnInit);
					base.Close();
				}
			}
			catch (Exception ex)
			{
				Logger.Log(ex);
				base.Close();
			}
		}


		/// <summary>
		/// A 0..100 percentage maps onto the 0..7 range that fits the nibble, truncated; 50 gives 3
		/// and 100 gives 7. Results outside that range are clamped.
		/// </summary>
		private static int normalizeZoomSpeed(int zoomSpeed)
		{
			int normalized = (int)(zoomSpeed * 7.0 / 100.0);

			if (normalized > 7)
				normalized = 7;

			else if (normalized < 0)
				normalized = 0;
			return normalized;
		}
	}
}
