using System.Net.Sockets;

namespace DRALETO.Encoder.Utils
{
	/// <summary>
	/// Class to control Sony PTZ camera
	/// </summary>
	public class SonyIPCameraControl : SonyCameraControl
	{
		UdpClient udpClient;

		/// <summary>
		/// Initializes a new instance of the <see cref="SonyIPCameraControl"/> class.
		/// </summary>
		public SonyIPCameraControl()
		{
			// A fresh UdpClient is created per command, so Open and Close only toggle IsOpen and
			// hold no socket.
			AllowCustomPortNumber = true;
		}

		#region ● CameraControl overrides

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="command">The command.</param>
		public override void SendCommand(Command command)
		{
			// Open UDP communication
			using (var udpClient = new UdpClient())
			{
				// PortName is used as the host name or address for the UDP connect.
				udpClient.Connect(PortName, PortNumber);

				// Get SONY command
				var cmd = base.GetCommand(command);

				// Send command to camera
				udpClient.Send(cmd, cmd.Length);
			}
		}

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

		#endregion
	}
}
