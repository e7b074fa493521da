/*
 * Stores a file name and a length text, and derives from that text a whole number of seconds as a
 * string, computed anew on each read of Length.
 */
using System;
using System.Globalization;

namespace DRALETO.Framework
{
    public class WMVFile
    {
        #region Member Variables
        private string fileName;
        private string lengthFormatted;
        #endregion
        #region Public Properties
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        public string LengthFormatted
        {
            get { return lengthFormatted; }
            set { lengthFormatted = value; }
        }
        public string Length
        {
            get
            {
                if (string.IsNullOrEmpty(lengthFormatted))
                    return string.Empty;

                // The text is read as three colon-separated parts, minutes, whole seconds and
                // fractional digits; any parts beyond the third are ignored.
                string[] lengthArray = lengthFormatted.Split(':');
                // The third part becomes the digits after the point, so "5" gives .5 and "05"
                // gives .05.
                string existingTime = lengthArray[1] + "."+lengthArray[2];
                // InvariantCulture makes '.' the decimal separator whatever the current culture,
                // which the joined seconds text relies on.
                double secondsWithDecimal = double.Parse(lengthArray[0], CultureInfo.InvariantCulture) * 60 + double.Parse(existingTime, CultureInfo.InvariantCulture);
                // Math.Round uses banker's rounding by default, so 7.5 becomes 8 and 6.5 becomes
                // 6; the first part of the string counts minutes, so "01:07:50" gives 68.
                int lengthSeconds = (int)Math.Round(secondsWithDecimal);
                return lengthSeconds.ToString();
            }
        }
        #endregion
    }
}
