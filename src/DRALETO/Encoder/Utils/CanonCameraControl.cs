/*
 * Builds the serial byte frames for Canon-protocol cameras. GetCommand turns the base class's
 * percentage speeds into ASCII-coded fields with getSpeed and getZoomSpeed and addresses frames
 * with CanonCameraNumber, an ASCII digit derived from CameraNumber. Each frame starts with 0xFF
 * 0x30, a camera byte and 0x00, and ends with 0xEF; commands needing several settings concatenate
 * frames into one array, which the base class writes in a single call. Commands without a case
 * throw ArgumentOutOfRangeException.
 */
using System;

namespace DRALETO.Encoder.Utils
{
    public class CanonCameraControl : CameraControl
    {
        #region Fields

        private const byte CanonFirstCameraNumber = 0x31; // experimental defined (Canon starts with 0, but we'll mark first camera as 1)

        private const int CanonPanSpeedMin = 0x8; //8
        private const int CanonTiltSpeedMin = 0x8; //8

        private const int CanonPanSpeedMax = 0x320; // 800
        private const int CanonTiltSpeedMax = 0x320; // 800

        #endregion Fields

        public CanonCameraControl()
            : base()
        {
            // ZoomSpeed is a percentage; 100 gives the top zoom step 7.
            this.ZoomSpeed = 100;
        }

        /// <summary>
        /// Turns the 1-based CameraNumber into an ASCII digit: camera 1 gives 0x31 ('1'), camera 3
        /// gives 0x33 ('3'), and camera 0 gives 0x30.
        /// </summary>
        private byte CanonCameraNumber
        {
            get
            {
                return (byte)(CanonFirstCameraNumber + this.CameraNumber - 1);
            }
        }

        /// <summary>
        /// Writes the scaled speed as three ASCII hex digits. For example, 40 percent gives
        /// (int)(0.4*792) + 8 = 324 = "144", so the bytes are '1','4','4'. The value is not
        /// clamped; values above 0xFFF give more than three digits, and only the first three are
        /// sent.
        /// </summary>
        private static void getSpeed(int speed, int minSpeed, int maxSpeed, out byte speed1, out byte speed2, out byte speed3)
        {
            // A negative percentage gives a negative value whose X3 text is eight hex digits; for
            // -10 the value is -71, written FFFFFFB9, so the three bytes become 'F','F','F'.
            var val = (int)((decimal)speed / 100 * (maxSpeed - minSpeed)) + minSpeed;
            var hex = val.ToString("X3");
            speed1 = (byte)(hex[0]);
            speed2 = (byte)(hex[1]);
            speed3 = (byte)(hex[2]);
        }

        private static byte getZoomSpeed(int zoomSpeed)
        {
            // Maps the percentage onto steps 0..7 and truncates: 40 gives 2.8, so 2; results above
            // 7 or below 0 are clamped. Adding 0x30 makes the step an ASCII digit, so step 7 is
            // 0x37.
            var val = (int)((zoomSpeed * 7d) / 100d);
            if (val > 7)
            {
                val = 7;
            }
            else if (val < 0)
            {
                val = 0;
            }
            return (byte)(val + 0x30);
        }

        protected override byte[] GetCommand(Command command)
        {
            // Both speed triples are computed for every command, including ones that do not use
            // them; getSpeed cannot fail here, since X3 always gives at least three characters.
            byte ps1, ps2, ps3;
            getSpeed(this.PanSpeed, CanonPanSpeedMin, CanonPanSpeedMax, out ps1, out ps2, out ps3);

            byte ts1, ts2, ts3;
            getSpeed(this.TiltSpeed, CanonTiltSpeedMin, CanonTiltSpeedMax, out ts1, out ts2, out ts3);

            switch (command)
            {
                // Each move sends three frames (pan speed, tilt speed, then direction), so the
                // current PanSpeed and TiltSpeed apply to every move. Across the move cases the
                // two direction digits read pan then tilt: '0' none, '1' right or up, '2' left or
                // down; MoveStop sends '0','0'.
                case Command.MoveDown:
                    return new byte[] {  
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x50, ps1, ps2, ps3, 0xEF, // Pan Spd = set pan speed ps1..ps3,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x51, ts1, ts2, ts3, 0xEF, // Tilt Spd = set tilt speed ts1..ts3
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x60, 0x30, 0x32, 0xEF     // move down
                    };

                // Recall uses opcode 0x8A and store uses 0x89, each followed by the preset number
                // as an ASCII digit from '1' to '6'.
                case Command.GoPreset1:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x8A, 0x31, 0xEF};

                case Command.GoPreset2:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x8A, 0x32, 0xEF};

                case Command.GoPreset3:
                    return new byte[] { 0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x8A, 0x33, 0xEF };

                case Command.GoPreset4:
                    return new byte[] { 0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x8A, 0x34, 0xEF };

