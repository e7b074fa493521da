/*
 * Connects to one pan-tilt-zoom camera and steers it. The fields are filled from the saved
 * configuration of the chosen camera slot. Connect validates them, opens a camera controller,
 * keeps it in the controller field and writes the values back to Config. Buttons, mouse presses
 * and keys then send commands through send, which drops them while controller is null. disconnect
 * closes the controller and records the disconnected state, on the Disconnect button or when the
 * window closes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Veltelio.Utility;
using Veltelio.Utility.Configuration;
using Veltelio.Utility.Helper;
using Veltelio.Utility.Resources;
using Camera = DRALETO.Encoder.Utils.CameraControl;

namespace CameraControl
{
	/// <summary>
	/// The start window: connects to a camera from the saved settings of the selected camera slot,
	/// steers it while connected, and disconnects.
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// The connected camera, or null while disconnected.
		/// </summary>
		private Camera controller;

		public MainWindow()
		{
			InitializeComponent();

			var general = Config.Current.General;
			protocolBox.ItemsSource = Camera.GetSupportedProtocols();
			cameraNumberBox.ItemsSource = new[] { 1, 2, 3 };
			// Setting SelectedItem raises CameraNumber_SelectionChanged. That handler fills the
			// connection fields from the slot, and by selecting the protocol it also raises
			// Protocol_SelectionChanged.
			cameraNumberBox.SelectedItem = general.CameraNumber;
			panSpeedSlider.Value = general.CameraPanSpeed;
			tiltSpeedSlider.Value = general.CameraTiltSpeed;
			zoomSpeedSlider.Value = general.CameraZoomSpeed;
			setConnected(false);
		}

		private void setConnected(bool connected)
		{
			settingsPanel.IsEnabled = !connected;
			connectButton.IsEnabled = !connected;
			disconnectButton.IsEnabled = connected;
			steeringPanel.IsEnabled = connected;
		}

		/// <summary>
		/// Selects the settings slot and shows its saved fields.
		/// </summary>
		private void CameraNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var general = Config.Current.General;
			general.CameraNumber = (int)cameraNumberBox.SelectedItem;
			protocolBox.SelectedItem = general.CameraProtocol;
			portBox.Text = general.CameraPort;
			// A stored port number of 0 shows as an empty box.
			portNumberBox.Text = general.CameraPortNumber == 0 ? string.Empty : general.CameraPortNumber.ToString();
			userNameBox.Text = general.IPCameraUserName;
			passwordBox.Password = general.IPCameraPassword ?? string.Empty;
		}

		/// <summary>
		/// A serial protocol offers the available ports; an IP camera an editable address with the
		/// address history, a user name and a password.
		/// </summary>
		private void Protocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var protocol = protocolBox.SelectedItem as string;
			// IsIPCamera is asked only about an actual selection, since protocolBox can have none.
			var ipCamera = protocol != null && Camera.IsIPCamera(protocol);
			// The port text is saved and written back after the ItemsSource change, so switching
			// protocol keeps the saved or typed port.
			var port = portBox.Text;
			portBox.IsEditable = ipCamera;
			portBox.ItemsSource = ipCamera ? (IEnumerable)Config.Current.General.IPCameraControlHistory : PortUtils.GetAvailablePorts();
			portBox.Text = port;
			portNumberBox.IsEnabled = protocol != null && Camera.IsPortNumberCustomizable(protocol);
			userNameBox.IsEnabled = ipCamera;
			passwordBox.IsEnabled = ipCamera;
		}

		private void Connect_Click(object sender, RoutedEventArgs e)
		{
			var protocol = protocolBox.SelectedItem as string;
			if (string.IsNullOrEmpty(protocol))
			{
				MessageBox.Show(Strings.StringMessagePleaseSelectAProtocol);
				return;
			}

			var ipCamera = Camera.IsIPCamera(protocol);
			var port = (portBox.Text ?? string.Empty).Trim();
			if (port.Length == 0)
			{
				MessageBox.Show(ipCamera ? Strings.StringMessageEmptyIPCameraUrl : Strings.StringMessagePleaseSelectAPort);
				return;
			}

			var customPortNumber = Camera.IsPortNumberCustomizable(protocol);
			int portNumber = 0;
			// A port number is required only when the protocol allows one. Otherwise portNumber
			// stays 0 and is neither applied nor saved.
			if (customPortNumber && !int.TryParse(portNumberBox.Text, out portNumber))
			{
				MessageBox.Show(Strings.StringPortNumberIsRequired);
				return;
			}

			var general = Config.Current.General;
			// Nothing reaches controller or Config until Open succeeds, so a failed connect leaves
			// the earlier settings and state as they were.
			var camera = Camera.Create(protocol);
			camera.PortName = port;
			if (customPortNumber)
			{
				camera.PortNumber = portNumber;
			}
			camera.UserName = userNameBox.Text;
			camera.Password = passwordBox.Password;
			// The slot comes from cameraNumberBox, which holds 1 to 3, so the byte cast keeps its
			// value. Slider values are truncated, so 37.8 becomes 37.
			camera.CameraNumber = (byte)general.CameraNumber;
			camera.PanSpeed = (int)panSpeedSlider.Value;
			camera.TiltSpeed = (int)tiltSpeedSlider.Value;
			camera.ZoomSpeed = (int)zoomSpeedSlider.Value;
			camera.Open();
			if (!camera.IsOpen)
			{
				MessageBox.Show(Strings.StringMessageCouldNotConnectToCamera);
				return;
			}

			controller = camera;
			controller.SendCommandAsync(Camera.Command.Init);

			general.CameraProtocol = protocol;
			general.CameraPort = port;
			// When the protocol takes no custom port number, the slot keeps its earlier
			// CameraPortNumber.
			if (customPortNumber)
			{
				general.CameraPortNumber = portNumber;
			}
			general.IPCameraUserName = camera.UserName;
			general.IPCameraPassword = camera.Password;
			general.CameraPanSpeed = camera.PanSpeed;
			general.CameraTiltSpeed = camera.TiltSpeed;
			general.CameraZoomSpeed = camera.ZoomSpeed;
			general.CameraConnected = true;
			if (ipCamera)
			{
				// Only IP camera addresses join the history that Protocol_SelectionChanged offers
				// for IP protocols.
				general.AddCameraControlAddress(port);
			}
			// Update runs once all fields are set, and only then does the window switch to the
			// connected layout.
			Config.Current.Update();
			setConnected(true);
		}

		private void disconnect()
		{
			// This check lets both Disconnect_Click and Window_Closing call the method. A second
			// call, or closing without ever connecting, does nothing.
			if (controller == null)
			{
				return;
			}

			controller.Close();
			// controller is cleared before the configuration update, so send ignores any later
			// clicks.
			controller = null;
			Config.Current.General.CameraConnected = false;
			Config.Current.Update();
			setConnected(false);
		}

		private void Disconnect_Click(object sender, RoutedEventArgs e)
		{
			disconnect();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			disconnect();
		}

		private void About_Click(object sender, RoutedEventArgs e)
		{
			new AboutDialog { Owner = this }.ShowDialog();
		}

		private void send(Camera.Command command)
		{
			if (controller != null)
			{
				controller.SendCommandAsync(command);
			}
		}

		private static Camera.Command tagCommand(object sender)
		{
			// Each steering control's Tag must be a string naming a Command value. Enum.Parse
			// throws on any other name, and the cast throws if Tag is not a string.
			return (Camera.Command)Enum.Parse(typeof(Camera.Command), (string)((FrameworkElement)sender).Tag);
		}

		private void Command_Click(object sender, RoutedEventArgs e)
		{
			send(tagCommand(sender));
		}

		private void Move_Pressed(object sender, MouseButtonEventArgs e)
		{
			send(tagCommand(sender));
		}

		private void Move_Released(object sender, MouseButtonEventArgs e)
		{
			// Releasing the mouse on any move control stops all movement, whichever direction was
			// pressed.
			send(Camera.Command.MoveStop);
		}

		private void Zoom_Released(object sender, MouseButtonEventArgs e)
		{
			send(Camera.Command.ZoomStop);
		}

		private void Speed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// While disconnected, the sliders only change what Connect will read. While connected,
			// each change updates all three speeds on the controller.
			if (controller != null)
			{
				controller.PanSpeed = (int)panSpeedSlider.Value;
				controller.TiltSpeed = (int)tiltSpeedSlider.Value;
				controller.ZoomSpeed = (int)zoomSpeedSlider.Value;
			}
		}

		/// <summary>
		/// The keys the library's combo box and slider keep to themselves steer the camera:
		/// arrows move and PageUp/PageDown zoom while held, Home goes home and End stops.
		/// </summary>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			Camera.Command command;
			switch (e.Key)
			{
				case Key.Left: command = Camera.Command.MoveLeft; break;
				case Key.Right: command = Camera.Command.MoveRight; break;
				case Key.Up: command = Camera.Command.MoveUp; break;
				case Key.Down: command = Camera.Command.MoveDown; break;
				case Key.PageUp: command = Camera.Command.ZoomIn; break;
				case Key.PageDown: command = Camera.Command.ZoomOut; break;
				case Key.Home: command = Camera.Command.Home; break;
				case Key.End: command = Camera.Command.MoveStop; break;
				default: return;
			}

			// Keys are marked handled only while connected, so otherwise they reach the focused
			// control as usual. Auto-repeat while a key is held sends nothing more, so one press
			// gives one command.
			if (controller != null)
			{
				e.Handled = true;
				if (!e.IsRepeat)
				{
					send(command);
				}
			}
		}

		private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (controller == null)
			{
				return;
			}

			// Only the arrow and page keys get a stop on release. Home and End send a single
			// command and have no key-up action.
			if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
			{
				send(Camera.Command.MoveStop);
				e.Handled = true;
			}
			else if (e.Key == Key.PageUp || e.Key == Key.PageDown)
			{
				send(Camera.Command.ZoomStop);
				e.Handled = true;
			}
		}
	}
}
