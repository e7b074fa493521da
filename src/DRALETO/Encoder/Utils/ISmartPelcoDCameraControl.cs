/*
 * Builds Pelco-D frames for the iSmart Pelco-D camera type. Every frame is seven bytes: 0xFF, an
 * address taken straight from CameraNumber, two command bytes, two data bytes, and a checksum that
 * addChecksumModulo256 writes into the last byte. GetCommand scales the percentage speeds into
 * Pelco-D ranges through the private speed properties and joins two checksummed frames into one
 * array for Init, ZoomIn and ZoomOut. Close sends UnInit through SendCommand while the port is
 * still open and only then closes it.
 */
using System;
using System.Linq;

namespace DRALETO.Encoder.Utils
{
    public class ISmartPelcoDCameraControl : CameraControl
    {
        #region Fields

        private const byte Pelco_DFirstCameraNumber = 0x0; // from PELCO-D manual

        private const byte Pelco_DPanSpeedMin = 0x0; //0
        private const byte Pelco_DTiltSpeedMin = 0x0; //0

        private const byte Pelco_DPanSpeedMax = 0x3F; // 63
        private const byte Pelco_DTiltSpeedMax = 0x3F; // 63
        private const byte Pelco_DZoomSpeedMin = 0x0; //0
        private const byte Pelco_DZoomSpeedMax = 0x9; // 9

        #endregion Fields

        /// <summary>
        /// Used unchanged as the address byte, so camera 1 is address 1; no offset is applied.
        /// </summary>
        private byte Pelco_DCameraNumber
        {
            get
            {
                return this.CameraNumber;
            }
        }

        /// <summary>
        /// Scales the 0..100 percentage onto 0..63 and truncates: 40 gives 25.2, so 25; 100 gives
        /// 63. Nothing is clamped, and a result outside 0..255 after truncation, such as -6 from
        /// -10 percent, makes the decimal-to-byte cast throw OverflowException.
        /// </summary>
        private byte Pelco_DPanSpeed
        {
            get
            {
                return (byte)((decimal)this.PanSpeed / 100 * Pelco_DPanSpeedMax);
            }
        }

        /// <summary>
        /// Same scaling as Pelco_DPanSpeed, applied to TiltSpeed.
        /// </summary>
        private byte Pelco_DTiltSpeed
        {
            get
            {
                return (byte)((decimal)this.TiltSpeed / 100 * Pelco_DTiltSpeedMax);
            }
        }

        /// <summary>
        /// Maps onto 0..9: 100 gives 9, 50 gives 4.5, so 4. This class never sets ZoomSpeed, so
        /// unless a caller does, it stays 0 and the zoom frames carry speed 0.
        /// </summary>
        private byte Pelco_DZoomSpeed
        {
            get
            {
                return (byte)((decimal)this.ZoomSpeed / 100 * Pelco_DZoomSpeedMax);
            }
        }

        /// <summary>
        /// Sums bytes 1 to 5, skipping the leading 0xFF, and stores the low 8 bits in byte 6 of the
        /// same array, which it returns; the array must hold at least seven bytes. For Home on
        /// camera 1: 1 + 0 + 7 + 0 + 0x22 = 42, so the checksum is 0x2A.
        /// </summary>
        private static byte[] addChecksumModulo256(byte[] input)
        {
            input[6] = (byte)((input[1] + input[2] + input[3] + input[4] + input[5]) % 256);
            return input;
        }

        protected override byte[] GetCommand(Command command)
        {
            switch (command)
            {
                case Command.Home:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x22, 0x00 });
                    }

