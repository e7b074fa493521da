/*
 * Samples the framework's helpers from the console. Main hands Program's type to ConsoleTest. Each
 * test method calls one helper with fixed input and prints what it gets back, and two of them
 * leave files in the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DRALETO.Framework;
using DRALETO.Framework.Config;
using DRALETO.Framework.Logging;
using DRALETO.Framework.Test;

namespace FrameworkExample
{
    /// <summary>
    /// Example for the framework: ConsoleTest lists the methods below whose names end in "Test"
    /// and runs the one chosen by its number; 'q' quits. Each calls one framework job.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            new ConsoleTest().ShowTest(typeof(Program));
        }

        public static void DisplayResolutionTest()
        {
            Console.WriteLine("1024 x 768 -> " + Utilities.DisplayResolutionToPoint("1024 x 768"));
        }

        public static void SplitLongLinesTest()
        {
            foreach (var line in Utilities.SplitLongLines("Pan, tilt and zoom cameras are steered over serial lines and networks.", 20, 2))
            {
                Console.WriteLine("[" + line + "]");
            }
        }

        public static void WriteStringToFileTest()
        {
            // The file is read back with File.ReadAllText, so the printed text is what reached
            // disk. Each run overwrites it.
            var path = Path.Combine(Path.GetTempPath(), "framework-example.txt");
            Utilities.WriteStringToFile("Written by the framework example.", path);
            Console.WriteLine(path + ": " + File.ReadAllText(path));
        }

        public static void AppSettingsTest()
        {
            Console.WriteLine("CameraName = " + AppSettings.GetSetting("CameraName"));
        }

        public static void WriteStringsOnImageTest()
        {
            var path = Path.Combine(Path.GetTempPath(), "framework-example.png");
            using (var image = new Bitmap(320, 120))
            {
                using (var graphics = Graphics.FromImage(image))
                {
                    // The Graphics is disposed right after the fill. The text is drawn later by
                    // WriteStringsOnImage.
                    graphics.Clear(Color.DarkBlue);
                }
                var lines = new List<string> { "Camera 1", "Lecture hall" };
                // The font is fitted to both lines together, and the same font object serves both
                // StringOnImage entries.
                var font = Utilities.CreateFittedFontOnBitmap(FontFamily.GenericSansSerif, FontStyle.Bold, image, 10, 10, lines, 4);
                var strings = new List<StringOnImage>
                {
                    new StringOnImage(lines[0], font, new SolidBrush(Color.White), Alignment.Center, false),
                    new StringOnImage(lines[1], font, new SolidBrush(Color.Yellow), Alignment.Left, false),
                };
                // This using disposes the image WriteStringsOnImage returns, after it is saved as
                // PNG through the encoder looked up by MIME type. The outer using disposes the
                // bitmap.
                using (var written = Utilities.WriteStringsOnImage(image, strings, 10, 10, 0, 4))
                {
                    written.Save(path, Utilities.GetEncoderInfo("image/png"), null);
                }
            }
            Console.WriteLine("Saved " + path);
        }

        public static void WMVFileLengthTest()
        {
            var file = new WMVFile { FileName = "lecture.wmv", LengthFormatted = "00:07:50" };
            // Only FileName and LengthFormatted are set, so the printed Length is whatever WMVFile
            // gives from them.
            Console.WriteLine(file.FileName + " (" + file.LengthFormatted + ") is " + file.Length + " seconds");
        }

        public static void LoggerTest()
        {
            // Log uses Information severity and hands the entry to Enterprise Library's
            // Logger.Write, which writes one formatted line to System.Diagnostics.Trace.
            Logger.Log("Logged by the framework example.");
            Console.WriteLine("Logged a line (MONO_TRACE_LISTENER=Console.Out shows it).");
        }
    }
}
