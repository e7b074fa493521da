/*
 * Groups the named values shared across the framework: start and run modes, action kinds, text
 * alignment, viewer and recording types, RSS styles, capture resolutions and sources, user roles,
 * queue file types, image sizes and change kinds. The three structs at the end hold only string
 * constants and serve as named groups without any instance.
 */
namespace DRALETO.Framework
{
    public enum StartModes
    {
        ByListener,
        ByHand
    }
    public enum RunModes
    {
        Test,
        Local,
        Server
    }
    /// <summary>
    /// Members carry no explicit values, so they number 0, 1, 2 in declaration order; Unknown is 0
    /// and is therefore what an unassigned Actions field holds.
    /// </summary>
    public enum Actions
    {
        Unknown,
        NewRecording,
        SendFile,
        FinishRecording
    }
    #region Slidearchiver related enums
    public enum Alignment
    {
        Left,
        Center,
        Right
    }
    #endregion
    #region DRALETO View Page related enums
    public enum ViewerTypes
    {
        ServerLive,
        ServerArchive,
        Client
    }
    #endregion
    public enum MainRecordingTypes
    {
        Archived,
        Scheduled
    }
    #region App Config enums
    public enum RSSTypes
    {
        Simple,
        Normal
    }
    #endregion
    #region Capture enums
    public enum DisplayResolutions
    {
        DR640x480,
        DR800x600,
        DR1024x768,
        DR1280x1024
    }
    #endregion
    #region AddUser enums
    public enum DRALETORoles
    {
        Administrator,
        Reader
    }
    #endregion
    #region Post process queue enums

    /// <summary>
    /// Empty is 0, so default(FileTypes) is Empty; inserting a member before another shifts the
    /// numbers of every member after it.
    /// </summary>
    public enum FileTypes
    {
        Empty,
        Postprocess,
        Live
    }
    #endregion
    public enum ImageTypes
    {
        Thumb,
        Normal
    }
    public enum ModificationTypes
    {
        Insert,
        Update,
        Delete
    }
    #region Viewer Page Enums
    public enum CaptureSources
    {
        Epiphan,
        Screen,
        None
    }
    #endregion

    #region Slidecast xml file names and locations

    public struct MetaDataFileNames
    {
        public const string Accessibility = "Accessibility.xml";
        public const string ContributorRoles = "ContributorRoles.xml";
        public const string EducationalCodes = "EducationalCodes.xml";
        public const string Languages = "Languages.xml";   
        public const string Recordingtypes = "RecordingTypes.xml";
        public const string SubjectAreas = "SubjectAreas.xml";
    }
    /// <summary>
    /// Unlike the two neighbouring structs it has five keys, with no Languages entry, and its
    /// strings are display text with spaces rather than file names.
    /// </summary>
    public struct MetadataCategories
    {
        public const string Accessibility = "Accessibility";
        public const string ContributorRoles = "Contributor Roles";
        public const string EducationalCodes = "Educational Codes";
        public const string Recordingtypes = "Recording Types";
        public const string SubjectAreas = "Subject Areas";
    }
    /// <summary>
    /// Each path is the same-named file from MetaDataFileNames placed under a Data folder with a
    /// leading backslash, so adding a metadata file means adding it to both structs.
    /// </summary>
    public struct MetadataRelativeFileLocations
    {
        public const string Accessibility = "\\Data\\Accessibility.xml";
        public const string ContributorRoles = "\\Data\\ContributorRoles.xml";
        public const string EducationalCodes = "\\Data\\EducationalCodes.xml";
        public const string Languages = "\\Data\\Languages.xml";
        public const string Recordingtypes = "\\Data\\RecordingTypes.xml";
        public const string SubjectAreas = "\\Data\\SubjectAreas.xml";

    }
    #endregion
}