                case Command.GoPreset5:
                    return new byte[] { 0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x8A, 0x35, 0xEF };

                case Command.GoPreset6:
                    return new byte[] { 0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x8A, 0x36, 0xEF };

                case Command.Home:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x57, 0xEF};

                // The first two frames carry a fixed 0x30 as camera byte instead of
                // CanonCameraNumber, so they do not follow CameraNumber; the last three address
                // the configured camera.
                case Command.Init:
                    return new byte[] 
                    { 
                        0xFF, 0x30, 0x30, 0x00, 0x8F, 0x30, 0xEF, // execute install
                        0xFF, 0x30, 0x30, 0x00, 0x8F, 0x31, 0xEF, // execute set rs232 com 
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x90, 0x30, 0xEF, // recall all pre speed   
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x94, 0x31, 0xEF, // set Pan/Tilt pre speed
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x86, 0x30, 0xEF  // reset motor
                    };

                case Command.MoveLeft:
                    return new byte[] {  
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x50, ps1, ps2, ps3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x51, ts1, ts2, ts3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x60, 0x32, 0x30, 0xEF }; // move left

                case Command.MoveLeftDown:
                    return new byte[] {  
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x50, ps1, ps2, ps3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x51, ts1, ts2, ts3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x60, 0x32, 0x32, 0xEF }; // move left & down

                case Command.MoveLeftUp:
                    return new byte[] {  
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x50, ps1, ps2, ps3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x51, ts1, ts2, ts3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x60, 0x32, 0x31, 0xEF }; // move left & up

                case Command.MoveStop:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x60, 0x30, 0x30, 0xEF};

                // PowerOff and PowerOn share opcode 0xA0 and differ only in the digit, '0' for off
                // and '1' for on.
                case Command.PowerOff:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0xA0, 0x30, 0xEF};

                case Command.PowerOn:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0xA0, 0x31, 0xEF};

                case Command.Reset:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0xAA, 0xEF};

                case Command.MoveRight:
                    return new byte[] {  
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x50, ps1, ps2, ps3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x51, ts1, ts2, ts3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x60, 0x31, 0x30, 0xEF }; // move right

                case Command.MoveRightDown:
                    return new byte[] {  
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x50, ps1, ps2, ps3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x51, ts1, ts2, ts3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x60, 0x31, 0x32, 0xEF }; // move right & down

                case Command.MoveRightUp:
                    return new byte[] {  
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x50, ps1, ps2, ps3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x51, ts1, ts2, ts3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x60, 0x31, 0x31, 0xEF }; // move right & up

                case Command.SetPreset1:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x89, 0x31, 0xEF};

                case Command.SetPreset2:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x89, 0x32, 0xEF};

                case Command.SetPreset3:
                    return new byte[] { 0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x89, 0x33, 0xEF };

                case Command.SetPreset4:
                    return new byte[] { 0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x89, 0x34, 0xEF };

                case Command.SetPreset5:
                    return new byte[] { 0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x89, 0x35, 0xEF };

                case Command.SetPreset6:
                    return new byte[] { 0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x89, 0x36, 0xEF };

                case Command.MoveUp:
                    return new byte[] {  
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x50, ps1, ps2, ps3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x51, ts1, ts2, ts3, 0xEF,
                        0xFF, 0x30, this.CanonCameraNumber, 0x00, 0x60, 0x30, 0x31, 0xEF }; // move up

                // The zoom speed frame goes before each zoom so a changed ZoomSpeed takes effect;
                // the digit after 0xA2 picks the action: '2' in, '1' out, '0' stop.
                case Command.ZoomIn:
                    {
                        var zSpeed = getZoomSpeed(this.ZoomSpeed);
                        return new byte[] {  
                            0xFF, 0x30, this.CanonCameraNumber, 0x00, 0xB4, 0x31, zSpeed, 0xEF, // set zoom speed       
                            0xFF, 0x30, this.CanonCameraNumber, 0x00, 0xA2, 0x32, 0xEF }; // zoom in
                    }

                case Command.ZoomOut:
                    {
                        var zSpeed = getZoomSpeed(this.ZoomSpeed);
                        return new byte[] {  
                            0xFF, 0x30, this.CanonCameraNumber, 0x00, 0xB4, 0x31, zSpeed, 0xEF, // set zoom speed                   
                            0xFF, 0x30, this.CanonCameraNumber, 0x00, 0xA2, 0x31, 0xEF }; // zoom out
                    }


                case Command.ZoomStop:
                    return new byte[] {0xFF, 0x30, this.CanonCameraNumber, 0x00, 0xA2, 0x30, 0xEF};

                // Empty, UnInit, GoPreset80 and GoPreset81 land here, so SendCommand throws for
                // them before logging or writing.
                default:
                    throw new ArgumentOutOfRangeException("command");
            }
        }
    }
}
