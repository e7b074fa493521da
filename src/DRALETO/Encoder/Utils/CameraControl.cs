/*
 * Provides the shared base for camera controllers: static factories turn a protocol name or
 * Protocol value into a concrete subclass, and each subclass turns a Command into protocol bytes
 * by overriding GetCommand. Callers set PortName, CameraNumber and the speed percentages, call
 * Open, send with SendCommand or SendCommandAsync, and end with Close. SendCommand asks GetCommand
 * for the bytes, logs them as hex, passes them to sendCommand to write on the one SerialPort the
 * instance owns, and records LastCommand. That writer sends only while IsOpen is true, a flag Open
 * and Close keep in step with the port, and bytes arriving from the camera are read and dropped.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using DRALETO.Framework.Logging;

namespace DRALETO.Encoder.Utils
{
    public abstract class CameraControl
    {
        #region Fields

        /// <summary>
        /// Each name is matched exactly and case-sensitively by Create(string) and IsIPCamera, so
        /// the text, not the constant's name, decides which class gets built.
        /// </summary>
        private const string ProtocolSony = "Visca";
        private const string ProtocolCanon = "Canon";
        private const string ProtocolBicomIPCamera = "Bicom IP Camera";
        private const string ProtocolAxisIPCamera = "Axis IP Camera";
        private const string ProtocolOnvifIPCamera = "Lumens Onvif";
        private const string ProtocolPelcoD = "Pelco-D";
        private const string ProtocolISmartPelcoD = "iSmart Pelco-D";
        private const string ProtocolISmartVisca = "I-Smart Visca";
        private const string ProtocolLumensVisca = "Lumens Visca";

        public const string ProtocolGenericOnvifIPCamera = "Generic Onvif";
        /// <summary>
        /// Differs from ProtocolVeltelioViscaOverIP only in the case of "over", and string switches
        /// compare ordinally, so the two build different classes: SonyIPCameraControl for this one,
        /// SonyVIscaIPCameraControl for the other.
        /// </summary>
        public const string ProtocolViscaOverIP = "Visca over IP";
        public const string ProtocolISmartViscaOverIP = "iSmart Visca over IP";
        public const string ProtocolSonyViscaOverIP = "Sony Visca Over IP";
        public const string ProtocolLumensViscaOverIP = "Lumens Visa Over IP";
        public const string ProtocolVeltelioViscaOverIP = "Visca Over IP";

        /// <summary>
        /// Only these four names are offered by GetSupportedProtocols, while Create(string) and
        /// IsIPCamera accept all fifteen names above.
        /// </summary>
        private static string[] supportedProtocols = new string[] { ProtocolVeltelioViscaOverIP, ProtocolSony, ProtocolPelcoD, ProtocolGenericOnvifIPCamera };

        /// <summary>
        /// Defines the camera controller commands.
        /// </summary>
        public enum Command
        {
            /// <summary>
            /// Values count up from 0 in declaration order. Not every subclass handles every value:
            /// CanonCameraControl throws ArgumentOutOfRangeException for Empty, UnInit, GoPreset80
            /// and GoPreset81, and ISmartPelcoDCameraControl throws for Empty.
            /// </summary>
            Empty = 0,
            Init,
            Home,
            MoveLeft,
            MoveRight,
            MoveUp,
            MoveDown,
            MoveLeftUp,
            MoveLeftDown,
            MoveRightDown,
            MoveRightUp,
            MoveStop,
            ZoomIn,
            ZoomOut,
            ZoomStop,
            PowerOn,
            PowerOff,
            Reset,
            SetPreset1,
            SetPreset2,
            SetPreset3,
            SetPreset4,
            SetPreset5,
            SetPreset6,
            GoPreset1,
            GoPreset2,
            GoPreset3,
            GoPreset4,
            GoPreset5,
            GoPreset6,
            UnInit,
            GoPreset80,  //For Pelco-D only.
            GoPreset81,  //For Pelco-D only.
        }

        /// <summary>
        /// Defines the control protocol.
        /// </summary>
        public enum Protocol
        {
            /// <summary>
            /// These values form a mapping of their own in Create(Protocol), separate from the name
            /// strings that Create(string) matches.
            /// </summary>
            Sony = 0,
            Canon,
            BicomIPCameraControl,
            AxisIPCameraControl,
            OnvifIPCameraControl,
            PelcoD,
            ISmartPelcoD,
            ISmartVisca,
            LumensVisca,
            GenericOnvifIPCameraControl,
            ViscaOverIP,
            ISmartViscaIP,
            SonyViscaIP,
            LumensViscaIP,
            VeltelioViscaIP,
        }

        /// <summary>
        /// Created once in the constructor and never replaced; Open reconfigures and reopens this
        /// same instance.
        /// </summary>
        private SerialPort serialPort;

        #endregion Fields

        #region Events

        public event DataReceivedEventHandler DataReceived;

        public delegate void DataReceivedEventHandler(object sender, EventArgs e);

        #endregion Events

        #region Properties
        
        /// <summary>
        /// Gets or sets the name of the serial port name.
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// Set by Open and Close; sendCommand checks this flag, not serialPort.IsOpen, before
        /// writing.
        /// </summary>
        public bool IsOpen { get; protected set; }

        /// <summary>
        /// Gets or sets the destination camera number.
        /// </summary>
        public byte CameraNumber { get; set; }

        /// <summary>
        /// Gets or sets the pan speed in %.
        /// </summary>
        public int PanSpeed { get; set; }

        /// <summary>
        /// Gets or sets the tilt speed in %.
        /// </summary>
        public int TiltSpeed { get; set; }

        /// <summary>
        /// Gets or sets the zoom speed in %.
        /// </summary>
        public int ZoomSpeed { get; set; }

        /// <summary>
        /// Set by SendCommand after the write attempt, so it changes even when the port was closed
        /// and nothing went out, but keeps its old value when GetCommand throws.
        /// </summary>
        public Command LastCommand { get; private set; }

        public bool IPCamera { get; protected set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public int PortNumber { get; set; }

        /// <summary>
        /// False in the base; GenericOnvifIPCameraControl sets it to true.
        /// </summary>
        public bool AllowCustomPortNumber { get; protected set; }

        public virtual bool SupportAsync { get { return true; } }

        /// <summary>
        /// True only while SendCommandAsync waits on its background task.
        /// </summary>
        public bool IsBusy { get; private set; }

        #endregion Properties
        
        /// <summary>
        /// Pan and tilt start at 40 percent and CameraNumber at 1; ZoomSpeed keeps its default of 0
        /// unless a subclass sets it. The two handlers are attached here once, and Open detaches
        /// and reattaches them.
        /// </summary>
        protected CameraControl()
        {
            PanSpeed = 40;
            TiltSpeed = 40;
            CameraNumber = 1;
            AllowCustomPortNumber = false;

            this.serialPort = new SerialPort();
            this.serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
            this.serialPort.ErrorReceived += new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
        }

        protected CameraControl(string portName)
            : this()
        {
            this.PortName = portName;
        }

        /// <summary>
        /// Returns null here, so subclasses must override it: SendCommand passes the result to
        /// BitConverter.ToString, which throws ArgumentNullException on null before anything is
        /// written.
        /// </summary>
        protected virtual byte[] GetCommand(Command command)
        {
            return null;
        }

        /// <summary>
        /// Writes nothing and reports nothing when the port is not open. A write timeout is
        /// logged and not thrown.
        /// </summary>
        private void sendCommand(byte[] command)
        {
            if (this.IsOpen)
            {
                try
                {
                    // The whole array goes out in one call, so multi-frame commands are sent back
                    // to back. Only a timeout is caught here; any other exception from Write
                    // reaches SendCommand's caller.
                    this.serialPort.Write(command, 0, command.Length);
                }
                catch (TimeoutException ex)
                {
                    Logger.Log(ex);
                }
            }
        }

        

        #region Event Handlers

        /// <summary>
        /// Raised by SerialPort on its own thread; it only logs the error type and leaves the port
        /// open.
        /// </summary>
        void serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Logger.Log("Serial port error received: " + e.EventType);
        }

        void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Reads whatever is waiting into a local buffer and drops it; no reply is parsed.
                int iBytes = this.serialPort.BytesToRead;
                byte[] buffer = new byte[iBytes];
                this.serialPort.Read(buffer, 0, iBytes);
            }
            catch (Exception ex)
            {
                Logger.Log("Error when data received by serial port.\n" + ex.Message, TraceEventType.Error);
            }
        }

        #endregion Event Handlers

        #region Methods

        public virtual void Open(string portName)
        {
            // An empty name is rejected too, with ArgumentNullException, before PortName is
            // touched.
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentNullException("portName");
            }
            // Stored before opening, so the new name stays even if the open below fails.
            this.PortName = portName;
            Open();
        }

        /// <summary>
        /// Failures are logged and not thrown, so callers must check IsOpen afterwards. A port that
        /// is already open is closed first and opened again.
        /// </summary>
        public virtual void Open()
        {
            // This check sits outside the try block, so a missing name throws to the caller while
            // every failure below is only logged.
            if (string.IsNullOrEmpty(this.PortName))
            {
                throw new Exception("Port name is not available.");
            }

            try
            {
                // Cleared before the port is closed so that sends made during the reopen write
                // nothing.
                this.IsOpen = false;
                if (this.serialPort.IsOpen)
                    this.serialPort.Close();
                // Configuration has to happen while the port is closed, since SerialPort refuses a
                // PortName change on an open port.
                this.configureSerialPort();
                // Removing before adding keeps exactly one subscription of each handler however
                // often Open runs, so incoming data is read once per event.
                this.serialPort.DataReceived -= new SerialDataReceivedEventHandler(serialPort_DataReceived);
                this.serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
                this.serialPort.ErrorReceived -= new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
                this.serialPort.ErrorReceived += new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
                this.serialPort.Open();
                // Copied from the port rather than set to true, so it reflects what opening
                // actually achieved.
                this.IsOpen = this.serialPort.IsOpen;
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                this.IsOpen = false;
            }

        }

        private void configureSerialPort()
        {
            this.serialPort.PortName = this.PortName;
            // Fixed line settings: 9600 baud, 8 data bits, no parity, one stop bit, no flow
            // control. The 500 ms write timeout is the TimeoutException that sendCommand catches
            // and logs.
            this.serialPort.BaudRate = 9600;
            this.serialPort.Parity = Parity.None;
            this.serialPort.DataBits = 8;
            this.serialPort.StopBits = StopBits.One;
            this.serialPort.Handshake = Handshake.None;
            this.serialPort.DtrEnable = false;
            this.serialPort.ReadTimeout = 500;
            this.serialPort.WriteTimeout = 500;
        }

        /// <summary>
        /// Leaves the object closed, so later commands send nothing.
        /// </summary>
        public virtual void Close()
        {
            // Cleared first, so later sends are skipped even if closing the port throws.
            this.IsOpen = false;
            try
            {
                if (this.serialPort.IsOpen)
                {
                    this.serialPort.Close();
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
        }

        public virtual void SendCommand(Command command)
        {
            // An unsupported command makes GetCommand throw before anything is logged or sent. The
            // log shows the bytes as dash-separated hex, for example FF-01-00-07-00-22-2A for the
            // Pelco-D Home frame on camera 1.
            byte[] cmd = GetCommand(command);
            Logger.Log("Sending command " + command + " (" + BitConverter.ToString(cmd) + ") to camera...");
            this.sendCommand(cmd);
            this.LastCommand = command;
        }

        /// <summary>
        /// Being async void, callers cannot await this method. An exception from SendCommand is
        /// logged, and IsBusy is cleared after it.
        /// </summary>
        public virtual async void SendCommandAsync(Command command)
        {
            // Set before the task starts. Overlapping calls are not queued, so the first one to
            // finish clears IsBusy while another may still be running.
            this.IsBusy = true;
            try
            {
                // SendCommand is virtual, so the subclass override runs on a thread-pool thread.
                await Task.Run(() => this.SendCommand(command));
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            // Reached after success and after a logged failure alike, since the catch takes every
            // exception.
            this.IsBusy = false;
        }

        #endregion Methods

        #region Static methods

        /// <summary>
        /// LumensViscaIP and VeltelioViscaIP both create the same class as SonyViscaIP.
        /// </summary>
        public static CameraControl Create(Protocol protocol)
        {
            // Each call returns a new, unopened controller. A value outside the enum, such as
            // (Protocol)99, falls through to the final throw.
            if (protocol == Protocol.Sony)
            {
                return new SonyCameraControl();
            }
            else if (protocol == Protocol.Canon)
            {
                return new CanonCameraControl();
            }
            else if (protocol == Protocol.BicomIPCameraControl)
            {
                return new BicomIPCameraControl();
            }
            else if (protocol == Protocol.AxisIPCameraControl)
            {
                return new AxisIPCameraControl();
            }
            else if (protocol == Protocol.OnvifIPCameraControl)
            {
                return new OnvifIPCameraControl();
            }
            else if (protocol == Protocol.PelcoD)
            {
                return new PelcoDCameraControl();
            }
            else if (protocol == Protocol.ISmartPelcoD)
            {
                return new ISmartPelcoDCameraControl();
            }
            else if (protocol == Protocol.ISmartVisca)
            {
                return new ISmartViscaCameraControl();
            }
            else if (protocol == Protocol.LumensVisca)
            {
                return new LumensViscaCameraControl();
            }
            else if (protocol == Protocol.GenericOnvifIPCameraControl)
            {
                return new GenericOnvifIPCameraControl();
            }
            else if (protocol == Protocol.ViscaOverIP)
            {
                // ViscaOverIP builds SonyIPCameraControl, a different class from the one
                // SonyViscaIP builds.
                return new SonyIPCameraControl();
            }
            else if (protocol == Protocol.ISmartViscaIP)
            {
                return new ISmartViscaIPCameraControl();
            }
            else if (protocol == Protocol.SonyViscaIP)
            {
                return new SonyVIscaIPCameraControl();
            }
            else if (protocol == Protocol.LumensViscaIP)
            {
                return new SonyVIscaIPCameraControl();
            }
            else if (protocol == Protocol.VeltelioViscaIP)
            {
                return new SonyVIscaIPCameraControl();
            }
            else throw new ArgumentOutOfRangeException("protocol");
        }

        public static string[] GetSupportedProtocols()
        {
            // Sorts a copy, so the static array keeps its order; with the current names the result
            // is Generic Onvif, Pelco-D, Visca, Visca Over IP.
            var names = new System.Collections.Generic.List<string>(supportedProtocols);
            names.Sort();
            return names.ToArray();
        }

        public static CameraControl Create(string protocol)
        {
            // Matching is exact and case-sensitive; null or any other text reaches default and
            // throws. The Sony constant's text is "Visca", which builds SonyCameraControl.
            switch (protocol)
            {
                case ProtocolSony:
                    return new SonyCameraControl();
                case ProtocolCanon:
                    return new CanonCameraControl();
                case ProtocolBicomIPCamera:
                    return new BicomIPCameraControl();
                case ProtocolAxisIPCamera:
                    return new AxisIPCameraControl();
                case ProtocolOnvifIPCamera:
                    return new OnvifIPCameraControl();
                case ProtocolPelcoD:
                    return new PelcoDCameraControl();
                case ProtocolISmartPelcoD:
                    return new ISmartPelcoDCameraControl();
                case ProtocolISmartVisca:
                    return new ISmartViscaCameraControl();
                case ProtocolLumensVisca:
                    return new LumensViscaCameraControl();
                case ProtocolGenericOnvifIPCamera:
                    return new GenericOnvifIPCameraControl();
                case ProtocolViscaOverIP:
                    return new SonyIPCameraControl();
                case ProtocolISmartViscaOverIP:
                    return new ISmartViscaIPCameraControl();
                case ProtocolSonyViscaOverIP:
                    return new SonyVIscaIPCameraControl();
                case ProtocolLumensViscaOverIP:
                    return new SonyVIscaIPCameraControl();
                case ProtocolVeltelioViscaOverIP:
                    return new SonyVIscaIPCameraControl();
                default:
                    throw new ArgumentOutOfRangeException("protocol");
            }
        }

        public static bool IsIPCamera(string protocol)
        {
            // Classifies by name alone without creating a controller, and throws for unknown names
            // just as Create(string) does.
            switch (protocol)
            {
                case ProtocolSony:
                    return false;
                case ProtocolCanon:
                    return false;
                case ProtocolBicomIPCamera:
                    return true;
                case ProtocolAxisIPCamera:
                    return true;
                case ProtocolOnvifIPCamera:
                    return true;
                case ProtocolPelcoD:
                    return false;
                case ProtocolISmartPelcoD:
                    return false;
                case ProtocolISmartVisca:
                    return false;
                case ProtocolLumensVisca:
                    return false;
                case ProtocolGenericOnvifIPCamera:
                    return true;
                case ProtocolViscaOverIP:
                    return true;
                case ProtocolISmartViscaOverIP:
                    return true;
                case ProtocolSonyViscaOverIP:
                    return true;
                case ProtocolLumensViscaOverIP:
                    return true;
                case ProtocolVeltelioViscaOverIP:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException("protocol");
            }
        }

        public static bool IsPortNumberCustomizable(string protocol)
        {
            // Unlike IsIPCamera, an unknown or null name returns false instead of throwing. Of the
            // names IsIPCamera marks as IP, only the Bicom, Axis and Lumens Onvif ones are left
            // out here.
            return protocol == ProtocolGenericOnvifIPCamera
                || protocol == ProtocolViscaOverIP
                || protocol == ProtocolISmartViscaOverIP
                || protocol == ProtocolSonyViscaOverIP
                || protocol == ProtocolLumensViscaOverIP
                || protocol == ProtocolVeltelioViscaOverIP;
        }
        #endregion Static methods

        #region Private methods

        protected static double Normalize(int value, int min, int max)
        {
            // Treats value as a percentage, maps 0..100 linearly onto min..max, then clamps. For
            // value 40, min 1, max 24: 40*23/100 + 1 = 10.2; value 150 gives 35.5, which is
            // clamped to 24. The fraction is kept.
            var normValue = ((double)value * (max - min)) / 100d + min;
            if (normValue > max)
            {
                normValue = max;
            }
            else if (normValue < min)
            {
                normValue = min;
            }

            return normValue;
        }
        #endregion Private methods
    }
}
