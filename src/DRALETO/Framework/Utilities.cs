using System;
using System.Web.UI.WebControls;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.Net;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Collections.Generic;


namespace DRALETO.Framework
{

	/// <summary>
	/// Static helper class; the private constructor stops it from being instantiated.
	/// </summary>
	public class Utilities
	{
		private Utilities()
		{
		}

        public static void SetButtonStyle(LinkButton linkButton, string cssclass, int height, int width)
        {
            linkButton.CssClass = cssclass;
            linkButton.Height = System.Web.UI.WebControls.Unit.Pixel(height);
            linkButton.Width = System.Web.UI.WebControls.Unit.Pixel(width);
        }

        /// <summary>
        /// Ends every process with the given name, not just one. A process that cannot be ended is
        /// traced and the others are still ended.
        /// </summary>
        public static void KillProcess(string processName)
        {
            string funcName = "Utilities.KillProcess";
            Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - Start");
            try
            {
                Process[] prcList = System.Diagnostics.Process.GetProcessesByName(processName);
                foreach (Process prc in prcList)
                {
                    Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + string.Format(" - Killing Windows Proces '{0}' ...", processName));
                    try
                    {
                        prc.Kill();
                    }
                    catch
                    {
                        Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + string.Format(" - Killing Windows of Proces '{0}' failed!", processName));
                        continue;
                    }
                    Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - Done!");
                }
            }
            catch
            {
                Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + string.Format(" - Killing Windows of Proces '{0}' failed!", processName));
            }
            Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - End");
        }

        /// <summary>
        /// Builds a single-line log text. Only the first inner exception's message is included, not
        /// deeper ones.
        /// </summary>
        public static string ComposeExceptionMessage(Exception e)
        {
            string exceptionDetails = null;

            exceptionDetails = e.Message;
            if (e.InnerException != null)
                exceptionDetails = exceptionDetails + ", INNEREXCEPTION: " + e.InnerException.Message;
            exceptionDetails = exceptionDetails + ", STACKTRACE: " + e.StackTrace;
            exceptionDetails = exceptionDetails + ", SOURCE: " + e.Source;
            exceptionDetails = exceptionDetails + ", METHOD THROWING EXCEPTION: " + e.TargetSite;

            return exceptionDetails;
        }

        public static string CorrectDirectory(string theDirectory)
        {
            // Collapses a doubled backslash into a single one; a UNC prefix like "\\server" is
            // also collapsed.
            return theDirectory.Replace(@"\\", @"\");
        }

        public static string CaptureSourceToFriendlyText(CaptureSources captureSources)
        {

            string theReturn;
            switch (captureSources)
            {
                case CaptureSources.Epiphan:
                    theReturn = "Epiphan";
                    break;
                case CaptureSources.Screen:
                    theReturn = "Screen";
                    break;
                case CaptureSources.None:
                    theReturn = "None";
                    break;
                default:
                    // The message opens a quote but never closes it; log parsers should not rely
                    // on a closing quote.
                    throw new Exception("Unknown CaptureSource, value: '" + captureSources.ToString());
            }
            return theReturn;
        }

        public static string RunModeToFriendlyText(RunModes runMode)
        {
            string theReturn;
            switch (runMode)
            {
                case RunModes.Local:
                    theReturn = "Local";
                    break;
                case RunModes.Server:
                    theReturn = "Server";
                    break;
                default:
                    throw new Exception("Unknown RunMode, value: '" + runMode.ToString());
            }
            return theReturn;
        }

        /// <summary>
        /// Expects the exact text form with spaces around the "x", as produced by
        /// DisplayResolutionToFriendlyText; any other spelling throws.
        /// </summary>
        public static DisplayResolutions FriendlyTextToDisplayResolution(string displayResolutionAsString)
        {
            DisplayResolutions theReturn;
            switch (displayResolutionAsString)
            {
                case "640 x 480":
                    theReturn = DisplayResolutions.DR640x480;
                    break;
                case "800 x 600":
                    theReturn = DisplayResolutions.DR800x600;
                    break;
                case "1024 x 768":
                    theReturn = DisplayResolutions.DR1024x768;
                    break;
                case "1280 x 1024":
                    theReturn = DisplayResolutions.DR1280x1024;
                    break;
                default:
                    throw new Exception("Unknown display resolution, value: '" + displayResolutionAsString);
            }
            return theReturn;
        }

        public static string DisplayResolutionToFriendlyText(DisplayResolutions displayResolution)
        {

            string theReturn;
            switch (displayResolution)
            {
                case DisplayResolutions.DR640x480:
                    theReturn = "640 x 480";
                    break;
                case DisplayResolutions.DR800x600:
                    theReturn = "800 x 600";
                    break;
                case DisplayResolutions.DR1024x768:
                    theReturn = "1024 x 768";
                    break;
                case DisplayResolutions.DR1280x1024:
                    theReturn = "1280 x 1024";
                    break;
                default:
                    throw new Exception("Unknown display resolution, value: '" + displayResolution.ToString());
            }
            return theReturn;
        }

        /// <summary>
        /// Text goes through the enum, so any string the parser rejects throws here too.
        /// </summary>
        public static Point DisplayResolutionToPoint(string displayResolutionAsString)
        {
            DisplayResolutions displayResolutionEnum = FriendlyTextToDisplayResolution(displayResolutionAsString);
            return DisplayResolutionToPoint(displayResolutionEnum);
        }

        public static Point DisplayResolutionToPoint(DisplayResolutions displayResolution)
        {

            Point theReturn;
            switch (displayResolution)
            {
                case DisplayResolutions.DR640x480:
                    theReturn = new Point(640, 480);
                    break;
                case DisplayResolutions.DR800x600:
                    theReturn = new Point(800, 600);
                    break;
                case DisplayResolutions.DR1024x768:
                    theReturn = new Point(1024, 768);
                    break;
                case DisplayResolutions.DR1280x1024:
                    theReturn = new Point(1280, 1024);
                    break;
                default:
                    throw new Exception("Unknown display resolution, value: '" + displayResolution.ToString());
            }
            return theReturn;
        }

        public static bool IsValidDate(String date)
        {
            // Checks the format only, e.g. "2023-99-99" passes; it does not check that the date
            // exists.
            string parseString = @"^\d\d\d\d-\d\d-\d\d$";
            System.Text.RegularExpressions.Regex theRegEx
                = new System.Text.RegularExpressions.Regex(parseString);
            System.Text.RegularExpressions.Match theMatch = theRegEx.Match(date);
            return theMatch.Success;
        }

        public static bool IsValidUri(string uriAsString)
        {
            try
            {
                // Only relative or malformed strings fail; a null argument throws
                // ArgumentNullException, which is not caught here.
                Uri uri = new Uri(uriAsString);
                return true;
            }
            catch (UriFormatException)
            {
                return false;
            }
        }

        public static bool IsValidIPAddress(string ipAddress)
        {
            IPAddress theIPAddress;
            return IPAddress.TryParse(ipAddress, out theIPAddress);
        }

        public static string NowUTC()
        {
            // Uses a fixed culture so the sortable "s" format is not affected by user settings;
            // the "Z" marks the value as UTC, e.g. "2020-01-02T03:04:05Z".
            System.Globalization.CultureInfo info = new System.Globalization.CultureInfo("en-US", false);
            System.Globalization.DateTimeFormatInfo format = info.DateTimeFormat;
            return DateTime.UtcNow.ToString("s", format) + "Z";
        }

        public static bool CheckFileAvailable(string filePath)
        {
            bool theReturn = false;
            try
            {
                // Opening with FileShare.None fails while another process still has the file open,
                // so true means the file is free right now. A missing file raises
                // FileNotFoundException, an IOException, and so also gives false.
                using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    theReturn = true;
                };
            }
            catch (IOException)
            {
                theReturn = false;
            }
            return theReturn;
        }


        /// <summary>
        /// Retreives only the recordings details found starting at a certain 
        /// directory level down in the filestructure and only those details found 
        /// in directories that are newer than a certain datetime. This
        /// is very usefull when reading the filestructure located at a remote
        /// mediaserver.
        /// </summary>
        /// <param name="startDirectory">The directory to start searching for recordings details.</param>
        /// <param name="getFrom">Only details for recordings newer than this datetime
        /// are returned.</param>
        /// <returns>
        /// Paths pointing to the locations of the recordings detailsfiles that meet the criteria.
        /// </returns>
        public static ArrayList GetPathsToRecordingDetails(string startDirectory, DateTime getFrom, string recordingDetailsFilename)
        {
            ArrayList allRecordingDetails2BParsed = new ArrayList();
            GoThroughDirs(startDirectory, getFrom, recordingDetailsFilename, ref allRecordingDetails2BParsed);
            return allRecordingDetails2BParsed;
        }
        /// <summary>
        /// Walks depth-first and still descends into folders that contain a details file, so nested
        /// recordings are found too.
        /// </summary>
        private static void GoThroughDirs(string startDirectory, DateTime getFrom, string recordingDetailsFilename, ref ArrayList allRecordingDetails2BParsed)
        {
            foreach (string dir in System.IO.Directory.GetDirectories(startDirectory))
            {
                
                // If the dir already contains the recording details add them to the list of details
                // in the arraylist.
                string pathToDocument = dir + "\\" + recordingDetailsFilename;
                if (File.Exists(pathToDocument))
                {
                    // We have to check the date
                    if (ShouldBeConverted(getFrom, pathToDocument))
                    {
                        allRecordingDetails2BParsed.Add(pathToDocument);
                    }
                }
                GoThroughDirs(dir, getFrom, recordingDetailsFilename, ref allRecordingDetails2BParsed);
            }
        }
        /// <summary>
        /// Any read or parse failure, including a missing datestamp element, is logged as a warning
        /// and the file is skipped rather than failing the whole scan.
        /// </summary>
        private static bool ShouldBeConverted(DateTime getFrom, string pathToDocument)
        {
            LogEntry theLogEntry=null;
            XmlTextReader xmlreader = null;
            try
            {
                XmlDocument thedoc = new XmlDocument();
                xmlreader = new XmlTextReader(pathToDocument);
                // With the resolver set to null, external DTDs and entities are not fetched while
                // loading.
                xmlreader.XmlResolver = null;
                // Reads the first node before Load; XmlDocument.Load accepts a reader that is
                // already positioned.
                xmlreader.Read();
                thedoc.Load(xmlreader);
                xmlreader.Close();
                XmlElement root = thedoc.DocumentElement;
                const string dateTimeElement = "datestampasdatetime";
                XmlNode node = root.SelectSingleNode("/record/header/" + dateTimeElement);
                // Parsed with the current culture, so the stored date text must match that
                // culture's format.
                DateTime recordedDate = DateTime.Parse(node.InnerText);
                if (recordedDate >= getFrom)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                if (xmlreader != null)
                    xmlreader.Close();
                theLogEntry = new LogEntry();
                theLogEntry.Message = string.Format("Something went wrong with the following file: '{0}'", pathToDocument);
                theLogEntry.Title = "Corrupt Recording Details";
                theLogEntry.Severity = TraceEventType.Warning;
                theLogEntry.Categories.Add(theLogEntry.Severity.ToString());
                Logger.Write(theLogEntry);
                return false;
            }
        }

        /// <summary>
        /// Retreives only the directory paths for recordings containing a recordings details file 
        /// newer than a certain datetime.
        /// </summary>
        /// <param name="recordingsDirectory">The directory to start searching for recordings details.</param>
        /// <param name="getFrom">Only directories for recordings newer than this datetime
        /// are returned.</param>
        /// <param name="recordingDetailsFilename">Reference to file that contains details about
        /// a recording.</param>
        /// <param name="DoNotDetectRecordingDetailsExist">
        /// If set, directories are returned without checking that the recording details file exists.
        /// </param>
        /// <returns>
        /// Paths pointing to the locations of the directories that meets the criteria.
        /// </returns>
        public static ArrayList GetDirectoriesWithRecordingDetails(string recordingsDirectory, 
                                                                   DateTime getFrom, 
                                                                   string recordingDetailsFilename,
                                                                   bool DoNotDetectRecordingDetailsExist)
        {
            string funcName = "Utilities.GetRecordingDetails";
            Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - Start");
            
            LogEntry theLogEntry = null;
            ArrayList pathsToRecordings = new ArrayList();

            Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - Start loading from filesystem");
            // Expects the layout root\a\b\c\d\recording, and parses the second, third and fourth
            // levels as year, month and day. The first level is only walked and is never parsed.
            string[] firstLevel = Directory.GetDirectories(recordingsDirectory);
            foreach (string firstLevelPath in firstLevel)
            {
                string[] yearLevel = Directory.GetDirectories(firstLevelPath);
                foreach (string yearPath in yearLevel)
                {
                    int year;
                    try
                    {
                        // A folder whose name is not a number is skipped with its whole subtree.
                        year = Convert.ToInt32(yearPath.Substring(yearPath.LastIndexOf("\\") + 1));
                    }
                    catch
                    {
                        continue;
                    }
                    
                    string[] monthLevel = Directory.GetDirectories(yearPath);
                    foreach (string monthPath in monthLevel)
                    {
                        int month;
                        try
                        {
                            month = Convert.ToInt32(monthPath.Substring(monthPath.LastIndexOf("\\") + 1));
                        }
                        catch
                        {
                            continue;
                        }

                        string[] dayLevel = Directory.GetDirectories(monthPath);
                        foreach (string dayPath in dayLevel)
                        {
                            int day;
                            try
                            {
                                day = Convert.ToInt32(dayPath.Substring(dayPath.LastIndexOf("\\") + 1));
                            }
                            catch
                            {
                                continue;
                            }


                            string[] allRecordingDirs = Directory.GetDirectories(dayPath);
                            foreach (string recordingDir in allRecordingDirs)
                            {
                                // The time is midnight, so a recording made on the same day as
                                // getFrom is only included if getFrom is also at midnight. An
                                // impossible date such as month 13 throws
                                // ArgumentOutOfRangeException, which is not caught.
                                DateTime recordedDate = new DateTime(year, month, day, 0, 0, 0, 0);
                                if (recordedDate >= getFrom)
                                {
                                    string pathToRecordingDirectory = recordingDir + "\\";
                                    // Both the flag and the existence check apply only to folders
                                    // that pass the date filter; a missing details file is logged
                                    // but not treated as an error.
                                    if (DoNotDetectRecordingDetailsExist ||
                                        File.Exists(pathToRecordingDirectory + recordingDetailsFilename))
                                    {
                                        pathsToRecordings.Add(pathToRecordingDirectory);
                                    }
                                    else
                                    {
                                        theLogEntry = new LogEntry();
                                        theLogEntry.Message = string.Format("Recording Details missing for directory: '{0}'", recordingDir);
                                        theLogEntry.Title = "Missing Recording Details";
                                        theLogEntry.Severity = TraceEventType.Warning;
                                        theLogEntry.Categories.Add(theLogEntry.Severity.ToString());
                                        Logger.Write(theLogEntry);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - End loading from filesystem");
            Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - End");
            return pathsToRecordings;
        }

        /// <summary>
        /// Both paths must end in a backslash, because file and folder names are appended directly.
        /// The destination is created only if the source holds at least one file.
        /// </summary>
        public static void CopyFilesRecursive(string sourcefolder, string destinationDirectory)
        {
            string funcName = "Utilities.CopyLocalPlaybackFiles";
            Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - Start, [sourcefolder]: '" + sourcefolder + "', [destinationDirectory]: '" + destinationDirectory + "'");

            string[] fileNames = Directory.GetFiles(sourcefolder);
            FileInfo file;
            foreach (string fileName in fileNames)
            {
                file = new FileInfo(fileName);
                if (!Directory.Exists(destinationDirectory))
                {
                    Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - Creating Directory: '" + destinationDirectory + "'");
                    Directory.CreateDirectory(destinationDirectory);
                }
                Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - Copying file: '" + file.Name + "'");
                // Existing files are overwritten.
                File.Copy(fileName, destinationDirectory + file.Name, true);
            }

            // Recursive call to all subdirectories.
            string[] subDirectories = Directory.GetDirectories(sourcefolder);
            string name;
            foreach (string folder in subDirectories)
            {
                name = folder.Substring(folder.LastIndexOf("\\") + 1) + "\\";
                Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - Recursive call!");
                CopyFilesRecursive(folder + "\\", destinationDirectory + name);
            }
            Trace.WriteLineIf(TracingVariables.TraceSwitch.Enabled, funcName + " - End");
        }

        /// <summary>
        /// Gets the full URL to the first HTML slidethumb (there is only one slidethumb directory and
        /// only one of the thumbs should be rendered. In addition: there will be many JPGs in the first
        /// slidethumbs dir, so some tweaking has to be done.
        /// </summary>
        /// <param name="recordingDirectory">The directory where the recordings are located.</param>
        /// <param name="recordingSubWebdirectory">The subwebdirectory where the recording are located.</param>
        /// <param name="recordingsURL">The URL to the firstslidethumb.</param>
        /// <param name="URLToEmptySlide">The URL to show if there is no first slidethumb for some reason.</param>
        public static string GetFirstThumbUrl(string recordingDirectory, 
                                              string recordingSubWebdirectory,
                                              string recordingsURL, 
                                              string URLToEmptySlide)
        {
            string theReturn = URLToEmptySlide;

            // Recordingdirectory could be all the way down in video file name level
            recordingDirectory = StripVideoFilename(recordingDirectory);
            
            // Uses the disk form of the thumbs path; the URL below uses the web form of the same
            // path.
            string currentSlideThumbsDirectory = recordingDirectory + @"\images\slides\thumbs\";
            if (Directory.Exists(currentSlideThumbsDirectory))
            {
                string[] slideJPGs = Directory.GetFiles(currentSlideThumbsDirectory);
                if (slideJPGs.Length > 0)
                {
                    string first = GetFirstThumbFileFullName(slideJPGs);

                    // Only returns a valid filename if something was found.
                    if (!string.IsNullOrEmpty(first))
                    {
                        // Getting the last '\', in e.g.: "c:\dir1\dir2\file.txt"
                        // where the '\' located immediately before the word "file"
                        // will be returned with an index=15
                        int startIndexFile = first.LastIndexOf("\\") + 1;

                        if (startIndexFile < first.Length)
                        {
                            string strippedName = first.Substring(startIndexFile);


                            // First slidethumb subwebdirectory could be all the way 
                            // down in video file name level for mediaserver.
                            recordingSubWebdirectory = StripVideoFilename(recordingSubWebdirectory);
                            // recordingsURL and the stripped sub-web directory must end in '/' for
                            // the concatenation to form a valid URL.
                            theReturn = recordingsURL + recordingSubWebdirectory + @"images/slides/thumbs/" + strippedName;
                        }
                    }
                }
            }
            return theReturn;
        }
        /// <summary>
        /// Any path containing ".wmv" anywhere is cut back to its last backslash, e.g.
        /// "D:\rec\file.wmv" becomes "D:\rec\". A web path that uses '/' has no backslash;
        /// LastIndexOf then gives -1 and Remove(0) returns an empty string.
        /// </summary>
        private static string StripVideoFilename(string recordingDirectory)
        {
            // Mediaserver server two opperational modes. 
            // 1. Server10-+... in this case we only have the recording directory.
            // 2. Server10-+...\file.wmv in this case we have the recordingdir and filename.
            // We need to strip the 'file.wmv' and make sure the 'file_%.wmv' is gone as well.
            if (recordingDirectory.ToLower().IndexOf(".wmv") > -1)
            {
                recordingDirectory = recordingDirectory.Remove(recordingDirectory.LastIndexOf("\\") + 1);
            }
            return recordingDirectory;
        }


        /// <summary>
        /// Returns the JPG name of the first recording thumb (slide) with the lowest
        /// filename that also containts the text "slide_" in the name. 
        /// 
        /// The rule will find:
        /// 
        /// 1) "thumb_slide_254.jpg" because it contains "slide_" and "thumb_slide_254.jpg" is the lowest
        ///    of "thumb_slide_254.jpg", "thumb_slide-2546.jpg", and "thumb_slide_275.jpg"
        /// 2) "1_thumb_slide_456.jpg" because it contains "slide_" and "1_thumb_slide_456.jpg" is the lowest
        ///    of "1_thumb_slide_456.jpg" and "7_thumb_slide_456.jpg".
        /// 
        /// The rule will not find: 
        /// 
        /// 1) "thumb_slide-2546.jpg" because it does not contain the text "slide_".
        /// </summary>
        /// <param name="thumbFileFullNames">A list of all the recording thumb (slide) files.</param>
        /// <returns>The JPG full name of the first recording thumb according to the rules.</returns>
        private static string GetFirstThumbFileFullName(string[] thumbFileFullNames)
        {
            if (thumbFileFullNames == null)
                return null;

            string result = null;

            foreach (string fileFullName in thumbFileFullNames)
            {
                // The match is on the full path, so "slide_" in a folder name counts. The
                // comparison is culture-sensitive and ordinal on text, so "slide_10" sorts before
                // "slide_9".
                if (fileFullName.Contains("slide_"))
                {
                    if (result == null || fileFullName.CompareTo(result) < 0)
                    {
                        result = fileFullName;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True when either value's bits are all contained in the other's, e.g. (4, 6) is true and
        /// (4, 2) is false. Zero on either side is always true.
        /// </summary>
        public static bool IsTrue(int nVal1, int nVal2)
        {
        //
        //This checks a return value for and AND flag - e.g Constants.FORMAT_WMA works on LOCAL:Media Server 7
        // Lyncoder:WMVHigh-WMAHigh works on Publisher and Local:Media Server 10)
        // It has to be an AND not an OR check or we might enable Media Server setting which are not supported by encoder and fail
            if ((nVal1 & nVal2) == nVal1 || (nVal1 & nVal2) == nVal2)
            {
                return true;
            }
            else
                return false;
        }

        public static void FillByteArray(IntPtr unManagedSource, byte[] destination)
        {
            // Copies exactly destination.Length bytes; the caller must ensure the unmanaged source
            // holds at least that many.
            System.Runtime.InteropServices.Marshal.Copy(unManagedSource, destination, 0, destination.Length);
        }

        #region MetadataImage Methods
        /// <summary>
        /// Replaces the string if empty.
        /// </summary>
        /// <param name="theText">The text to be replaced if empty.</param>
        /// <returns>If the string is empty a new string is returned. 
        /// Otherwise the string passed as parameter will be returned.</returns>
        public static string ConvertEmptyToFriendlyText(string theText)
        {
            if (string.IsNullOrEmpty(theText))
            {
                return "<unknown>";
            }
            else
            {
                return theText;
            }
        }

        /// <summary>
        /// Create a new dynamic font on the image that has the same dimensions
        /// as the image minus the specified margins. Also all the stringsToFit text
        /// can be seen in the area.
        /// </summary>
        /// <param name="family">The font family.</param>
        /// <param name="style">The font style (bold, italic, etc).</param>
        /// <param name="image">A reference to the image onto which the font is imposed. (We need a reference,
        /// otherwise we loose the font when we leave this method.)</param>
        /// <param name="marginX">The width to not use from left and right of the image.</param>
        /// <param name="marginY">The height to not use from the top and buttom of the image.</param>
        /// <param name="stringsToFit">The strings that the dynamic font needs to fit in the specified area.</param>
        /// <param name="distanceBetweenStringsToFit">The distance between the strings, measured in the number of pixels.</param>
        /// <returns>A Font that is ready for use with DrawString using a Graphics-object.</returns>
        public static Font CreateFittedFontOnBitmap(FontFamily family,
                                                    FontStyle style,
                                                    System.Drawing.Image image,
                                                    int marginX,
                                                    int marginY,
                                                    List<string> stringsToFit,
                                                    int distanceBetweenStringsToFit)
        {
            // With margins wider than the image, the area becomes negative, which leads to the
            // 1-point fallback below.
            int areaHeight = image.Height - (2 * marginY);
            int areaWidth = image.Width - (2 * marginX);

            string longestString = string.Empty;
            // The longest string is chosen by character count, not by rendered width, so a shorter
            // but wider string can still overflow.
            foreach (string daString in stringsToFit)
            {
                if (daString.Length > longestString.Length)
                {
                    longestString = daString;
                }
            }

            // The starting font size is the height left for each string
            // after the distance between the strings has been taken off.
            int heightPerString = (areaHeight - (stringsToFit.Count * distanceBetweenStringsToFit)) / stringsToFit.Count;

            int fontSize;
            if (areaHeight > 1 && heightPerString > 0)
            {
                fontSize = heightPerString;
            }
            else
            {
                // If we loose the font we can't save the bitmap
                Font daNewMinimumFont = new Font(family, 1.0f, style);
                return daNewMinimumFont;
            }
            

            // In order to find out how large the filles-font will be we have to create
            // it before use.
            Font daNewFont = new Font(family, fontSize, style);

            // Creates a Graphics object to measure the text's width and height.

            Graphics daNewGraphicsImage = System.Drawing.Graphics.FromImage(image);
            try
            {
                while (true)
                {
                    // Measures only one line against the whole area height, not the combined
                    // height of all strings.
                    Size theStringSize = daNewGraphicsImage.MeasureString(longestString, daNewFont).ToSize();
                    if (theStringSize.Height < areaHeight && theStringSize.Width < areaWidth)
                        break;
                    daNewFont.Dispose();
                    // Shrinks one point per iteration until the text fits, with a floor of size 1,
                    // so the loop always ends.
                    fontSize--;
                    if (fontSize > 1)
                    {
                        daNewFont = new Font(family, fontSize, style);
                    }
                    else
                    {
                        // If we loose the font we can't save the bitmap
                        daNewFont = new Font(family, 1.0f, style);
                        break;
                    }
                }
            }
            finally
            {
                if (daNewGraphicsImage != null)
                    daNewGraphicsImage.Dispose();
            }
            return daNewFont;
        }

        /// <summary>
        /// Returns the point that must be used in order to center the text within an image.
        /// </summary>
        /// <param name="daFont">The font to be used for mesuring the point.</param>
        /// <param name="image">A reference to the image onto which the font is imposed.</param>
        /// <param name="marginX">The width to not use from left and right of the image.</param>
        /// <param name="stringToCenter">The string that will sought centered in the image.</param>
        /// <returns>The x-point to be used to center the text on the image.</returns>
        public static int CenterTextOnImage(Font daFont,
                                            System.Drawing.Image image,
                                            int marginX,
                                            string stringToCenter)
        {
            int newX;
            int areaWidth = image.Width - (2 * marginX);


            using (Graphics daNewGraphicsImage = System.Drawing.Graphics.FromImage(image))
            {
                Size theStringSize = daNewGraphicsImage.MeasureString(stringToCenter, daFont).ToSize();

                // Example: area 600 and text width 200 give 200; adding marginX centres the text
                // inside the margins. Text wider than the area is aligned to the left margin.
                newX = ((areaWidth - theStringSize.Width) / 2);

                // if we are outside the margins
                if (newX < 0)
                    newX = marginX;
                else
                    newX = marginX + newX;
            }
            return newX;
        }

        /// <summary>
        /// Returns a part of the string, so that it will fit the area.
        /// </summary>
        /// <param name="daFont">The font to be used for measuring the string.</param>
        /// <param name="image">A reference to the image onto which the font is imposed.</param>
        /// <param name="marginX">The width to not use from left and right of the image.</param>
        /// <param name="stringToFit">The string that will be fitted into the image area.</param>
        /// <returns>The string that has been made to fit the image area.</returns>
        public static string FitStringOnImage(Font daFont, System.Drawing.Image image, int marginX, string stringToFit)
        {
            int areaWidth = image.Width - (2 * marginX);
            string lastTest;
            using (Graphics ng = System.Drawing.Graphics.FromImage(image))
            {
                Size theStringSize = ng.MeasureString(stringToFit, daFont).ToSize();

                if (theStringSize.Width < areaWidth)
                {
                    return stringToFit;
                }
                else
                {
                    // Drops one character at a time and adds "..."; at count 0 it returns just
                    // "..." even if that still does not fit.
                    int count = stringToFit.Length;
                    while (true)
                    {
                        lastTest = stringToFit.Substring(0, count) + "...";
                        theStringSize = ng.MeasureString(lastTest, daFont).ToSize();
                        if (theStringSize.Width < areaWidth || count <= 0)
                        {
                            break;
                        }
                        count--;
                    }
                }
            }
            return lastTest;
        }
        
        /// <summary>
        /// Writes one or more strings, given a list of information about how they should look.
        /// </summary>
        /// <param name="metaDataImage">A reference to the image that the strings will be written onto.</param>
        /// <param name="stringsToWriteOnImage">A list of strings with instructions on how they should be displayed.
        /// If the strings are too long, only the first strings, so that they fit, will be written. </param>
        /// <param name="marginX">The width to not use from left and right of the image.</param>
        /// <param name="marginY">The height to not use from the top and buttom of the image.</param>
        /// <param name="distanceBetweenParagraphs">The distance between the paragraphs (based on the '\n' character), measured in the number of pixels.</param>
        /// <param name="distanceBetweenLines">The distance between the lines measured in the number of pixels.</param>
        /// <returns>A new image with the strings written on it.</returns>
        public static Bitmap WriteStringsOnImage(Bitmap metaDataImage, 
                                                 List<StringOnImage> stringsToWriteOnImage, 
                                                 int marginX, 
                                                 int marginY, 
                                                 int distanceBetweenParagraphs, 
                                                 int distanceBetweenLines)
        {
            string aString;
            int originalX = marginX;

            int originalY = marginY;
            int newX;

            // Locking the bitmap will not help in cases where we need to read
            // and write the same BitMap object in the common case we should use metaDataImage.Clone() 
            Bitmap fasterMemoryBitMap = new Bitmap(metaDataImage);

            using (Graphics daNewGraphicsImage = Graphics.FromImage(fasterMemoryBitMap))
            {
                daNewGraphicsImage.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                daNewGraphicsImage.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                daNewGraphicsImage.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                foreach (StringOnImage daStringOnImage in stringsToWriteOnImage)
                {
                    // Move down if it's a new paragraph.
                    if (daStringOnImage.ParagraphBreak == true)
                        originalY += distanceBetweenParagraphs;

                    // We can not write on a to small bitmap, then we get an
                    // exception.
                    if ((originalY + daStringOnImage.DaFont.Height) > fasterMemoryBitMap.Height - marginY)
                        break;

                    // Should the string center onto the image?
                    aString = FitStringOnImage(daStringOnImage.DaFont, 
                                               fasterMemoryBitMap, 
                                               marginX, 
                                               ConvertEmptyToFriendlyText(daStringOnImage.DaString));
                    if (daStringOnImage.DaAlignment == Alignment.Center)
                        newX = CenterTextOnImage(daStringOnImage.DaFont, 
                                                 fasterMemoryBitMap, 
                                                 originalX, 
                                                 aString);
                    else
                        newX = originalX;

                    daNewGraphicsImage.DrawString(aString,
                                                  daStringOnImage.DaFont,
                                                  daStringOnImage.DaSolidBrush,
                                                  new Point(newX, originalY));

                    originalY += daStringOnImage.DaFont.Height;
                    originalY += distanceBetweenLines;
                }
            }
            return fasterMemoryBitMap;
        }
        /// <summary>
        /// Based on the mimetype it finds the codec in the system with a matching mime-type.
        /// </summary>
        /// <param name="mimeType">The mime-type of the file format.</param>
        /// <returns>The object with info about the codec.</returns>
        public static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            System.Drawing.Imaging.ImageCodecInfo[] encoders;
            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                // The comparison is exact and case-sensitive, e.g. "image/jpeg"; returns null when
                // nothing matches.
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }


        /// <summary>
        /// Splits a string into several strings of a number of total chars per string.
        /// The splitting occurs only on blanks.
        /// </summary>
        /// <param name="stringToSplit">The string that needs to be splitted.</param>
        /// <param name="splitAfterChars">The total amount of letters allowed per string in the list.</param>
        /// <param name="indentChars">The number of spaces that has to be added in the beginning of every string.</param>
        /// <returns>A list of strings.</returns>
        public static List<string> SplitLongLines(string stringToSplit, int splitAfterChars, int indentChars)
        {
            string indent = new string(' ', indentChars);

            // Splits on single spaces, so repeated spaces produce empty words. A line is cut only
            // after it exceeds the limit, so every line except the last can be longer than
            // splitAfterChars. Each line keeps a trailing space.
            string[] lines = stringToSplit.Split(' ');

            List<string> theList = new List<string>();

            string line = string.Empty;
            string wordWithBlank;
            foreach (string aLine in lines)
            {
                wordWithBlank = aLine + ' ';
                line += wordWithBlank;

                if (line.Length > splitAfterChars)
                {
                    theList.Add(line);
                    // Lines after the first start with the indent, which counts toward their
                    // length.
                    line = indent;
                }
            }

            if (line.Trim() != string.Empty)
            {
                theList.Add(line);
            }

            return theList;
        }

        /// <summary>
        /// Writes a string to a file.
        /// </summary>
        /// <param name="theString">The string to be written to file.</param>
        /// <param name="fullFileName">The full filename of where to write the file, including file extension.</param>
        public static void WriteStringToFile(string theString, string fullFileName)
        {
            // An empty or null string leaves any existing file untouched rather than truncating
            // it.
            if (string.IsNullOrEmpty(theString))
                return;

            using (FileStream fs = new FileStream(fullFileName, FileMode.Create, FileAccess.Write))
            {
                // Use StreamWriter to write the string to the file.                
                using (System.IO.StreamWriter n_streamw = new StreamWriter(fs))
                {
                    n_streamw.Write(theString);
                }
            }
        }
        #endregion EOF MetadataImage Methods
    }
}
