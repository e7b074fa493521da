/*
 * Turns each camera command into an ONVIF PTZ SOAP envelope and posts it to the camera over a
 * plain TCP connection written as raw HTTP. SendCommand calls sendCommand, which has getXml pick
 * the envelope builder for the command. Each builder adds the WS-Security header from
 * getWebserviceAuthentication. Request then wraps the envelope in an HTTP POST, and SendWebRequest
 * sends it and reads the reply. Open and Close only store the host and flip IsOpen, because every
 * request opens and disposes its own TcpClient. The state the requests share is
 * authenticationScheme, PortName as the host, PortNumber, UserName, Password and the pan, tilt and
 * zoom speeds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using DRALETO.Framework.Logging;

namespace DRALETO.Encoder.Utils
{
    /*
     diagram of camera comms in onvif

     https://www.onvif.org/profiles/specifications/

     ALSO ALSO A huge serie of examples 3rd party https://tech.automatake.jp/wp/?p=1808


	 http://wiki.onvif.org/index.php?title=Profile_S_Test_Client#OSD_Control

	 it implies it won't play nice with onvif simulator https://sourceforge.net/p/onvif/wiki/ThemanualZH/


	 HOW to TEST
	 https://www.thecustomizewindows.com/2018/10/how-to-test-onvif-compliance-of-an-ip-camera-without-the-camera-using-a-free-onvif-simulator/
     */



    /// <summary>
    /// Control for ISmart Onvif cameras
    /// </summary>
    public class OnvifIPCameraControl : CameraControl, IDisposable
    {
        /// <summary>
        /// Requests start with Digest authentication on port 8080. PortName, the host that every
        /// request connects to, is not set here; Open(portName) sets it.
        /// </summary>
        public OnvifIPCameraControl()
        {
            IPCamera = true;
            RelativeMovement = 3;
            authenticationScheme = AuthenticationScheme.Digest;
            PortNumber = 8080;
            // Zoom goes at full speed until ZoomSpeed is set.
            ZoomSpeed = 100;
        }

        public int RelativeMovement { get; set; }


        /// <summary>
        /// Set only after Request returns, so a request that throws leaves the envelope from the
        /// previous successful call in place.
        /// </summary>
        public string LastXml { get; set; }


        /// <summary>
        /// The reply text from sendCommand is dropped. If the scheme reads Unknown after the first
        /// attempt, it is reset to Digest and the command is built again, with a fresh nonce and
        /// timestamp, and sent once more.
        /// </summary>
        public override void SendCommand(Command command)
        {
            sendCommand(command);

            // If the authentication didn't work, switch auth methods and try again
            if (authenticationScheme == AuthenticationScheme.Unknown)
            {
                authenticationScheme = AuthenticationScheme.Digest;

                sendCommand(command);
            }
        }


        /// <summary>
        /// PortName is used as the TCP host name or address. A null reply is turned into an empty
        /// string.
        /// </summary>
        private string sendCommand(Command command)
        {
            string xml = getXml(command);

            string response = Request(PortName, xml);

            this.LastXml = xml;

            return response != null ? response : "";
        }


        /// <summary>
        /// Nothing is connected here. Each SendCommand opens its own TCP connection.
        /// </summary>
        public override void Open()
        {
            this.IsOpen = true;
        }

        /// <summary>
        /// Stores the host that SendWebRequest connects to on every later command.
        /// </summary>
        public override void Open(string portName)
        {
            this.PortName = portName;
            this.IsOpen = true;
        }

        /// <summary>
        /// No socket is held between requests, so clearing the flag is all there is to release.
        /// </summary>
        public override void Close()
        {
            this.IsOpen = false;
        }


        /// <summary>
        /// Has nothing to free, because each TcpClient and stream is disposed inside SendWebRequest
        /// before it returns.
        /// </summary>
        public void Dispose()
        {
        }


        /// <summary>
        /// Each direction is turned into signs for pan and tilt, then scaled by the normalized
        /// speeds. Home, stops and presets return complete envelopes early.
        /// </summary>
        private string getXml(Command command)
        {
            // Home is handled first because it carries no direction or speed values.
            if (command == Command.Home)
            {
                return getGoHomeXml();
            }

            // unit gives only the sign of each axis. For example, MoveRightDown sets pan to +1 and
            // tilt to -1, and getXml then scales them by the speeds.
            int unit = 1;
            int pan = 0;
            int tilt = 0;
            int zoom = 0;

            // A command this switch does not list, such as PowerOn, Init, Reset or GoPreset80,
            // leaves pan, tilt and zoom at 0. It then falls through to getPTZXml and yields a
            // ContinuousMove whose velocities are all "0", the same content as the stop envelope.
            switch (command)
            {
                case Command.MoveLeft:
                    pan = -unit;
                    break;
                case Command.MoveLeftUp:
                    pan = -unit;
                    tilt = unit;
                    break;
                case Command.MoveUp:			
                    tilt = unit;
                    break;
                case Command.MoveRightUp:
                    pan = unit;
                    tilt = unit;
                    break;
                case Command.MoveRight:
                    pan = unit;
                    break;
                case Command.MoveRightDown:
                    pan = unit;
                    tilt = -unit;
                    break;
                case Command.MoveDown:						
                    tilt = -unit;
                    break;
                case Command.MoveLeftDown:
                    pan = -unit;
                   tilt = -unit;
                    break;
                case Command.ZoomIn:
                    zoom = unit;
                    break;
                case Command.ZoomOut:
                    zoom = -unit;
                    break;
				
                // Both stops share one envelope that zeros pan, tilt and zoom, so ZoomStop also
                // halts any pan or tilt in progress.
                case Command.MoveStop:
                    return getStopXml();
                case Command.ZoomStop:
                    return getStopXml();

                // These strings go out as PresetToken, so the camera must hold presets whose
                // tokens are exactly Preset001 to Preset006.
                case Command.GoPreset1:
                    return getGotoPresetXml("Preset001");

                case Command.GoPreset2:
                    return getGotoPresetXml("Preset002");

                case Command.GoPreset3:
                    return getGotoPresetXml("Preset003");

                case Command.GoPreset4:
                    return getGotoPresetXml("Preset004");

                case Command.GoPreset5:
                    return getGotoPresetXml("Preset005");

                case Command.GoPreset6:
                    return getGotoPresetXml("Preset006");

                // The same strings go into PresetName here, while the GoPreset cases above send
                // them as PresetToken.
                case Command.SetPreset1:
                    return getSetPresetXml("Preset001");

                case Command.SetPreset2:
                    return getSetPresetXml("Preset002");

                case Command.SetPreset3:
                    return getSetPresetXml("Preset003");

                case Command.SetPreset4:
                    return getSetPresetXml("Preset004");

                case Command.SetPreset5:
                    return getSetPresetXml("Preset005");

                case Command.SetPreset6:
                    return getSetPresetXml("Preset006");
			}

			// Zoom and pan/tilt go out as separate requests; a zoom move sends only a Zoom
			// velocity, the direction's sign times Normalize(ZoomSpeed, 0, 1).
			if (zoom != 0)
            {
                return getZXml(zoom, Normalize(ZoomSpeed, 0, 1));
            }
            else
            {
                // For a given move, unused axes get 0; MoveLeft gives a pan of
                // -Normalize(PanSpeed, 0, 1) and a tilt of 0: the speed sets the size, the
                // direction the sign.
                return getPTZXml
                                (pan * Normalize(PanSpeed, 0, 1),
                               tilt * Normalize(TiltSpeed, 0, 1),
                                0);
            }
        }

        /// <summary>
        /// zoom carries only the sign, and the written value is the sign times the speed. Unlike
        /// getPTZXml, this envelope has no PanTilt element and no Timeout.
        /// </summary>
        private string getZXml(double zoom, double zoomSpeed)
        {
            string xml = "<?xml version='1.0' encoding='utf-8'?>" + Environment.NewLine +
                        "<s:Envelope" + Environment.NewLine +
                        "xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"" + Environment.NewLine +
                        "xmlns:tptz=\"http://www.onvif.org/ver20/ptz/wsdl\"" + Environment.NewLine +
                        "xmlns:tt=\"http://www.onvif.org/ver10/schema\">" + Environment.NewLine;
            // getWebserviceAuthentication returns null when the scheme is not Digest.
            // Concatenating null adds nothing, so the envelope then goes out without a Header.
            xml = xml + getWebserviceAuthentication();
            xml = xml + "<s:Body>" + Environment.NewLine +
                        "<tptz:ContinuousMove>" + Environment.NewLine +
                        "<tptz:ProfileToken>main</tptz:ProfileToken>" + Environment.NewLine +
                        "<tptz:Velocity>" + Environment.NewLine +
                        "<tt:Zoom x=\"###ZOOM###\"/>" + Environment.NewLine +
                        "</tptz:Velocity>" + Environment.NewLine +
                        "</tptz:ContinuousMove>" + Environment.NewLine +
                        "</s:Body>" + Environment.NewLine +
                        "</s:Envelope>";
            // Written culture-invariant, as xs:float needs a point as the decimal separator.
            xml = xml.Replace("###ZOOM###", (zoom * zoomSpeed).ToString(CultureInfo.InvariantCulture));

            return xml;
        }


        /// <summary>
        /// The zoom argument is always 0 from getXml. If Normalize(PanSpeed, 0, 1) returned 0.5,
        /// MoveLeft would write PanTilt x="-0.5" y="0" and Zoom x="0". PT60S is an xs:duration of
        /// 60 seconds that bounds the move.
        /// </summary>
        private string getPTZXml(double pan, double tilt, double zoom)
        {
            string xml = "<?xml version='1.0' encoding='utf-8'?>" + Environment.NewLine +
                        "<s:Envelope" + Environment.NewLine +
                        "xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"" + Environment.NewLine +
                        "xmlns:tptz=\"http://www.onvif.org/ver20/ptz/wsdl\"" + Environment.NewLine +
                        "xmlns:tt=\"http://www.onvif.org/ver10/schema\">" + Environment.NewLine;
            xml = xml + getWebserviceAuthentication();
            xml = xml + "<s:Body>" + Environment.NewLine +
                        "<tptz:ContinuousMove>" + Environment.NewLine +
                        "<tptz:ProfileToken>main</tptz:ProfileToken>" + Environment.NewLine +
                        "<tptz:Velocity>" + Environment.NewLine +
                        "<tt:PanTilt x=\"###PAN###\" y=\"###TILT###\"/>" + Environment.NewLine +
                        "<tt:Zoom x=\"###ZOOM###\"/>" + Environment.NewLine +
                        "</tptz:Velocity>" + Environment.NewLine +
                        "<tptz:Timeout>PT60S</tptz:Timeout>" + Environment.NewLine +
                        "</tptz:ContinuousMove>" + Environment.NewLine +
                        "</s:Body>" + Environment.NewLine +
                        "</s:Envelope>";
            // Each placeholder is replaced with invariant-culture text, so a comma-decimal locale
            // cannot write "0,5" into the attributes.
            xml = xml.Replace("###PAN###", pan.ToString(CultureInfo.InvariantCulture));
            xml = xml.Replace("###TILT###", tilt.ToString(CultureInfo.InvariantCulture));
            xml = xml.Replace("###ZOOM###", zoom.ToString(CultureInfo.InvariantCulture));

            return xml;
        }

        /// <summary>
        /// Clamps into [min, max]: for example, ensureInRange(120, 0, 100) gives 100 and
        /// ensureInRange(-5, 0, 100) gives 0.
        /// </summary>
        private static int ensureInRange(int value, int min, int max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }

            return value;
        }


        /// <summary>
        /// Uses GotoHomePosition with all speed values at 0 rather than a ContinuousMove, so the
        /// preset speeds do not apply.
        /// </summary>
        private string getGoHomeXml()
        {
            string xml = "<?xml version='1.0' encoding='utf-8'?>" + Environment.NewLine +
                        "<s:Envelope" + Environment.NewLine +
                        "xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"" + Environment.NewLine +
                        "xmlns:tptz=\"http://www.onvif.org/ver20/ptz/wsdl\"" + Environment.NewLine +
                        "xmlns:tt=\"http://www.onvif.org/ver10/schema\">" + Environment.NewLine;

            xml = xml + getWebserviceAuthentication();
            xml = xml + "<s:Body>" + Environment.NewLine +
                        "<tptz:GotoHomePosition>" + Environment.NewLine +
                        "<tptz:ProfileToken>main</tptz:ProfileToken>" + Environment.NewLine +
                        "<tptz:Speed>" + Environment.NewLine +
                        "<tt:PanTilt x=\"0\" y=\"0\" space=\"http://uri1\"/>" + Environment.NewLine +
                        "<tt:Zoom x=\"0\" space=\"http://uri1\"/>" + Environment.NewLine +
                        "</tptz:Speed>" + Environment.NewLine +
                        "</tptz:GotoHomePosition>" + Environment.NewLine +
                        "</s:Body>" + Environment.NewLine +
                        "</s:Envelope>";

            return xml;
        }

        /// <summary>
        /// The preset name is substituted only after the header is built, so the nonce and digest
        /// do not depend on it.
        /// </summary>
        private string getSetPresetXml(string preset)
        {
            string xml = "<?xml version='1.0' encoding='utf-8'?>" + Environment.NewLine +
                        "<s:Envelope" + Environment.NewLine +
                        "xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"" + Environment.NewLine +
                        "xmlns:tptz=\"http://www.onvif.org/ver20/ptz/wsdl\"" + Environment.NewLine +
                        "xmlns:tt=\"http://www.onvif.org/ver10/schema\">" + Environment.NewLine;

            xml = xml + getWebserviceAuthentication();
            xml = xml + "<s:Body>" + Environment.NewLine +
                         "<tptz:SetPreset>" + Environment.NewLine +
                        "<tptz:ProfileToken>main</tptz:ProfileToken>" + Environment.NewLine +
                        "<tptz:PresetName>###PRESET###</tptz:PresetName>" + Environment.NewLine +
                        "</tptz:SetPreset>" + Environment.NewLine +
                        "</s:Body>" + Environment.NewLine +
                        "</s:Envelope>";

            return xml.Replace("###PRESET###", preset);
        }

        private string getGotoPresetXml(string preset)
        {
            string xml = "<?xml version='1.0' encoding='utf-8'?>" + Environment.NewLine +
                        "<s:Envelope" + Environment.NewLine +
                        "xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"" + Environment.NewLine +
                        "xmlns:tptz=\"http://www.onvif.org/ver20/ptz/wsdl\"" + Environment.NewLine +
                        "xmlns:tt=\"http://www.onvif.org/ver10/schema\">" + Environment.NewLine;
            xml = xml + getWebserviceAuthentication();
            xml = xml + "<s:Body>" + Environment.NewLine +
                        "<tptz:GotoPreset>" + Environment.NewLine +
                        "<tptz:ProfileToken>main</tptz:ProfileToken>" + Environment.NewLine +
                        "<tptz:PresetToken>###PRESET###</tptz:PresetToken>" + Environment.NewLine +
                        "</tptz:GotoPreset>" + Environment.NewLine +
                        "</s:Body>" + Environment.NewLine +
                        "</s:Envelope>";

            return xml.Replace("###PRESET###", preset);
        }

        /// <summary>
        /// Uses the same ContinuousMove shape as getPTZXml, with literal zeros and the same
        /// 60-second timeout.
        /// </summary>
        private string getStopXml()
        {
            string xml = "<?xml version='1.0' encoding='utf-8'?>" + Environment.NewLine +
                        "<s:Envelope" + Environment.NewLine +
                        "xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"" + Environment.NewLine +
                        "xmlns:tptz=\"http://www.onvif.org/ver20/ptz/wsdl\"" + Environment.NewLine +
                        "xmlns:tt=\"http://www.onvif.org/ver10/schema\">" + Environment.NewLine;
            xml = xml + getWebserviceAuthentication();
            xml = xml + "<s:Body>" + Environment.NewLine +
                        "<tptz:ContinuousMove>" + Environment.NewLine +
                        "<tptz:ProfileToken>main</tptz:ProfileToken>" + Environment.NewLine +
                        "<tptz:Velocity>" + Environment.NewLine +
                        "<tt:PanTilt x=\"0\" y=\"0\"/>" + Environment.NewLine +
                        "<tt:Zoom x=\"0\"/>" + Environment.NewLine +
                        "</tptz:Velocity>" + Environment.NewLine +
                        "<tptz:Timeout>PT60S</tptz:Timeout>" + Environment.NewLine +
                        "</tptz:ContinuousMove>" + Environment.NewLine +
                        "</s:Body>" + Environment.NewLine +
                        "</s:Envelope>";

            return xml;
        }


        /// <summary>
        /// For Digest, builds a UsernameToken whose Password is Base64(SHA1(nonce + created +
        /// password)), sent along with the nonce and the creation time. Any other scheme returns
        /// null.
        /// </summary>
        private string getWebserviceAuthentication()
        {
            string xml = null;

            if (authenticationScheme == AuthenticationScheme.Digest)
            {
                // The "s" format gives a sortable local-style timestamp with no zone, and the
                // appended Z marks it as UTC. The same string has to be both hashed and sent in
                // Created.
                string created = DateTime.UtcNow.ToString("s") + "Z";

                // A new 16-byte random nonce is made for each envelope, so two requests never
                // share a nonce or digest.
                byte[] nonce = new byte[16];

                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(nonce);
                }

                string nonceBase64 = Convert.ToBase64String(nonce);

                // The Base64 round trip returns the same 16 bytes, so the digest is computed over
                // the raw nonce bytes that the Nonce element carries in Base64.
                string passwordDigest = createPasswordDigest(Convert.FromBase64String(nonceBase64), created, Password);

                xml = "<s:Header>" + Environment.NewLine +
                    "<wsse:Security xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" + Environment.NewLine +
                    "<wsse:UsernameToken>" + Environment.NewLine +
                    "<wsse:Username>" + UserName + "</wsse:Username>" + Environment.NewLine +
                        "<wsse:Password Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest\">" + passwordDigest + "</wsse:Password>" + Environment.NewLine +
                        "<wsse:Nonce EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + nonceBase64 + "</wsse:Nonce>" + Environment.NewLine +
                        "<wsu:Created>" + created + "</wsu:Created>" + Environment.NewLine +
                        "</wsse:UsernameToken>" + Environment.NewLine +
                        "</wsse:Security>" + Environment.NewLine +
                        "</s:Header>" + Environment.NewLine;
            }


            return xml;
        }


        /// <summary>
        /// Builds the full HTTP request by hand for the device_service path. Connection: close
        /// makes the server end the connection after replying, which is what lets ReadToEnd in
        /// SendWebRequest return.
        /// </summary>
        private string Request(string host, string postdata)
        {
            //非GETコマンド用
            string HTTPPost = "POST /onvif/device_service HTTP/1.1\r\n";

            HTTPPost += "Content-Type: application/soap+xml; charset=utf-8\r\n";
            // postdata.Length counts UTF-16 characters. It matches the byte count only while the
            // envelope stays ASCII.
            HTTPPost += "Content-Length: " + postdata.Length + "\r\n";
            HTTPPost += "Accept-Encoding: gzip, deflate\r\n";
            HTTPPost += "Connection: close\r\n\r\n";
            HTTPPost += postdata + "\r\n";

            // isHttps is false here, so the connection goes to PortNumber rather than 443.
            return SendWebRequest(host, HTTPPost, false);

        }

        /// <summary>
        /// Returns the whole raw reply, with status line and headers as well as the body. ReadToEnd
        /// blocks until the camera closes the connection.
        /// </summary>
        private string SendWebRequest(string host, string request, bool isHttps)
        {
            using (TcpClient tcp = new TcpClient())
            {
                tcp.Connect(host, (isHttps) ? 443 : PortNumber);

                using (NetworkStream networkStream = tcp.GetStream())
                {
                    if (isHttps)
                    {
                    }

                    // StreamWriter built on a stream writes UTF-8 without a byte order mark.
                    // Disposing the reader and writer closes the network stream, but that happens
                    // only after ReadToEnd has returned.
                    using (StreamWriter streamWriter = new StreamWriter(networkStream))
                    using (StreamReader streamReader = new StreamReader(networkStream))
                    {
                        streamWriter.Write(request);
                        streamWriter.Flush();

                        return streamReader.ReadToEnd();
                    }
                }
            }
        }


        /// <summary>
        /// A null or empty password yields an empty Password element instead of a digest. Otherwise
        /// the input is the nonce bytes, then the UTF-8 bytes of the created string, then the UTF-8
        /// bytes of the password, in that order.
        /// </summary>
        private static string createPasswordDigest(byte[] nonce, string createdTime, string password)
        {
            if (String.IsNullOrEmpty(password))
            {
                return "";
            }

            byte[] bCreated = Encoding.UTF8.GetBytes(createdTime);
            byte[] bPassword = Encoding.UTF8.GetBytes(password);

            // For example, a 16-byte nonce, the 20-character created string and an 8-byte ASCII
            // password give a 44-byte array. SHA-1 reduces it to 20 bytes, which encode to 28
            // Base64 characters.
            byte[] array = new byte[nonce.Length + bCreated.Length + bPassword.Length];

            Array.Copy(nonce, array, nonce.Length);
            Array.Copy(bCreated, 0, array, nonce.Length, bCreated.Length);
            Array.Copy(bPassword, 0, array, nonce.Length + bCreated.Length, bPassword.Length);

            SHA1 sha1 = SHA1.Create();

            string passwordDigest = Convert.ToBase64String(sha1.ComputeHash(array));

            return passwordDigest;
        }



        /// <summary>
        /// Read each time an envelope is built, so a change affects the next request's header.
        /// </summary>
        private AuthenticationScheme authenticationScheme;

        /// <summary>
        /// Only Digest leads getWebserviceAuthentication to add a header. Unknown is the value a
        /// default-initialized field would have.
        /// </summary>
        private enum AuthenticationScheme
        {
            Unknown = 0,
            Digest = 1,
            UsernameToken = 2
        }
    }

}
