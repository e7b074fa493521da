using System;
using System.Net.Sockets;

namespace DRALETO.Encoder.Utils
{
	/*

	Settings > Camera main connection command - camera connection

	In default setting, is should support 

		command = UDP protocol + 0 1 + CAM1 can be represented as 45678

		PORT default is 45678 

		$ command


	*/


	/// <summary>
	/// Control for ISmart Visca IP cameras
	/// </summary>
	internal class ISmartViscaIPCameraControl : SonyCameraControl
	{

		/// <summary>
		/// UDP is used, with 45678 as the default port; the user may change it.
		/// </summary>
		public ISmartViscaIPCameraControl() : base()
		{
			this.AllowCustomPortNumber = true;
			this.PortNumber = 45678;
			this.IPCamera = true;
		}

		/// <summary>
		/// Init is sent over UDP with no reply read, so IsOpen becomes true even if no camera
		/// answers.
		/// </summary>
		public override void Open()
		{
			this.SendCommand(Command.Init);
			this.IsOpen = true;
		}

		public override void Open(string portName)
		{
			this.PortName = portName;
			this.SendCommand(Command.Init);
			this.IsOpen = true;
		}

		public override void Close()
		{
			this.SendCommand(Command.UnInit);
			this.IsOpen = false;
		}


		/// <summary>
		/// An IP frame is 0x82 0x00 followed by the serial-style frame from the base class. Init,
		/// UnInit and the 80/81 presets are built here directly.
		/// </summary>
		protected override byte[] GetCommand(Command command)
		{
			switch (command)
			{
				case Command.Init:
					return new byte[] { 0x82, 0x00, this.SonyCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x51, 0xFF };
				case Command.UnInit:
					return new byte[] { 0x82, 0x00, this.SonyCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x50, 0xFF };

                // Set goto preset to 5,  camera is activated by  port video out sending 80 (first sequence number)
                //* Set goto preset to 6,  camera is activated by  port video out sending 81 (second sequence number)
                case Command.GoPreset80:
					return new byte[] { 0x82, 0x00, this.SonyCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x50, 0xFF };
				case Command.GoPreset81:
					return new byte[] { 0x82, 0x00, this.SonyCameraNumber, 0x01, 0x04, 0x3F, 0x02, 0x51, 0xFF };
			}

			// Any command not handled above falls through to the base class, which adds the camera
			// address byte.
			byte[] defaultCommand = base.GetCommand(command);

			byte[] ipCommand = new byte[defaultCommand.Length + 2];

			ipCommand[0] = 0x82;
			ipCommand[1] = 0x00;

			Array.Copy(defaultCommand, 0, ipCommand, 2, defaultCommand.Length);

			return ipCommand;
		}
		 
		/// <summary>
		/// Each command uses a new UDP client aimed at PortName (the host) and PortNumber, and
		/// fire-and-forget.
		/// </summary>
		public override void SendCommand(Command command)
		{
			using (UdpClient client = new UdpClient())
			{
				client.Connect(this.PortName, this.PortNumber);

				var data = this.GetCommand(command);

				client.Send(data, data.Length);
			}
		}
	}
}
