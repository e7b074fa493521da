using System;
using System.Net.Sockets;

namespace DRALETO.Encoder.Utils
{
	/// <summary>
	/// Class to control Sony VISCA IP camera
	/// </summary>
	public class SonyVIscaIPCameraControl : SonyCameraControl
	{
		decimal sequence = 0;
		/// <summary>
		/// Initializes a new instance of the <see cref="SonyVIscaIPCameraControl" /> class.
		/// </summary>
		public SonyVIscaIPCameraControl()
		{
			AllowCustomPortNumber = true;
			// Default UDP port for VISCA over IP; AllowCustomPortNumber lets the user replace it.
			PortNumber = 52381;
            IPCamera = true;
		}
		#region ● CameraControl overrides

		/// <summary>
		/// Opens the port
		/// </summary>
		public override void Open()
		{
			IsOpen = true;
		}

		/// <summary>
		/// Opens the port
		/// </summary>
		/// <param name="portName">Port name</param>
		public override void Open(string portName)
		{
			PortName = portName;
			IsOpen = true;
		}

		/// <summary>
		/// Closes the port
		/// </summary>
		public override void Close()
		{
			IsOpen = false;
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="command">The command.</param>
		public override void SendCommand(Command command)
		{
			// Open UDP communication
			using (var udpClient = new UdpClient())
			{
				udpClient.Connect(PortName, PortNumber);

				// Get SONY command
				var cmd = GetCommand(command);

				// Send command to camera
				udpClient.Send(cmd, cmd.Length);
			}
		}

		/// <summary>
		/// Each call advances the sequence, including calls that end in the default throw, so the
		/// counter moves once per built packet.
		/// </summary>
		protected override byte[] GetCommand(Command command)
		{
			// Increment current sequence.
			if (sequence < 65535)
				sequence++;
			else
				sequence = 0;

			// Sequence number bytes, least significant first
			var sequenceValue = (int)sequence;
			// Only the low two bytes can be nonzero because the sequence wraps at 65535, e.g. 258
			// gives { 0x02, 0x01, 0x00, 0x00 }; the header writes them most significant first.
			var sequenceBytes = new[] { sequenceValue & 0xFF, (sequenceValue >> 8) & 0xFF, (sequenceValue >> 16) & 0xFF, (sequenceValue >> 24) & 0xFF };

			switch (command)
			{
				// The fourth header byte is the payload length and must match the number of bytes
				// after the 8-byte header: 9 for pan/tilt, 7 for preset and sleep, 6 for power and
				// zoom, 5 for home and reset.
				case Command.MoveDown:
					return new byte[]
					{
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x09,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x05,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x04, // Home position command
						0xff // Terminator
					};

				// Unlike the serial class, Init here sends a sleep-mode command rather than
				// address setup, and UnInit has its own case.
				case Command.Init:
					return new byte[]
					{
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x02, // Preset function
						0x51,	// 0x51 = set the camera's sleep mode to "disable" . Other camera functions are not disrupted.
						0xff // Terminator
					};

				case Command.MoveLeft:
					return new byte[]
					{
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x09,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x09,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x09,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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

				case Command.MoveStop:
					return new byte[]
					{
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x09,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x06,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x06,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x05,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x06, // PTZF Control command
						0x05, // Reset position command
						0xff // Terminator
					};

				case Command.MoveRight:
					return new byte[]
					{
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x09,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x09,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x09,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x09,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x06,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x06,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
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
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x06,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x07, // Zoom
						0x00, // Zoom standstill
						0xff // Terminator
					};
				case Command.UnInit:
					return new byte[]
					{
						0x01, // VISCA over IP payload type
						0x00, // VISCA payload length
						0x00,
						0x07,
						(byte)sequenceBytes[3], // VISCA sequence number
						(byte)sequenceBytes[2],
						(byte)sequenceBytes[1],
						(byte)sequenceBytes[0],
						SonyCameraNumber, // Number equal to the current camera
						0x01, // Control command
						0x04, // PTZF Control command
						0x3F, // Preset mode
						0x02, // Preset function
						0x50,	// 0x50 = set the camera's sleep mode to "enable" . Other camera functions are not disrupted.
						0xff // Terminator
					};
				default:
					throw new ArgumentOutOfRangeException("command");
			}
		}


		/// <summary>
		/// This hides the base property with a fixed 0x81, so every packet from this class is
		/// addressed to camera 1 whatever CameraNumber holds; the base GetCommand does not see this
		/// override.
		/// </summary>
		protected new byte SonyCameraNumber
		{
			get { return SonyFirstCameraNumber; }
		}
		#endregion
	}
}
