/*
 * xUnit tests for the camera controller library. They check the exact bytes or HTTP requests each
 * protocol class produces. CameraFactoryTests covers which class each protocol name or enum value
 * creates, along with the protocol queries. SerialCameraTests opens controllers on a SerialPair
 * and reads what was written, IPCameraTests sends to local UDP or HTTP listeners and reads what
 * arrived, and OnvifCameraTests checks SOAP bodies, the WS-Security digest and number formatting
 * under another culture. Speeds and camera numbers are set between commands, so each assertion
 * pins the output for the values set just before it.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DRALETO.Encoder.Utils;
using Xunit;
using Cmd = DRALETO.Encoder.Utils.CameraControl.Command;

namespace PTZCameraControl.Tests
{
    public class CameraFactoryTests
    {
        [Fact]
        public void CreateByNameGivesTheProtocolsClass()
        {
            // Pairs of protocol name and expected class name, read two at a time by the loop.
            // Several names share a class. Matching is case-sensitive: "Visca over IP" and "Visca
            // Over IP" give different classes.
            var expected = new[]
            {
                "Visca", "SonyCameraControl", "Canon", "CanonCameraControl", "Bicom IP Camera", "BicomIPCameraControl",
                "Axis IP Camera", "AxisIPCameraControl", "Lumens Onvif", "OnvifIPCameraControl", "Pelco-D", "PelcoDCameraControl",
                "iSmart Pelco-D", "ISmartPelcoDCameraControl", "I-Smart Visca", "ISmartViscaCameraControl",
                "Lumens Visca", "LumensViscaCameraControl", "Generic Onvif", "GenericOnvifIPCameraControl",
                "Visca over IP", "SonyIPCameraControl", "iSmart Visca over IP", "ISmartViscaIPCameraControl",
                "Sony Visca Over IP", "SonyVIscaIPCameraControl", "Lumens Visa Over IP", "SonyVIscaIPCameraControl",
                "Visca Over IP", "SonyVIscaIPCameraControl",
            };
            for (int i = 0; i < expected.Length; i += 2)
            {
                Assert.Equal(expected[i + 1], CameraControl.Create(expected[i]).GetType().Name);
            }
            // An unmatched name throws ArgumentOutOfRangeException rather than returning null.
            Assert.Throws<ArgumentOutOfRangeException>(() => CameraControl.Create("Unknown"));
        }

        [Fact]
        public void CreateByEnumGivesTheProtocolsClass()
        {
            Assert.IsType<SonyCameraControl>(CameraControl.Create(CameraControl.Protocol.Sony));
            Assert.IsType<PelcoDCameraControl>(CameraControl.Create(CameraControl.Protocol.PelcoD));
            Assert.IsType<GenericOnvifIPCameraControl>(CameraControl.Create(CameraControl.Protocol.GenericOnvifIPCameraControl));
            Assert.Equal("ISmartViscaIPCameraControl", CameraControl.Create(CameraControl.Protocol.ISmartViscaIP).GetType().Name);
            Assert.IsType<SonyVIscaIPCameraControl>(CameraControl.Create(CameraControl.Protocol.VeltelioViscaIP));
            // An undefined enum value, here the cast 99, also throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => CameraControl.Create((CameraControl.Protocol)99));
        }

        [Fact]
        public void ProtocolQueries()
        {
            // GetSupportedProtocols gives only these four names, in this order, fewer than Create
            // accepts.
            Assert.Equal(new[] { "Generic Onvif", "Pelco-D", "Visca", "Visca Over IP" }, CameraControl.GetSupportedProtocols());
            Assert.False(CameraControl.IsIPCamera("Visca"));
            Assert.True(CameraControl.IsIPCamera("Axis IP Camera"));
            Assert.True(CameraControl.IsIPCamera("Visca Over IP"));
            // IsIPCamera throws for an unknown name, whereas IsPortNumberCustomizable below just
            // returns false for it.
            Assert.Throws<ArgumentOutOfRangeException>(() => CameraControl.IsIPCamera("Unknown"));
            Assert.True(CameraControl.IsPortNumberCustomizable("Generic Onvif"));
            // Of the two Onvif names, only Generic Onvif lets the port number be set.
            Assert.False(CameraControl.IsPortNumberCustomizable("Lumens Onvif"));
            Assert.False(CameraControl.IsPortNumberCustomizable("Unknown"));
        }
    }

    public class SerialCameraTests
    {
        /// <summary>
        /// BitConverter.ToString gives upper-case hex pairs joined by hyphens, the form every byte
        /// assertion here uses. IPCameraTests reuses it too.
        /// </summary>
        internal static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes);
        }

        /// <summary>
        /// Opens the controller on the pair's CameraEnd and fails at once if it did not open, so
        /// byte checks never run against a closed port.
        /// </summary>
        private static CameraControl open(string protocol, SerialPair pair)
        {
            var camera = CameraControl.Create(protocol);
            camera.PortName = pair.CameraEnd;
            camera.Open();
            Assert.True(camera.IsOpen);
            return camera;
        }

        [Fact]
        public void SonyViscaAddressesTheCameraScalesSpeedsAndSendsInitsTwoPackets()
        {
            using (var pair = new SerialPair())
            {
                var camera = open("Visca", pair);
                // A second Open on an already open controller keeps it open.
                camera.Open();
                Assert.True(camera.IsOpen);
                camera.SendCommand(Cmd.ZoomIn);
                Assert.Equal("81-01-04-07-27-FF", Hex(pair.Read(6)));
                // Camera number and pan and tilt speeds change before Init, so both later outputs
                // are read under the new settings.
                camera.CameraNumber = 2;
                camera.PanSpeed = 50;
                camera.TiltSpeed = 100;
                camera.SendCommand(Cmd.Init);
                Assert.Equal("88-30-01-FF-88-01-00-01-FF", Hex(pair.Read(9)));
                camera.SendCommand(Cmd.MoveLeft);
                Assert.Equal("82-01-06-01-0C-18-01-03-FF", Hex(pair.Read(9)));
                camera.Close();
            }
        }

        [Fact]
        public void CloseThenSendCommandSendsNothing()
        {
            using (var pair = new SerialPair())
            {
                var camera = open("Lumens Visca", pair);
                camera.Close();
                Assert.False(camera.IsOpen);
                camera.SendCommand(Cmd.Home);
                // ReadPending must be empty, because nothing may be written after Close, and
                // SendCommand does not throw.
                Assert.Empty(pair.ReadPending());
            }
        }

        [Fact]
        public void CanonSendsSpeedsAsHexDigitsThenTheMove()
        {
            using (var pair = new SerialPair())
            {
                var camera = open("Canon", pair);
                camera.SendCommand(Cmd.ZoomIn);
                // Zoom gives 15 bytes both before and after the ZoomSpeed change. Only the bytes
                // differ with the speed, not the count.
                Assert.Equal("FF-30-31-00-B4-31-37-EF-FF-30-31-00-A2-32-EF", Hex(pair.Read(15)));
                camera.PanSpeed = 40;
                camera.TiltSpeed = 100;
                camera.SendCommand(Cmd.MoveRight);
                Assert.Equal("FF-30-31-00-50-31-34-34-EF-FF-30-31-00-51-33-32-30-EF-FF-30-31-00-60-31-30-EF", Hex(pair.Read(26)));
                camera.ZoomSpeed = 50;
                camera.SendCommand(Cmd.ZoomIn);
                Assert.Equal("FF-30-31-00-B4-31-33-EF-FF-30-31-00-A2-32-EF", Hex(pair.Read(15)));
                camera.Close();
            }
        }

        [Fact]
        public void PelcoDAddsChecksumModulo256AndZoomsWithTwoFrames()
        {
            using (var pair = new SerialPair())
            {
                var camera = open("Pelco-D", pair);
                camera.PanSpeed = 50;
                camera.SendCommand(Cmd.MoveRight);
                // Pelco-D output is read in seven-byte frames: one for a move or Home, and two for
                // ZoomIn.
                Assert.Equal("FF-01-00-02-1F-00-22", Hex(pair.Read(7)));
                camera.ZoomSpeed = 100;
                camera.SendCommand(Cmd.ZoomIn);
                Assert.Equal("FF-01-00-25-00-09-2F-FF-01-00-20-20-00-41", Hex(pair.Read(14)));
                camera.CameraNumber = 200;
                camera.SendCommand(Cmd.Home);
                Assert.Equal("FF-C8-00-07-00-22-F1", Hex(pair.Read(7)));
                camera.Close();
            }
        }

        [Fact]
        public void ISmartPelcoDSendsInitFramesAndUnInitOnClose()
        {
            using (var pair = new SerialPair())
            {
                var camera = open("iSmart Pelco-D", pair);
                camera.SendCommand(Cmd.Init);
                Assert.Equal("FF-01-00-00-00-00-01-FF-01-00-07-00-51-59", Hex(pair.Read(14)));
                camera.SendCommand(Cmd.Home);
                Assert.Equal("FF-01-00-07-00-22-2A", Hex(pair.Read(7)));
                // Close itself writes a final frame, read after Close returns, and leaves IsOpen
                // false.
                camera.Close();
                Assert.Equal("FF-01-00-07-00-50-58", Hex(pair.Read(7)));
                Assert.False(camera.IsOpen);
            }
        }

        [Fact]
        public void ISmartViscaScalesSpeedsToFortyAndSendsUnInitOnClose()
        {
            using (var pair = new SerialPair())
            {
                var camera = open("I-Smart Visca", pair);
                camera.PanSpeed = 50;
                camera.TiltSpeed = 100;
                camera.SendCommand(Cmd.MoveUp);
                Assert.Equal("81-01-06-01-14-28-03-01-FF", Hex(pair.Read(9)));
                // Close writes a seven-byte frame before the port is closed.
                camera.Close();
                Assert.Equal("81-01-04-3F-02-50-FF", Hex(pair.Read(7)));
            }
        }

        [Fact]
        public void ErrorPaths()
        {
            var camera = CameraControl.Create("Visca");
            // An empty name makes Open throw ArgumentNullException. Open with no PortName throws
            // exactly Exception, since xUnit's Assert.Throws matches the exact type.
            Assert.Throws<ArgumentNullException>(() => camera.Open(string.Empty));
            Assert.Throws<Exception>(() => camera.Open());
            // A port that cannot be opened does not throw. IsOpen just stays false.
            camera.Open("/nonexistent/serial-device");
            Assert.False(camera.IsOpen);
            // On the plain Visca class, SendCommand rejects UnInit with
            // ArgumentOutOfRangeException even though the camera is not open.
            Assert.Throws<ArgumentOutOfRangeException>(() => camera.SendCommand(Cmd.UnInit));
        }
    }

    public class IPCameraTests
    {
        private static string hex(byte[] bytes)
        {
            return SerialCameraTests.Hex(bytes);
        }

        /// <summary>
        /// PortName and PortNumber are both set before Open. Tests that hand the host to Open
        /// instead pass null here.
        /// </summary>
        private static CameraControl create(string protocol, string portName, int portNumber)
        {
            var camera = CameraControl.Create(protocol);
            camera.PortName = portName;
            camera.PortNumber = portNumber;
            return camera;
        }

        [Fact]
        public void ViscaOverIPSendsPlainFramesToPortNumber()
        {
            using (var udp = new UdpStandIn())
            {
                var camera = create("Visca over IP", "127.0.0.1", udp.Port);
                camera.Open();
                camera.ZoomSpeed = 100;
                camera.SendCommand(Cmd.ZoomIn);
                // Plain Visca over IP sends the bare six-byte frame to the given UDP port, and
                // Close leaves IsOpen false.
                Assert.Equal("81-01-04-07-27-FF", hex(udp.Receive()));
                camera.Close();
                Assert.False(camera.IsOpen);
            }
        }

        [Fact]
        public void SonyViscaOverIPAddsHeaderWithPayloadLengthAndAdvancingSequence()
        {
            using (var udp = new UdpStandIn())
            {
                var camera = create("Sony Visca Over IP", "127.0.0.1", udp.Port);
                camera.Open();
                camera.SendCommand(Cmd.Home);
                // Home's five-byte frame and MoveStop's nine-byte frame each arrive behind an
                // eight-byte prefix, 13 and 17 bytes in all. The prefix differs between the two
                // sends.
                Assert.Equal("01-00-00-05-00-00-00-01-81-01-06-04-FF", hex(udp.Receive()));
                camera.SendCommand(Cmd.MoveStop);
                Assert.Equal("01-00-00-09-00-00-00-02-81-01-06-01-01-01-03-03-FF", hex(udp.Receive()));
            }
        }

        [Fact]
        public void ISmartViscaOverIPSendsInitOnOpenAndUnInitOnClose()
        {
            using (var udp = new UdpStandIn())
            {
                var camera = create("iSmart Visca over IP", null, udp.Port);
                camera.Open("127.0.0.1");
                // Open itself sends a datagram before any command, and Close sends another, so the
                // first Receive gets the one from Open.
                Assert.Equal("82-00-81-01-04-3F-02-51-FF", hex(udp.Receive()));
                camera.SendCommand(Cmd.Home);
                Assert.Equal("82-00-81-01-06-04-FF", hex(udp.Receive()));
                camera.Close();
                Assert.Equal("82-00-81-01-04-3F-02-50-FF", hex(udp.Receive()));
            }
        }

        [Fact]
        public void OpenWithAHostNameSendsToThatHost()
        {
            // With PortName null, both plain and Sony Visca over IP must send to the host given to
            // Open. EndsWith ignores the Sony prefix.
            foreach (var protocol in new[] { "Visca over IP", "Sony Visca Over IP" })
            {
                using (var udp = new UdpStandIn())
                {
                    var camera = create(protocol, null, udp.Port);
                    camera.Open("127.0.0.1");
                    camera.SendCommand(Cmd.Home);
                    Assert.EndsWith("81-01-06-04-FF", hex(udp.Receive()));
                }
            }
        }

        private static void waitWhileBusy(CameraControl camera)
        {
            // Polls IsBusy every 50 ms for at most 200 rounds, about 10 seconds, then fails if it
            // is still busy.
            for (int i = 0; i < 200 && camera.IsBusy; i++)
            {
                Thread.Sleep(50);
            }
            Assert.False(camera.IsBusy);
        }

        [Fact]
        public void SendCommandAsyncSendsAndLeavesIsBusyFalse()
        {
            using (var udp = new UdpStandIn())
            {
                var camera = create("Visca over IP", "127.0.0.1", udp.Port);
                camera.Open();
                // UnInit is sent asynchronously first. The first datagram received must be Home's,
                // so UnInit produces none, and IsBusy must clear after each send.
                camera.SendCommandAsync(Cmd.UnInit);
                waitWhileBusy(camera);
                camera.SendCommandAsync(Cmd.Home);
                Assert.Equal("81-01-06-04-FF", hex(udp.Receive()));
                waitWhileBusy(camera);
            }
        }

        [Fact]
        public void AxisQueuesGetsInOrderWithBasicAuthorizationAndSendsNothingForInit()
        {
            using (var http = new HttpStandIn())
            {
                var camera = create("Axis IP Camera", http.Address, 0);
                camera.UserName = "admin";
                camera.Password = "secret";
                camera.PanSpeed = 40;
                camera.Open();
                // Init produces no request, so the first GET is the move. Requests arrive in the
                // order sent, and NextRequest returns null once none remain.
                camera.SendCommand(Cmd.Init);
                camera.SendCommand(Cmd.MoveLeft);
                camera.SendCommand(Cmd.MoveStop);
                camera.SendCommand(Cmd.GoPreset3);

                var first = http.NextRequest();
                // Pan speed 40 to the left appears as -40 in the query.
                Assert.StartsWith("GET /axis-cgi/com/ptz.cgi?continuouspantiltmove=-40,0 HTTP/1.1", first);
                Assert.Contains("Authorization: Basic YWRtaW46c2VjcmV0", first);
                // MoveStop sends a zero move, and GoPreset3 sends preset number 3.
                Assert.StartsWith("GET /axis-cgi/com/ptz.cgi?continuouspantiltmove=0,0 ", http.NextRequest());
                Assert.StartsWith("GET /axis-cgi/com/ptz.cgi?gotoserverpresetno=3 ", http.NextRequest());
                Assert.Null(http.NextRequest());
            }
        }

        [Fact]
        public void BicomGetCarriesPayloadAndAuthorization()
        {
            using (var http = new HttpStandIn())
            {
                var camera = create("Bicom IP Camera", null, 0);
                camera.UserName = "admin";
                camera.Password = "secret";
                camera.PanSpeed = 100;
                // Bicom takes its host from Open rather than from PortName.
                camera.Open(http.Address);
                camera.SendCommand(Cmd.MoveRight);

                var request = http.NextRequest();
                Assert.StartsWith("GET /rcp.xml?command=0x09A5&type=P_OCTET&direction=WRITE&num=1&payload=0x8000060110858F0000 HTTP/1.1", request);
                Assert.Contains("Authorization: Basic YWRtaW46c2VjcmV0", request);
                // Setting TiltSpeed to 0 before MoveLeftUp shows up in the payload of the second
                // request.
                camera.TiltSpeed = 0;
                camera.SendCommand(Cmd.MoveLeftUp);
                Assert.Contains("&payload=0x8000060110850F8000 ", http.NextRequest());
            }
        }
    }

    public class OnvifCameraTests
    {
        /// <summary>
        /// Sends one command, checks it was posted to the Onvif device service and returns the
        /// whole request for further asserts.
        /// </summary>
        private static string send(CameraControl camera, HttpStandIn http, Cmd command)
        {
            camera.SendCommand(command);
            var request = http.NextRequest();
            Assert.StartsWith("POST /onvif/device_service HTTP/1.1", request);
            return request;
        }

        private static CameraControl create(HttpStandIn http)
        {
            var camera = CameraControl.Create("Lumens Onvif");
            camera.PortNumber = http.Port;
            camera.UserName = "admin";
            // Open gets the host, and PortNumber comes from the local HTTP listener. Password
            // stays unset so tests can set it later.
            camera.Open("127.0.0.1");
            return camera;
        }

        [Fact]
        public void SoapBodiesForMovePresetAndStop()
        {
            using (var http = new HttpStandIn())
            {
                var camera = create(http);
                camera.PanSpeed = 50;
                camera.TiltSpeed = 100;
                var move = send(camera, http, Cmd.MoveLeftUp);
                Assert.Contains("<tptz:ContinuousMove>", move);
                // Speeds map to fractions of 100: pan 50 to the left gives x -0.5, and tilt 100 up
                // gives y 1.
                Assert.Contains("<tt:PanTilt x=\"-0.5\" y=\"1\"/>", move);
                // The request ends with LastXml, so the body sent is exactly the XML the
                // controller kept.
                Assert.EndsWith(((OnvifIPCameraControl)camera).LastXml, move);

                var preset = send(camera, http, Cmd.GoPreset2);
                Assert.Contains("<tptz:GotoPreset>", preset);
                Assert.Contains("<tptz:PresetToken>Preset002</tptz:PresetToken>", preset);

                // MoveStop sends PanTilt 0,0.
                Assert.Contains("<tt:PanTilt x=\"0\" y=\"0\"/>", send(camera, http, Cmd.MoveStop));

                camera.ZoomSpeed = 50;
                // Zoom speed 50 outward gives x -0.5.
                Assert.Contains("<tt:Zoom x=\"-0.5\"/>", send(camera, http, Cmd.ZoomOut));
            }
        }

        [Fact]
        public void WsSecurityDigestCoversNonceCreatedAndPassword()
        {
            using (var http = new HttpStandIn())
            {
                var camera = create(http);
                // With no Password set, the digest element is sent empty.
                Assert.Contains("PasswordDigest\"></wsse:Password>", send(camera, http, Cmd.Home));

                camera.Password = "secret";
                var request = send(camera, http, Cmd.Home);
                Assert.Contains("<wsse:Username>admin</wsse:Username>", request);
                var nonce = Convert.FromBase64String(Regex.Match(request, "Base64Binary\">([^<]+)<").Groups[1].Value);
                var created = Regex.Match(request, "<wsu:Created>([^<]+)<").Groups[1].Value;
                var digest = Regex.Match(request, "PasswordDigest\">([^<]+)<").Groups[1].Value;
                // Rebuilds the WS-Security UsernameToken digest: Base64 of SHA-1 over the nonce,
                // the Created text and the password. The 6 extra bytes are the six characters of
                // "secret", assuming Created is all ASCII.
                var input = new byte[nonce.Length + created.Length + 6];
                nonce.CopyTo(input, 0);
                Encoding.UTF8.GetBytes(created + "secret").CopyTo(input, nonce.Length);
                Assert.Equal(Convert.ToBase64String(SHA1.Create().ComputeHash(input)), digest);
            }
        }

        [Fact]
        public void VelocitiesAreCultureInvariant()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, so the assertion on "0.4" shows velocities are
            // formatted independently of the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var http = new HttpStandIn())
                {
                    var camera = create(http);
                    camera.PanSpeed = 40;
                    Assert.Contains("<tt:PanTilt x=\"0.4\" y=\"0\"/>", send(camera, http, Cmd.MoveRight));
                }
            }
            finally
            {
                // The saved culture is restored in finally so later tests on this thread are
                // unaffected even when an assertion fails.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
