/*
 * Process-wide values shared across the program: a trace switch, and string keys for
 * configuration, XML messages, status replies and cache entries. It also holds path fragments for
 * slide images, and static mutable state for the post-processing mode and for license and user
 * data. PostProcessMode and BaseData keep no instance state. Each setter changes one static value
 * that all code in the AppDomain sees, and nothing locks these writes.
 */
using System.Diagnostics;

namespace DRALETO.Framework
{
    #region TracingVariables class

    /// <summary>
    /// This class contains a static BooleanSwitch, which allows the user to
    /// switch debug output (like Trace.WriteLineIf) on or off from outside
    /// the code.
    /// </summary>
    public class TracingVariables
    {
        /// <summary>
        /// The switch's state is read from the diagnostics configuration under the name
        /// "TraceSwitch". If nothing configures it, it stays off, and every Trace.WriteLineIf
        /// guarded by Enabled writes nothing.
        /// </summary>
        public static BooleanSwitch TraceSwitch = new BooleanSwitch("TraceSwitch", "Tracing active or not");

    }

    #endregion

    public class Constants
	{
        // AppSettings keys
        public const string as_ImpersonateLogin = "ImpersonateLogin"; 
        public const string as_ImpersonateDomain = "ImpersonateDomain"; 
        public const string as_ImpersonatePassword = "ImpersonatePassword";

        /// <summary>
        /// A single character, while c_IdentitySeparator below holds the same character as a
        /// string; pick the one whose type fits the Split or Join overload being called.
        /// </summary>
        public const char c_DefaultSeperator = '|';
        
        /// <summary>
        /// Relative Windows paths that end in a backslash, so a file name can be appended directly.
        /// c_SlideThumbsSubWebdirectory is the forward-slash form of the thumbs path, for building
        /// URLs.
        /// </summary>
        public const string c_ImagesSubDirectory = @"Images\";
        public const string c_SlideImagesSubDirectory = @"images\slides\";
        public const string c_SlideThumbsSubdirectory = @"images\slides\thumbs\";
        public const string c_SlideThumbsSubWebdirectory = @"images/slides/thumbs/";
        public const string c_SlidePrefix = @"slide_";
        public const string c_ItWantsToSeeQueryParameter = "ItWantsToSee";

        /// <summary>
        /// A bare file name with no directory, so it must be combined with a directory path before
        /// use.
        /// </summary>
        public const string c_MetaDataSlideWithTextFileName = "MetaDataSlide.jpg";

        


        #region XMLMessaging Constants
        /// <summary>
        ///  Xml communication Keys
        /// </summary>
        public const string c_XmlMetadata = "metadata";

        /// <summary>
        /// These values are all lowercase, and .NET string equality is case-sensitive by default,
        /// so matching code must use exactly these strings.
        /// </summary>
        public const string c_XmlClientID = "clientid";
        public const string c_XmlKey = "key";
        public const string c_XmlValue = "value";
        public const string c_XmlNewLiveRecording = "newliverecording";
        public const string c_XmlNewArchivedRecording = "newarchivedrecording";    
        public const string c_XmlRequestMetadata = "requestmetadata";
        public const string c_XmlMetadataCategory = "category";
        public const string c_XmlSendFile = "sendfile";
        public const string c_XmlFileType = "filetype";
        public const string c_XmlDumplocation = "dumplocation";
        public const string c_XmlFileSize = "filesize";
        public const string c_XmlFinishLiveRecording = "finishliverecording";
        public const string c_XmlFinishArchivedRecording = "finisharchivedrecording";
        public const string c_XmlCheckStatus = "checkstatus";
        public const string c_XmlSerialNumber = "serialnumber";

        #endregion XMLMessaging Constants

        #region XMLMessaging Constants :: StatusValues
        /// <summary>
        /// Xml communication Keys :: StatusValues
        /// </summary>
        public const string c_IAmReadyToReceiveAFile = "IAmReadyToReceiveAFile";
        /// <summary>
        /// The value is spelled "IAmOk" while the constant name ends in "OK", so compare against
        /// the constant rather than retyping the text.
        /// </summary>
        public const string c_IAmOK = "IAmOk";
        public const string c_SerialNumberIsNotRegistered = "SerialNumberIsNotRegistered";
        public const string c_ConnectionIsNotAllowed = "ConnectionIsNotAllowed";

        #endregion XMLMessaging Constants  :: StatusValues


