/*
 * Names the commands the program tells apart. Members take values from 0 in declaration order, so
 * Start is 0 and Unknown is 10, and inserting a member renumbers every later one.
 */
namespace Veltelio.Utility;

public enum CommandName
{
    Start,
    Configure,
    Stop,
    Pause,
    InfoPlus,
    Info,
    CaptureNow,
    Test,
    SessionStatus,
    SessionConfiguration,
    Unknown,
    SendCommand,
    GetMetadata,
    SetMetadata,
    GetConfiguration,
    SetConfiguration,
    SelectSection,
    GetVisualElement,
    GetVisualMap,
    GetResource,
    GetAssetList
        
}
