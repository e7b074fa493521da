using System;
using System.Linq;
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


	public class PelcoDCameraControl : CameraControl
	{
		/// <summary>
		/// Pelco-D addresses are sent as-is, so CameraNumber is used directly as the address byte.
		/// </summary>
		private const byte Pelco_DFirstCameraNumber = 0x00;
		private const byte Pelco_DPanSpeedMin = 0x00;
		private const byte Pelco_DTiltSpeedMin = 0x00;
		private const byte Pelco_DPanSpeedMax = 0x3F;
		private const byte Pelco_DTiltSpeedMax = 0x3F;
		private const byte Pelco_DZoomSpeedMin = 0x00;
		private const byte Pelco_DZoomSpeedMax = 0x09;

		private byte Pelco_DCameraNumber
		{
			get
			{
				return this.CameraNumber;
			}
		}

		/// <summary>
		/// A percentage is scaled onto 0..0x3F (63) and truncated; 50 gives 31.
		/// </summary>
		private byte Pelco_DPanSpeed
		{
			get
			{
				return (byte)((decimal)this.PanSpeed / 100m * Pelco_DPanSpeedMax);
			}
		}

		private byte Pelco_DTiltSpeed
		{
			get
			{
				return (byte)((decimal)this.TiltSpeed / 100m * Pelco_DTiltSpeedMax);
			}
		}

		/// <summary>
		/// A percentage is scaled onto 0..9; 50 gives 4 and 100 gives 9.
		/// </summary>
		private byte Pelco_DZoomSpeed
		{
			get
			{
				return (byte)((decimal)this.ZoomSpeed / 100m * Pelco_DZoomSpeedMax);
			}
		}


		/// <summary>
		/// The checksum goes in byte 6 and is the sum of bytes 1 to 5 modulo 256; the 0xFF sync
		/// byte is left out. The array is modified in place and must have at least 7 bytes.
		/// </summary>
		private static Byte[] addChecksumModulo256(Byte[] input)
		{
			input[6] = (Byte)((input[1] + input[2] + input[3] + input[4] + input[5]) % 256);

			return input;
		}


		protected override byte[] GetCommand(Command command)
		{
			switch (command)
			{
				case Command.Home:
					// Every frame is 7 bytes: sync, address, command1, command2, data1, data2,
					// checksum.
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x22, 0x00 });
				case Command.Init:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
				case Command.MoveUp:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x08, 0x00, Pelco_DTiltSpeed, 0x00 });
				case Command.MoveDown:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x10, 0x00, Pelco_DTiltSpeed, 0x00 });
				case Command.MoveLeft:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x04, Pelco_DPanSpeed, 0x00, 0x00 });
				case Command.MoveRight:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x02, Pelco_DPanSpeed, 0x00, 0x00 });
				case Command.MoveLeftUp:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x0C, Pelco_DPanSpeed, Pelco_DTiltSpeed, 0x00 });
				case Command.MoveLeftDown:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x14, Pelco_DPanSpeed, Pelco_DTiltSpeed, 0x00 });
				case Command.MoveRightDown:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x12, Pelco_DPanSpeed, Pelco_DTiltSpeed, 0x00 });
				case Command.MoveRightUp:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x0A, Pelco_DPanSpeed, Pelco_DTiltSpeed, 0x00 });
				case Command.MoveStop:
					// Stop, power, reset and ZoomStop all send the same all-zero command frame.
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
				case Command.PowerOff:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
				case Command.PowerOn:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
				case Command.Reset:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
				case Command.GoPreset1:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x01, 0x00 });
				case Command.GoPreset2:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x02, 0x00 });
				case Command.GoPreset3:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x03, 0x00 });
				case Command.GoPreset4:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x04, 0x00 });
				case Command.GoPreset5:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x05, 0x00 });
				case Command.GoPreset6:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x06, 0x00 });
				case Command.SetPreset1:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x01, 0x00 });
				case Command.SetPreset2:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x02, 0x00 });
				case Command.SetPreset3:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x03, 0x00 });
				case Command.SetPreset4:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x04, 0x00 });
				case Command.SetPreset5:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x05, 0x00 });
				case Command.SetPreset6:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x06, 0x00 });

				// Zoom In has to be address <3> of machine enabled to respond  to 25 or 37 (extended zoom speed in once)
				// Zoom out has to be address <4> of machine - enabled to respond to 31, 63   or  39  (extended zoom speed out once)
				case Command.ZoomIn:
					// Zoom sends two checksummed 7-byte frames back to back, so the result is 14
					// bytes.
					byte[] cameraZoom = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x25, 0x00, Pelco_DZoomSpeed, 0x00 });
					byte[] cameraFocusFar = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x20, 0x20, 0x00, 0x00 });

					// join
					return cameraZoom.Concat(cameraFocusFar).ToArray();

				case Command.ZoomOut:
					// ZoomOut begins with the same first frame as ZoomIn; only the second frame
					// differs.
					byte[] cameraZoom1 = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x25, 0x00, Pelco_DZoomSpeed, 0x00 });
					byte[] cameraFocusNear = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x40, 0x40, 0x00, 0x00 });

					return cameraZoom1.Concat(cameraFocusNear).ToArray();

				case Command.ZoomStop:
					return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
				
				default:
					throw new ArgumentOutOfRangeException("command");
			}
		}
	}
}
