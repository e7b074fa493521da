/*
 * Exercises the shared utility layer in four groups. The first covers conversions between enum
 * values and display text, input validators and small string helpers. The second covers file and
 * process helpers, each test using its own temporary folder. The third covers drawing text on
 * bitmaps. The last runs the example console program under a terminal to check its menu of test
 * methods, and captures Console.Out to check how exceptions are printed. Tests that add a listener
 * to the global Trace list remove it in a finally block, so no other test sees it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using DRALETO.Framework;
using DRALETO.Framework.Config;
using DRALETO.Framework.Test;
using Xunit;

namespace PTZCameraControl.Tests
{
    public class FrameworkTextTests
    {
        [Fact]
        public void FriendlyTextConversionsEachWayAndUnknownValuesThrow()
        {
            Assert.Equal("Epiphan", Utilities.CaptureSourceToFriendlyText(CaptureSources.Epiphan));
            Assert.Equal("None", Utilities.CaptureSourceToFriendlyText(CaptureSources.None));
            // Casting 9 gives a value outside the enum's named members, which is expected to throw
            // a plain Exception; Assert.Throws checks the exact type.
            Assert.Throws<Exception>(() => Utilities.CaptureSourceToFriendlyText((CaptureSources)9));
            Assert.Equal("Server", Utilities.RunModeToFriendlyText(RunModes.Server));
            // Test is a defined run mode but has no friendly text, so it throws.
            Assert.Throws<Exception>(() => Utilities.RunModeToFriendlyText(RunModes.Test));
            Assert.Equal("1280 x 1024", Utilities.DisplayResolutionToFriendlyText(DisplayResolutions.DR1280x1024));
            Assert.Equal(DisplayResolutions.DR800x600, Utilities.FriendlyTextToDisplayResolution("800 x 600"));
            Assert.Equal(new Point(1024, 768), Utilities.DisplayResolutionToPoint("1024 x 768"));
            // The text form needs the spaces around the x, so "1024x768" is rejected.
            Assert.Throws<Exception>(() => Utilities.DisplayResolutionToPoint("1024x768"));
            Assert.Throws<Exception>(() => Utilities.DisplayResolutionToPoint((DisplayResolutions)9));
        }

        [Fact]
        public void Validations()
        {
            // The expected results accept a month and day of 99 but reject a day-first date, so
            // the order of the parts matters here rather than their range.
            Assert.True(Utilities.IsValidDate("2023-99-99"));
            Assert.False(Utilities.IsValidDate("17-05-2024"));
            Assert.True(Utilities.IsValidUri("http://camera.local/ptz"));
            Assert.False(Utilities.IsValidUri("camera/ptz"));
            Assert.True(Utilities.IsValidIPAddress("192.168.0.10"));
            // 300 is outside 0 to 255 for an octet, so the address is rejected.
            Assert.False(Utilities.IsValidIPAddress("300.168.0.10"));
        }

        [Fact]
        public void NowUTCIsSortableUtcWithZ()
        {
            var now = Utilities.NowUTC();
            Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\dZ$", now);
            // DateTime.Parse turns the Z string into local time, so it is converted back to UTC
            // before being compared with now; one minute of slack covers the test's own run time.
            Assert.True(Math.Abs((DateTime.Parse(now).ToUniversalTime() - DateTime.UtcNow).TotalMinutes) < 1);
        }

        [Fact]
        public void SmallTextHelpers()
        {
            // Doubled backslashes collapse to single ones.
            Assert.Equal(@"C:\rec\2024\", Utilities.CorrectDirectory(@"C:\\rec\\2024\\"));
            Assert.Equal("<unknown>", Utilities.ConvertEmptyToFriendlyText(null));
            Assert.Equal("Camera", Utilities.ConvertEmptyToFriendlyText("Camera"));
            Assert.True(Utilities.IsTrue(4, 6));
            Assert.False(Utilities.IsTrue(4, 2));
            // These three pairs are the cases pinned down; a first argument of 0 gives true.
            Assert.True(Utilities.IsTrue(0, 5));
        }

        [Fact]
        public void ComposeExceptionMessageIncludesTheFirstInnerMessage()
        {
            var e = new InvalidOperationException("outer", new Exception("inner", new Exception("deepest")));
            var message = Utilities.ComposeExceptionMessage(e);
            Assert.StartsWith("outer, INNEREXCEPTION: inner, STACKTRACE: ", message);
            // Only the first inner exception's message is used; deeper ones are left out.
            Assert.DoesNotContain("deepest", message);
        }

        [Fact]
        public void SplitLongLinesCutsAfterTheLimitAndIndents()
        {
            // With a limit of 8 and an indent of 2, words are taken whole, each with a trailing
            // space. A new line starts after the word that takes the text past 8: "pan tilt " is 9
            // and "zoom camera " is 12. Every line after the first begins with two spaces.
            Assert.Equal(new[] { "pan tilt ", "  zoom camera ", "  control " },
                Utilities.SplitLongLines("pan tilt zoom camera control", 8, 2));
        }

        [Fact]
        public void WMVFileLengthRoundsTheSecondsPart()
        {
            // The expected values read the parts as minutes, seconds and hundredths. So 01:07:50
            // is 67.5 seconds and gives 68, while 00:06:50 is 6.5 and gives 6, meaning a half goes
            // to the even neighbour.
            Assert.Equal("68", new WMVFile { LengthFormatted = "01:07:50" }.Length);
            Assert.Equal("6", new WMVFile { LengthFormatted = "00:06:50" }.Length);
            Assert.Equal(string.Empty, new WMVFile().Length);
            // With only two parts the third is missing and the getter throws; an unset value gives
            // an empty string.
            Assert.Throws<IndexOutOfRangeException>(() => new WMVFile { LengthFormatted = "07:50" }.Length);
        }

        [Fact]
        public void AppSettingsGetSettingReadsTheConfigFile()
        {
            // The value comes from the application settings file the tests run with; an absent key
            // gives null.
            Assert.Equal("Test camera", AppSettings.GetSetting("CameraName"));
            Assert.Null(AppSettings.GetSetting("Missing"));
        }

        [Fact]
        public void SetButtonStyleSetsClassAndPixelSize()
        {
            var button = new LinkButton();
            Utilities.SetButtonStyle(button, Constants.c_CCSLinkButton, 20, 80);
            Assert.Equal("linkButton", button.CssClass);
            // The two numbers are height, then width, each set in pixels.
            Assert.Equal(Unit.Pixel(20), button.Height);
            Assert.Equal(Unit.Pixel(80), button.Width);
        }
    }

    public class FrameworkFileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own empty folder, which
        /// Dispose removes.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "framework-" + Guid.NewGuid().ToString("N"));

        public FrameworkFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string write(string relativePath, string text)
        {
            var path = Path.Combine(folder, relativePath);
            // Creates any missing parent folders, so nested relative paths can be written
            // directly.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void CheckFileAvailableIsTrueOnlyForAFreeFile()
        {
            var path = write("free.txt", "x");
            Assert.True(Utilities.CheckFileAvailable(path));
            // While another handle is open, even one that shares reading, the file counts as busy;
            // a missing file also counts as not available.
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.False(Utilities.CheckFileAvailable(path));
            }
            Assert.False(Utilities.CheckFileAvailable(Path.Combine(folder, "missing.txt")));
        }

        [Fact]
        public void WriteStringToFileWritesAndAnEmptyStringLeavesTheFileAlone()
        {
            var path = Path.Combine(folder, "note.txt");
            Utilities.WriteStringToFile("first", path);
            // The second write replaces the first rather than appending to it, and the empty
            // string then leaves "second" in place.
            Utilities.WriteStringToFile("second", path);
            Utilities.WriteStringToFile(string.Empty, path);
            Assert.Equal("second", File.ReadAllText(path));
        }

        [Fact]
        public void CopyFilesRecursiveCopiesTheTree()
        {
            write(@"source/a.txt", "a");
            write(@"source/sub/b.txt", "b");
            // The paths mix forward slashes with a trailing backslash; the copy is expected to
            // keep the sub folder.
            Utilities.CopyFilesRecursive(folder + @"/source\", folder + @"/target\");
            Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "target/a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(folder, "target/sub/b.txt")));
        }

        private static string details(string date)
        {
            // A minimal details document; the cutoff is compared against the date in its header.
            return "<?xml version=\"1.0\"?><record><header><datestampasdatetime>" + date + "</datestampasdatetime></header></record>";
        }

        [Fact]
        public void GetPathsToRecordingDetailsKeepsNewerAndLogsBrokenFiles()
        {
            write("root/new/details.xml", details("2024-05-17T10:00:00"));
            write("root/old/details.xml", details("2020-01-01T10:00:00"));
            write("root/old/nested/details.xml", details("2024-06-01T10:00:00"));
            write("root/broken/details.xml", "<record><header>");
            var listener = new LoggingTests.RecordingListener();
            Trace.Listeners.Add(listener);
            try
            {
                var paths = Utilities.GetPathsToRecordingDetails(Path.Combine(folder, "root"), new DateTime(2023, 1, 1), "details.xml");
                // Only files dated after the cutoff are kept. old/nested is found even though its
                // parent's own file is too old, so the search goes into every subfolder. Results
                // join the folder and file name with a backslash, hence the mixed separators.
                // Sorting keeps the check independent of directory order.
                Assert.Equal(new[] { folder + "/root/new\\details.xml", folder + "/root/old/nested\\details.xml" },
                    paths.Cast<string>().OrderBy(p => p));
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            // The unreadable file is skipped and logged as a warning that names its path.
            Assert.Contains(listener.Lines, l => l.Contains("[Warning] Corrupt Recording Details") && l.Contains("broken"));
        }

        [Fact]
        public void GetFirstThumbUrlGivesTheLowestSlideThumb()
        {
            write(@"rec/images/slides/thumbs/thumb_slide_275.jpg", "");
            write(@"rec/images/slides/thumbs/thumb_slide_254.jpg", "");
            write(@"rec/images/slides/thumbs/thumb_slide-2546.jpg", "");
            // Of the two underscore names, 254 is the lower and is chosen. The hyphenated name is
            // passed over even though, as text, it would sort before both.
            var url = Utilities.GetFirstThumbUrl(folder + @"/rec\lecture.wmv", "rec/", "http://server/", "http://server/empty.jpg");
            Assert.StartsWith("http://server/rec/images/slides/thumbs/", url);
            Assert.EndsWith("/thumb_slide_254.jpg", url);
            // A recording with no thumbs folder gives the fallback URL.
            Assert.Equal("http://server/empty.jpg", Utilities.GetFirstThumbUrl(folder + "/none", "none/", "http://server/", "http://server/empty.jpg"));
        }

        [Fact]
        public void KillProcessEndsEveryProcessOfTheName()
        {
            // A random name means only the processes started here can match. Twelve characters
            // also stays within the 15 that Linux keeps for a process name.
            var name = "ptz" + Guid.NewGuid().ToString("N").Substring(0, 9);
            var program = Path.Combine(folder, name);
            // A copy of sleep under that name gives two long-running processes that can be found
            // by name.
            File.Copy("/bin/sleep", program);
            var processes = new[] { Process.Start(program, "60"), Process.Start(program, "60") };
            try
            {
                // Waits up to about two seconds for both processes to show up by name before
                // killing them.
                for (int i = 0; i < 40 && Process.GetProcessesByName(name).Length < 2; i++)
                {
                    System.Threading.Thread.Sleep(50);
                }
                Utilities.KillProcess(name);
                Assert.All(processes, p => Assert.True(p.WaitForExit(3000)));
            }
            finally
            {
                // Kills anything still running, so a failed assertion leaves no sleeping processes
                // behind.
                foreach (var p in processes.Where(p => !p.HasExited))
                {
                    p.Kill();
                }
            }
        }
    }

    public class FrameworkImageTests
    {
        [Fact]
        public void FittedFontFitsTheArea()
        {
            using (var image = new Bitmap(200, 60))
            using (var graphics = Graphics.FromImage(image))
            {
                // The size check below expects the text to fit within the image less 10 on each
                // side across and 5 on each side down, so under 180 by 50.
                var font = Utilities.CreateFittedFontOnBitmap(FontFamily.GenericSansSerif, FontStyle.Regular, image, 10, 5, new List<string> { "Camera", "Lecture hall one" }, 2);
                var size = graphics.MeasureString("Lecture hall one", font);
                Assert.True(size.Width < 180 && size.Height < 50);
                Assert.True(font.Size > 1);
                // When the margins leave no room, as with 40 top and bottom on a 60-pixel-high
                // image, or when ten lines can't fit, the font falls back to size 1.
                Assert.Equal(1f, Utilities.CreateFittedFontOnBitmap(FontFamily.GenericSansSerif, FontStyle.Regular, image, 10, 40, new List<string> { "x" }, 0).Size);
                Assert.Equal(1f, Utilities.CreateFittedFontOnBitmap(FontFamily.GenericSansSerif, FontStyle.Regular, image, 10, 5, Enumerable.Repeat("x", 10).ToList(), 6).Size);
            }
        }

        [Fact]
        public void FitStringOnImageShortensWithDotsAndCenterTextStaysInMargins()
        {
            using (var image = new Bitmap(100, 30))
            using (var font = new Font(FontFamily.GenericSansSerif, 10))
            {
                Assert.Equal("Cam", Utilities.FitStringOnImage(font, image, 5, "Cam"));
                var fitted = Utilities.FitStringOnImage(font, image, 5, "A very long camera name for a small image");
                Assert.EndsWith("...", fitted);
                Assert.StartsWith("A very", fitted);
                // A short string starts past the margin, somewhere toward the middle; a string too
                // wide for the image starts at the margin itself.
                Assert.InRange(Utilities.CenterTextOnImage(font, image, 5, "Cam"), 6, 50);
                Assert.Equal(5, Utilities.CenterTextOnImage(font, image, 5, "A very long camera name for a small image"));
            }
        }

        [Fact]
        public void WriteStringsOnImageDrawsOnACopy()
        {
            using (var image = new Bitmap(200, 80))
            using (var font = new Font(FontFamily.GenericSansSerif, 12))
            using (var brush = new SolidBrush(Color.Red))
            {
                var strings = new List<StringOnImage> { new StringOnImage("Camera 1", font, brush, Alignment.Center, false) };
                using (var written = Utilities.WriteStringsOnImage(image, strings, 5, 5, 0, 2))
                {
                    Assert.Equal(image.Size, written.Size);
                    // Scans every pixel in row-major order for a red component above 128. It must
                    // be present on the returned image and absent on the source, so the drawing
                    // happens on a copy.
                    Assert.Contains(Enumerable.Range(0, 200 * 80), i => written.GetPixel(i % 200, i / 200).R > 128);
                    Assert.DoesNotContain(Enumerable.Range(0, 200 * 80), i => image.GetPixel(i % 200, i / 200).R > 128);
                }
            }
        }

        [Fact]
        public void GetEncoderInfoFindsByExactMimeType()
        {
            Assert.Equal("image/png", Utilities.GetEncoderInfo("image/png").MimeType);
            // The MIME type match is case-sensitive.
            Assert.Null(Utilities.GetEncoderInfo("IMAGE/PNG"));
        }
    }

    public class ConsoleTestTests
    {
        [Fact]
        public void ShowTestListsTheTestMethodsAndRunsTheChosenOne()
        {
            // The example program's path is derived from this assembly's path by swapping the
            // project folder and the file name, so both must be built in the same layout.
            var example = new Uri(typeof(ConsoleTestTests).Assembly.CodeBase).LocalPath.Replace(
                Path.Combine("tests", "PTZCameraControl.Tests", "bin"), Path.Combine("examples", "FrameworkExample", "bin"))
                .Replace("PTZCameraControl.Tests.dll", "FrameworkExample.exe");
            // ConsoleTest reads single keys, which Mono gives only on a terminal: script(1) runs it on one.
            var start = new ProcessStartInfo("script", "-qec \"mono " + example + "\" /dev/null")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(start))
            {
                // Sends the keys 9, 6 and q. The output checks expect exactly one test to run,
                // WMVFileLengthTest as entry 6, so 9 starts nothing, and q ends the program.
                // Closing input afterwards lets script finish.
                process.StandardInput.Write("96q");
                process.StandardInput.Close();
                // Output is read to the end before waiting, so a full pipe can't stall the child
                // process.
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(10000));
                Assert.Contains("1: DisplayResolutionTest", output);
                Assert.Contains("6: WMVFileLengthTest", output);
                Assert.Contains("Type 'q' to exit.", output);
                Assert.DoesNotContain("Executing Main", output);
                // Main is not offered as a test, and exactly one test ran.
                Assert.Single(Regex.Matches(output, "Executing "));
                Assert.Contains("Executing WMVFileLengthTest...", output);
                // The example's WMVFileLengthTest is expected to report 8 seconds.
                Assert.Contains("is 8 seconds", output);
            }
        }

        [Fact]
        public void ShowExceptionWritesTheWholeInnerChain()
        {
            var writer = new StringWriter();
            var console = Console.Out;
            // Console.Out is swapped for a writer so the text can be checked, and it is restored
            // in finally even if ShowException throws.
            Console.SetOut(writer);
            try
            {
                new ConsoleTest().ShowException(new Exception("outer", new Exception("inner", new Exception("deepest"))));
            }
            finally
            {
                Console.SetOut(console);
            }
            var output = writer.ToString();
            // All three messages must appear, outermost first.
            Assert.True(output.IndexOf("outer") < output.IndexOf("inner") && output.IndexOf("inner") < output.IndexOf("deepest"));
        }
    }
}