                case Command.Init:
                    {
                        // Two frames, each with its own checksum, joined so the base class writes
                        // them in one call; the first is the same all-zero frame that MoveStop
                        // sends.
                        var part1 = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
                        var part2 = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x51, 0x00 });
                        return part1.Concat(part2).ToArray();
                    }
                case Command.MoveUp:
                    {
                        // Tilt-only moves put the speed in byte 5, pan-only moves in byte 4, and
                        // diagonal moves carry both; byte 3 selects the direction.
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x08, 0x00, Pelco_DTiltSpeed, 0x00 });
                    }
                case Command.MoveDown:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x10, 0x00, Pelco_DTiltSpeed, 0x00 });
                    }
                case Command.MoveLeft:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x04, Pelco_DPanSpeed, 0x00, 0x00 });
                    }
                case Command.MoveRight:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x02, Pelco_DPanSpeed, 0x00, 0x00 });
                    }
                case Command.MoveLeftUp:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x0C, Pelco_DPanSpeed, Pelco_DTiltSpeed, 0x00 });
                    }
                case Command.MoveLeftDown:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x14, Pelco_DPanSpeed, Pelco_DTiltSpeed, 0x00 });
                    }
                case Command.MoveRightDown:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x12, Pelco_DPanSpeed, Pelco_DTiltSpeed, 0x00 });
                    }
                case Command.MoveRightUp:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x0A, Pelco_DPanSpeed, Pelco_DTiltSpeed, 0x00 });
                    }
                case Command.MoveStop:
                    {
                        // PowerOff, PowerOn, Reset and ZoomStop send exactly these bytes too.
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
                    }
                case Command.PowerOff:
                    {
                        
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
                    }
                case Command.PowerOn:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
                    }
                case Command.Reset:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
                    }

                // Recall uses command byte 0x07 and store uses 0x03, with the preset number 1 to 6
                // in byte 5.
                case Command.GoPreset1:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x01, 0x00 });
                    }
                case Command.GoPreset2:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x02, 0x00 });
                    }
                case Command.GoPreset3:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x03, 0x00 });
                    }
                case Command.GoPreset4:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x04, 0x00 });
                    }
                case Command.GoPreset5:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x05, 0x00 });
                    }
                case Command.GoPreset6:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x06, 0x00 });
                    }
                case Command.SetPreset1:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x01, 0x00 });
                    }
                case Command.SetPreset2:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x02, 0x00 });
                    }
                case Command.SetPreset3:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x03, 0x00 });
                    }
                case Command.SetPreset4:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x04, 0x00 });
                    }
                case Command.SetPreset5:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x05, 0x00 });
                    }
                case Command.SetPreset6:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x03, 0x00, 0x06, 0x00 });
                    }
                case Command.ZoomIn:
                    {
                        // The first frame carries Pelco_DZoomSpeed and is the same for both
                        // directions; the second differs between ZoomIn and ZoomOut only in bytes
                        // 3 and 4.
                        var part1 = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x25, 0x00, Pelco_DZoomSpeed, 0x00 });
                        var part2 = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x20, 0x20, 0x00, 0x00 });

                        return part1.Concat(part2).ToArray();
                    }
                case Command.ZoomOut:
                    {
                        var part1 = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x25, 0x00, Pelco_DZoomSpeed, 0x00 });
                        var part2 = addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x40, 0x40, 0x00, 0x00 });

                        return part1.Concat(part2).ToArray();
                    }
                case Command.ZoomStop:
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x00, 0x00, 0x00, 0x00 });
                    }
                case Command.UnInit:
                    {
                        // Uses the same command byte 0x07 as preset recall, with 0x50 in byte 5;
                        // Init's second frame uses 0x51 in the same place.
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 0x50, 0x00 });

                    }
                case Command.GoPreset80:  // Pelco D camera need 7, 80 command to move to that preset point.
                    {

                        // 80 and 81 are decimal, so byte 5 is 0x50 or 0x51, giving the same frames
                        // as UnInit and the second half of Init.
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 80, 0x00 });
                    }
                case Command.GoPreset81:  // Pelco D camera need 7, 81 command to move to that preset point.
                    {
                        return addChecksumModulo256(new byte[] { 0xFF, Pelco_DCameraNumber, 0x00, 0x07, 0x00, 81, 0x00 });
                    }
                default:
                    // Of the Command values, only Empty reaches this throw.
                    throw new ArgumentOutOfRangeException("command");
            }
        }

        /// <summary>
        /// Only sends UnInit and closes when IsOpen is true. A failure in either step is logged and
        /// not rethrown, and the port is closed anyway.
        /// </summary>
        public override void Close()
        {
            try
            {
                if (this.IsOpen)
                {

                    // UnInit has to go out before base.Close, because once IsOpen is false the
                    // base writer sends nothing.
                    this.SendCommand(Command.UnInit);
                    base.Close();
                }
            }
            catch (Exception e)
            {
                DRALETO.Framework.Logging.Logger.Log(e);
                // Reached when SendCommand throws before the first base.Close has run.
                base.Close();
            }
        }
    }
}
