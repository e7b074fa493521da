using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace DRALETO.Encoder.Utils
{
	/// <summary>
	/// Class to control an Axis IP Camera
	/// </summary>
	public class AxisIPCameraControl : CameraControl, IDisposable
	{
		#region ●●●●● 字段 Field

		/// <summary>
		/// Http client to send commands to the camera
		/// </summary>
		WebClientWithTimeout webClient;

		/// <summary>
		/// True if the client is busy
		/// </summary>
		bool isBusy;

		/// <summary>
		/// The command queue to send to the camera
		/// </summary>
		Queue<string> commandQueue;

		/// <summary>
		/// Was the headers populate with authentication details.
		/// </summary>
		private bool headerPopulated;

		#endregion

		#region ●●●●● 构造函数 Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisIPCameraControl"/> class.
		/// </summary>
		public AxisIPCameraControl()
		{
			// Set flags
			this.IPCamera = true;

			// Create command queue
			this.commandQueue = new Queue<string>();

			// Create web client
			this.webClient = new WebClientWithTimeout();
			// Only DownloadStringAsync is called, so the DownloadStringCompleted handler is what
			// clears isBusy and drains the queue.
			this.webClient.OpenReadCompleted += WebClient_OpenReadCompleted;
			this.webClient.DownloadStringCompleted += this.WebClient_DownloadStringCompleted;
		}
		#endregion

		#region ●●●●● 公共方法 Public Method

		/// <summary>
		/// Sends the command over http.
		/// </summary>
		/// <param name="command">The command.</param>
		public override void SendCommand(Command command)
		{
			// getPayload returns an empty string for Init, PowerOff, PowerOn and Reset, which Axis
			// has no request for, so nothing is sent for them.
			var payload = this.getPayload(command);
			if (string.IsNullOrEmpty(payload))
				return;
			var commandParts = payload.Split('|');
			var method = commandParts[0];
			var param = commandParts[1];

			// A method with no case leaves httpString empty, and new Uri on it will throw when the
			// request is sent.
			var httpString = string.Empty;
			switch (method)
			{
				case "PT":
					httpString = "http://" + this.PortName + "/axis-cgi/com/ptz.cgi?continuouspantiltmove=" + param;
					break;
				case "Z":
					httpString = "http://" + this.PortName + "/axis-cgi/com/ptz.cgi?continuouszoommove=" + param;
					break;
				case "SETPRESET":
					httpString = "http://" + this.PortName + "/axis-cgi/com/ptz.cgi?setserverpresetno=" + param;
					break;
				case "GOTOPRESET":
					httpString = "http://" + this.PortName + "/axis-cgi/com/ptz.cgi?gotoserverpresetno=" + param;
					break;
				case "HOME":
					httpString = "http://" + this.PortName + "/axis-cgi/com/ptz.cgi?move=home";
					break;
			}
			DRALETO.Framework.Logging.Logger.Log("Setting IP camera authentication.");

			DRALETO.Framework.Logging.Logger.Log("Sending IP camera command " + httpString);

			// Send the command
			this.sendCommand(httpString);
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

		#region ●●●●● 私有方法 Private Method

		/// <summary>
		/// Gets the speed.
		/// </summary>
		/// <param name="speed">The pan, tilt or zoom speed.</param>
		/// <returns></returns>
		static string getSpeed(int speed)
		{
			// The multiply and divide by 100 cancel out, so this only clamps the input to 0-100;
			// e.g. 150 becomes "100" and -5 becomes "0".
			var normalizedSpeed = (int)(speed * 100d / 100d);
			if (normalizedSpeed > 100)
				normalizedSpeed = 100;
			else if (normalizedSpeed < 0)
				normalizedSpeed = 0;

			return normalizedSpeed.ToString();
		}

		/// <summary>
		/// Gets the payload.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <returns></returns>
		private string getPayload(Command command)
		{
			var cmd = string.Empty;

			switch (command)
			{
				case Command.MoveDown:
					// Direction is expressed by a leading minus on the speed; the pair is
					// pan,tilt, with negative tilt meaning down.
					cmd += "PT|0,-" + getSpeed(this.TiltSpeed);
					break;
				case Command.GoPreset1:
					cmd = "GOTOPRESET|1";
					break;
				case Command.GoPreset2:
					cmd = "GOTOPRESET|2";
					break;
				case Command.GoPreset3:
					cmd = "GOTOPRESET|3";
					break;
				case Command.GoPreset4:
					cmd = "GOTOPRESET|4";
					break;
				case Command.GoPreset5:
					cmd = "GOTOPRESET|5";
					break;
				case Command.GoPreset6:
					cmd = "GOTOPRESET|6";
					break;
				case Command.Home:
					// The value after the bar is ignored for HOME; it exists so the split in
					// SendCommand finds a second part.
					cmd = "HOME|0";
					break;
				case Command.Init:
					break;
				case Command.MoveLeft:
					cmd += "PT|-" + getSpeed(this.PanSpeed) + ",0";
					break;
				case Command.MoveLeftDown:
					cmd += "PT|-" + getSpeed(this.PanSpeed) + ",-" + getSpeed(this.TiltSpeed);
					break;
				case Command.MoveLeftUp:
					cmd += "PT|-" + getSpeed(this.PanSpeed) + "," + getSpeed(this.TiltSpeed);
					break;
				case Command.MoveStop:
					cmd += "PT|0,0";
					break;
				case Command.PowerOff:
					break;
				case Command.PowerOn:
					break;
				case Command.Reset:
					break;
				case Command.MoveRight:
					cmd += "PT|" + getSpeed(this.PanSpeed) + ",0";
					break;
				case Command.MoveRightDown:
					cmd += "PT|" + getSpeed(this.PanSpeed) + ",-" + getSpeed(this.TiltSpeed);
					break;
				case Command.MoveRightUp:
					cmd += "PT|" + getSpeed(this.PanSpeed) + "," + getSpeed(this.TiltSpeed);
					break;
				case Command.SetPreset1:
					cmd = "SETPRESET|1";
					break;
				case Command.SetPreset2:
					cmd = "SETPRESET|2";
					break;
				case Command.SetPreset3:
					cmd = "SETPRESET|3";
					break;
				case Command.SetPreset4:
					cmd = "SETPRESET|4";
					break;
				case Command.SetPreset5:
					cmd = "SETPRESET|5";
					break;
				case Command.SetPreset6:
					cmd = "SETPRESET|6";
					break;
				case Command.MoveUp:
					cmd += "PT|0," + getSpeed(this.TiltSpeed);
					break;
				case Command.ZoomIn:
					cmd += "Z|" + getSpeed(this.ZoomSpeed);
					break;
				case Command.ZoomOut:
					cmd += "Z|-" + getSpeed(this.ZoomSpeed);
					break;
				case Command.ZoomStop:
					cmd += "Z|0";
					break;
			}

			return cmd;
		}

		/// <summary>
		/// Disposes the specified disposing.
		/// </summary>
		public void Dispose()
		{
			this.webClient.Dispose();
		}

		/// <summary>
		/// Sends the HTTP request.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="userName">Name of the user.</param>
		/// <param name="password">The password.</param>
		internal static void SendHttpRequest(string url, string userName, string password)
		{
			// Create HTTP request
			var request = WebRequest.Create(url);

			// If there is a user name, send authentication
			if (!string.IsNullOrEmpty(userName))
			{
				var credentials = userName + ":" + password;
				// Basic authentication encodes user:password as ISO-8859-1 bytes then Base64; this
				// is encoding, not encryption, and characters outside Latin-1 do not survive.
				var authentication = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(credentials));
				request.Headers.Add("Authorization", "Basic " + authentication);
			}

			// Send request and release the connection
			request.GetResponse().Close();
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="url">The URL.</param>
		private void sendCommand(string url)
		{
			// Enqueue the URL
			this.commandQueue.Enqueue(url);

			// If the client isn't busy, then process the queue
			// Otherwise processing will ocuur after the command has
			// completed.
			this.processQueue();
		}

		/// <summary>
		/// Sends the HTTP request.
		/// </summary>
		/// <param name="url">The URL.</param>
		private void sendHttpRequest(string url)
		{
			// Set flag that client is busy
			this.isBusy = true;

			// Sure authentication if it's required.
			if (!string.IsNullOrEmpty(this.UserName))
			{
				var credentials = this.UserName + ":" + this.Password;
				var authentication = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(credentials));
				// WebHeaderCollection.Add throws if a restricted header is added twice in some
				// cases; after the first add the indexer replaces the value so changed credentials
				// take effect.
				if (!this.headerPopulated)
				{
					this.webClient.Headers.Add("Authorization", "Basic " + authentication);
					this.headerPopulated = true;
				}
				else
				{
					this.webClient.Headers["Authorization"] = "Basic " + authentication;
				}
			}

			// Asynchronously send the command to the camera
			this.webClient.DownloadStringAsync(new Uri(url));
		}

		/// <summary>
		/// Handles the OpenReadCompleted event of the WebClient control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="OpenReadCompletedEventArgs" /> instance containing the event data.</param>
		private void WebClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
		{
			//  Clear busy flag
			this.isBusy = false;

			// Process next command in the queue
			this.processQueue();
		}

		/// <summary>
		/// Handles the DownloadStringCompleted event of the WebClient control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="DownloadStringCompletedEventArgs"/> instance containing the event data.</param>
		private void WebClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			// A failed request is logged; the queue goes on with the next command.
			if (e.Error != null)
				DRALETO.Framework.Logging.Logger.Log(e.Error);

			//  Clear busy flag
			this.isBusy = false;

			// Process next command in the queue
			this.processQueue();
		}

		/// <summary>
		/// Processes the queue.
		/// </summary>
		private void processQueue()
		{
			// Ignore when there is no command to process
			// or the command queue is busy.
			if (this.commandQueue.Count == 0 || this.isBusy)
				return;

			// Dequeue the command
			var command = this.commandQueue.Dequeue();

			// Send it as an HTTP request.
			sendHttpRequest(command);
		}
		#endregion
	}
}
