using System;

namespace DRALETO.Encoder.Utils
{
	/// <summary>
	/// Class to control a Sony camera
	/// </summary>
	public class SonyCameraControl : CameraControl
	{
		/// <summary>
		/// The default camera number when the library is initialized
		/// </summary>
		protected const byte SonyFirstCameraNumber = 0x81;

		/// <summary>
		/// The minimum value that can be send to the Sony camera
		/// as pan speed
		/// </summary>
		const byte SonyPanSpeedMin = 0x00;

		/// <summary>
		/// The minimum value that can be send to the Sony camera
		/// as tilt speed
		/// </summary>
		const byte SonyTiltSpeedMin = 0x00;

		/// <summary>
		/// The maximum value that can be send to the Sony camera
		/// as pan speed
		/// </summary>
		const byte SonyPanSpeedMax = 0x18;

		/// <summary>
		/// The maximum value that can be send to the Sony camera
		/// as tilt speed
		/// </summary>
		const byte SonyTiltSpeedMax = 0x18;

		/// <summary>
		/// Initializes a new instance of the <see cref="SonyCameraControl" /> class.
		/// </summary>
		internal SonyCameraControl()
		{
			// The base keeps ZoomSpeed on a 0-100 scale and normalizeZoomSpeed maps it down to
			// 0-7, so 100 here gives the top zoom step 7 until ZoomSpeed is set.
			ZoomSpeed = 100;
		}

		/// <summary>
		/// Gets the current camera number
		/// </summary>
		protected byte SonyCameraNumber
		{
			// Default camera number it's 0x81 (Camera 1), so just need to increment that value
			// by the camera number (1 to 7)
			get { return (byte) (SonyFirstCameraNumber + CameraNumber - 1); }
		}

		/// <summary>
		/// Gets the sony pan speed.
		/// </summary>
		protected byte SonyPanSpeed
		{
			// PanSpeed is a 0-100 percentage scaled onto 0x00-0x18 and truncated, e.g. 50 gives 50
			// * 24 / 100 = 12 (0x0C); the cast to byte is not clamped, so values above 100 or
			// below 0 are passed through unchecked.
			get { return (byte) ((decimal) PanSpeed * SonyPanSpeedMax / 100); }
		}

		/// <summary>
		/// Gets the sony tilt speed.
		/// </summary>
		protected byte SonyTiltSpeed
		{
			// Same scaling as pan: TiltSpeed 100 gives 0x18, 10 gives 2.4 truncated to 2.
			get { return (byte) ((decimal) TiltSpeed * SonyTiltSpeedMax / 100); }
		}

		/// <summary>
		/// Gets the sony zoom in speed.
		/// </summary>
		protected byte SonyZoomInSpeed
		{
			// The high nibble 0x2 selects the tele direction and the low nibble carries the 0-7
			// speed, e.g. ZoomSpeed 100 gives 0x27.
			get { return (byte) (0x20 + normalizeZoomSpeed(ZoomSpeed)); }
		}

		/// <summary>
		/// Gets the sony zoom out speed.
		/// </summary>
		protected byte SonyZoomOutSpeed
		{
			// The high nibble 0x3 selects the wide direction; ZoomSpeed 50 gives 3.5 truncated to
			// 3, so 0x33.
			get { return (byte) (0x30 + normalizeZoomSpeed(ZoomSpeed)); }
		}

		/// <summary>
		/// Gets the command.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentOutOfRangeException">command</exception>
		protected override byte[] GetCommand(Command command)
		{
			// Every packet starts with the address byte from SonyCameraNumber and ends with 0xff;
			// callers send the returned array as is, so any new case must keep both.
			switch (command)
			{
				case Command.MoveDown:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x01, // Normal mode
						SonyPanSpeed, // Pan (highest settable value = x18)
						SonyTiltSpeed, // Tilt (highest settable value = x18)
						0x03, // Pan (3=Stopped)
						0x02, // Tilt (2=Moving down)
						0xff // Terminator
					};

				case Command.GoPreset1:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x02, // Preset function
						0x00, // Preset number, in hex
						0xff // Terminator
					};

				case Command.GoPreset2:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x02, // Preset function
						0x01, // Preset number, in hex
						0xff // Terminator
					};