        #region Cache Constants
        /// <summary>
        ///  Cache Keys :: StatusValues
        /// </summary>
        public const string c_DRALETOArchivedRecordingRecordsCacheKey = "DRALETOArchivedRecordingRecords";
        /// <summary>
        /// Archived and scheduled data each use two keys: one for the record list and one for the
        /// role.
        /// </summary>
        public const string c_DRALETOArchivedRoleCacheKey = "DRALETOArchivedRole";

        public const string c_DRALETOScheduledRecordingRecordsCacheKey = "DRALETOScheduledRecordingRecords";
        public const string c_DRALETOScheduledRoleCacheKey = "DRALETOScheduledRole";

        #endregion Cache Constants



        #region 0.1Preview

        

        #region XMLMessaging Constants

        #region SessionV4
        public const string c_SessionApplicationID = "CurrentApplication";
        #endregion SessionV4

        public const string c_IdentitySeparator = "|";

        /// <summary>
        /// CSS class names that fit the cssclass argument of Utilities.SetButtonStyle.
        /// </summary>
        public const string c_CCSLinkButton = "linkButton";
        public const string c_CSSVideoButton = "videoButton";

        public const string c_XmlRequestLanguages = "requestlanguages";
        public const string c_XmlRequestQuotaInfo = "requestquotainfo";
        public const string c_XmlRequestMetadataRules = "requestmetadatarules";
        public const string c_XmlRequestTranscodingProfiles = "requesttranscodingprofiles";

        public const string c_XmlStatus = "status";

        public const string c_XmlDeleteLiveStreamingFiles = "deletelivestreamingfiles";

        /// <summary>
        /// These are keys for the packet-sequence flag, the MD5 hash and the buffer size values
        /// carried in messages.
        /// </summary>
        public const string c_XmlPacketContainsSequence = "packetcontainssequence";

        public const string c_XmlMD5Hash = "md5hash";

        public const string c_XmlBufferSize = "buffersize";
        #endregion XMLMessaging Constants

        #region WCFRestReceiver

        public const string c_XmlServerAddresses = "serveraddresses";

        public const string c_XmlSchedules = "schedules";
        /// <summary>
        /// "schedules", "schedule" and "deletedschedules" are three separate keys, so each lookup
        /// must use the exact one.
        /// </summary>
        public const string c_XmlSchedule = "schedule";
        public const string c_XmlDeletedSchedules = "deletedschedules";

        public const string c_XmlSendEncoderInfo = "sendencoderinfo";
        /// <summary>
        /// This key is "controllerstatus", with no "send" prefix, unlike the key for
        /// c_XmlSendEncoderInfo above.
        /// </summary>
        public const string c_XmlSendControllerStatus = "controllerstatus";


        #endregion WCFRestReceiver

        #endregion 0.1Preview

    }

    /// <summary>
    /// Holds a single static flag for the whole process; instances of this class carry no state of
    /// their own.
    /// </summary>
    public sealed class PostProcessMode
    {
        /// <summary>
        /// Stays false until some code sets FromPublish. There is no lock, so with concurrent
        /// writers the last write wins.
        /// </summary>
        private static bool _fromPublish = false;

        public static bool FromPublish
        {
            get { return _fromPublish; }
            set { _fromPublish = value; }
        }

    }

    // note: static and will be accessed from other 
    public sealed class BaseData
    {
        /// <summary>
        /// The string fields start as "" rather than null, so readers can call string methods on
        /// them without a null check unless some caller assigns null.
        /// </summary>
        private static string _serialNumber = "";
        private static string _username = "";
        private static string _licenseType="";
        /// <summary>
        /// Each license flag is independent, and nothing here keeps the flags consistent with
        /// LicenseType or IsTrial.
        /// </summary>
        private static bool _isTrial = false;
        private static bool _hasEpiphanLicense = false;
        private static bool _hasServerLicense = false;
        private static bool _hasSiteLicense = false;

        public static bool HasEpiphanLicense
        {
            get { return _hasEpiphanLicense; }
            set { _hasEpiphanLicense = value; }
        }
        public static bool HasServerLicense
        {
            get { return _hasServerLicense; }
            set { _hasServerLicense = value; }
        }
        public static bool HasSiteLicense
        {
            get { return _hasSiteLicense; }
            set { _hasSiteLicense = value; }
        }
        public static bool IsTrial
        {
            get { return _isTrial; }
            set { _isTrial = value; }

        
        }
        public static string LicenseType
        {
            get { return _licenseType; }
            set { _licenseType = value; }

        }
        /// <summary>
        /// The setter accepts any value, including null, which replaces the empty-string default.
        /// </summary>
        public static string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }

        }
        public static string Username
        { 
            get { return _username; }
            set { _username = value; }
        }
    }
}