				case Command.GoPreset3:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x02, // Preset function
						0x02, // Preset number, in hex
						0xff // Terminator
					};

				case Command.GoPreset4:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x02, // Preset function
						0x03, // Preset number, in hex
						0xff // Terminator
					};

				case Command.GoPreset5:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x02, // Preset function
						0x04, // Preset number, in hex
						0xff // Terminator
					};

				case Command.GoPreset6:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x02, // Preset function
						0x05, // Preset number, in hex
						0xff // Terminator
					};

				case Command.Home:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x04, // Home position command
						0xff // Terminator
					};

				// This returns two packets in one array, each ending in its own 0xff, and is the
				// only case not addressed to SonyCameraNumber.
				case Command.Init:
					return new byte[]
					{
						0x88, // Number equal to 0x08, adapted to the communication port used
						0x30, // Address (Broadcast)
						0x01, // Command: Setting
						0xff, // Terminator
						0x88, // Number equal to 0x08, adapted to the communication port used
						0x01, // Command: Command
						0x00, // Command: Address set
						0x01, // Command: Broadcast
						0xff // Terminator
					};

				case Command.MoveLeft:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x01, // Normal mode
						SonyPanSpeed, // Pan (highest settable value = x18)
						SonyTiltSpeed, // Tilt (highest settable value = x18)
						0x01, // Pan (1=Moving left)
						0x03, // Tilt (3=Stopped)
						0xff // Terminator
					};

				case Command.MoveLeftDown:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x01, // Normal mode
						SonyPanSpeed, // Pan (highest settable value = x18)
						SonyTiltSpeed, // Tilt (highest settable value = x18)
						0x01, // Pan (1=Moving left)
						0x02, // Tilt (2=Moving down)
						0xff // Terminator
					};

				case Command.MoveLeftUp:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x01, // Normal mode
						SonyPanSpeed, // Pan (highest settable value = x18)
						SonyTiltSpeed, // Tilt (highest settable value = x18)
						0x01, // Pan (1=Moving left towards the end)
						0x01, // Tilt (1=Moving up)
						0xff // Terminator
					};

				// Stop still carries nonzero speed bytes; only the two direction bytes of 0x03
				// stop the motion.
				case Command.MoveStop:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x01, // Normal mode
						0x01, // Pan speed
						0x01, // Tilt speed
						0x03, // Pan (3=Stopped)
						0x03, // Tilt (3=Stopped)
						0xff // Terminator
					};

				case Command.PowerOff:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x00, // Power command
						0x03, // Power off execution
						0xff // Terminator
					};

				case Command.PowerOn:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x00, // Power command
						0x02, // Power on execution
						0xff // Terminator
					};

				case Command.Reset:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x05, // Reset position command
						0xff // Terminator
					};

				case Command.MoveRight:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x01, // Normal mode
						SonyPanSpeed, // Pan (highest settable value = x18)
						SonyTiltSpeed, // Tilt (highest settable value = x18)
						0x02, // Pan (2=Moving right towards the middle)
						0x03, // Tilt (3=Stopped)
						0xff // Terminator
					};

				case Command.MoveRightDown:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x01, // Normal mode
						SonyPanSpeed, // Pan (highest settable value = x18)
						SonyTiltSpeed, // Tilt (highest settable value = x18)
						0x02, // Pan (2=Moving right towards the middle)
						0x02, // Tilt (2=Moving down)
						0xff // Terminator
					};

				case Command.MoveRightUp:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x01, // Normal mode
						SonyPanSpeed, // Pan (highest settable value = x18)
						SonyTiltSpeed, // Tilt (highest settable value = x18)
						0x02, // Pan (2=Moving right towards the middle)
						0x01, // Tilt (1=Moving up)
						0xff // Terminator
					};

				case Command.SetPreset1:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x01, // Preset set command
						0x00, // In hex. Preset number 0
						0xff // Terminator
					};

				case Command.SetPreset2:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x01, // Preset set command
						0x01, // In hex. Preset number 1
						0xff // Terminator
					};

				case Command.SetPreset3:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x01, // Preset set command
						0x02, // In hex. Preset number 2
						0xff // Terminator
					};

				case Command.SetPreset4:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x01, // Preset set command
						0x03, // In hex. Preset number 3
						0xff // Terminator
					};

				case Command.SetPreset5:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x01, // Preset set command
						0x04, // In hex. Preset number 4
						0xff // Terminator
					};

				case Command.SetPreset6:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x01, // Preset set command
						0x05, // In hex. Preset number 5
						0xff // Terminator
					};

				case Command.MoveUp:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x01, // Normal mode
						SonyPanSpeed, // Pan (highest settable value = x18)
						SonyTiltSpeed, // Tilt (highest settable value = x18)
						0x03, // Pan (3=Stopped)
						0x01, // Tilt (1=Moving up)
						0xff // Terminator
					};

				case Command.ZoomIn:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x07, // Zoom
						SonyZoomInSpeed, // Tele side (Zoom in)
						0xff // Terminator
					};


				case Command.ZoomOut:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x07, // Zoom
						SonyZoomOutSpeed, // Wide side (Zoom out)
						0xff // Terminator
					};


				case Command.ZoomStop:
					return new byte[]
					{
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x07, // Zoom
						0x00, // Zoom standstill
						0xff // Terminator
					};


				// Commands without a case here, such as UnInit, throw instead of sending anything.
				default:
					throw new ArgumentOutOfRangeException("command");
			}
		}

		/// <summary>
		/// Normalizes the speed of the zoom based on the max speed value for the camera.
		/// Zoom can be from 0 (0%) to 7 (100%)
		/// </summary>
		/// <param name="zoomSpeed">Zoom speed (0 to 100)</param>
		/// <returns></returns>
		private static int normalizeZoomSpeed(int zoomSpeed)
		{
			// Maps 0-100 onto 0-7 with truncation, e.g. 50 gives 3 and 99 gives 6; only exactly
			// 100 reaches 7. Out-of-range input is clamped afterwards rather than rejected.
			var normalizedZoomSpeed = (int) ((zoomSpeed * 7d) / 100);

			if (normalizedZoomSpeed > 7)
				normalizedZoomSpeed = 7;
			else if (normalizedZoomSpeed < 0)
				normalizedZoomSpeed = 0;

			return normalizedZoomSpeed;
		}
	}
}
