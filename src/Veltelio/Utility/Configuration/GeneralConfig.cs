/*
 * Holds the saved general settings: camera speeds, the chosen camera, a culture name, a history of
 * control addresses and three per-camera CameraConfig records. It derives from CameraConfig but
 * hides the connection properties with unserialized versions that forward to Camera1, Camera2 or
 * Camera3, as picked by CameraNumber, so reading CameraProtocol or similar gives the selected
 * camera's value. The constructor's defaults also stand for any element missing from a loaded
 * file, because XmlSerializer builds the object with it before reading.
 */
namespace Veltelio.Utility.Configuration;

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable()]
[XmlRoot("generalConfig")]
public class GeneralConfig : CameraConfig
{
    [XmlArray("ipcameracontrolhistory")]
    [XmlArrayItem("ipaddress")]
    public List<string> IPCameraControlHistory;

    [XmlElement("camera1")]
    public CameraConfig Camera1 { get; set; }

    [XmlElement("camera2")]
    public CameraConfig Camera2 { get; set; }

    [XmlElement("camera3")]
    public CameraConfig Camera3 { get; set; }

    [XmlElement("cameraTracking")]
    public bool CameraTracking { get; set; }

    [XmlIgnore()]
    public CameraConfig[] CameraConfigs
    {
        // Builds a new array on each call, but its elements are the same Camera1 to Camera3
        // objects, so the forwarding setters change the stored records.
        get { return new CameraConfig[] { Camera1, Camera2, Camera3 }; }
    }

    [XmlIgnore()]
    public new string CameraProtocol
    {
        // CameraNumber 1 to 3 selects index 0 to 2; any other number throws
        // IndexOutOfRangeException on get and set.
        get { return CameraConfigs[getCameraConfigIndex()].CameraProtocol; }
        set { CameraConfigs[getCameraConfigIndex()].CameraProtocol = value; }
    }

    [XmlIgnore()]
    public new string CameraPort
    {
        get { return CameraConfigs[getCameraConfigIndex()].CameraPort; }
        set { CameraConfigs[getCameraConfigIndex()].CameraPort = value; }
    }

    [XmlIgnore()]
    public new int CameraPortNumber
    {
        get { return CameraConfigs[getCameraConfigIndex()].CameraPortNumber; }
        set { CameraConfigs[getCameraConfigIndex()].CameraPortNumber = value; }
    }

    [XmlElement("cameraNumber")]
    public int CameraNumber { get; set; }

    [XmlElement("lockCameraSpeed")]
    public bool LockCameraSpeed { get; set; }

    [XmlElement("cameraPanSpeed")]
    public int CameraPanSpeed { get; set; }

    [XmlElement("cameraTiltSpeed")]
    public int CameraTiltSpeed { get; set; }

    [XmlIgnore()]
    public new string IPCameraUserName
    {
        get { return CameraConfigs[getCameraConfigIndex()].IPCameraUserName; }
        set { CameraConfigs[getCameraConfigIndex()].IPCameraUserName = value; }
    }

    [XmlIgnore()]
    public new string IPCameraPassword
    {
        get { return CameraConfigs[getCameraConfigIndex()].IPCameraPassword; }
        set { CameraConfigs[getCameraConfigIndex()].IPCameraPassword = value; }
    }

    [XmlElement("cameraZoomSpeed")]
    public int CameraZoomSpeed { get; set; }

    [XmlIgnore()]
    public new bool CameraConnected
    {
        get { return CameraConfigs[getCameraConfigIndex()].CameraConnected; }
        set { CameraConfigs[getCameraConfigIndex()].CameraConnected = value; }
    }

    [XmlElement("cultureInfoName")]
    public string CultureInfoName { get; set; }

    public GeneralConfig()
    {
        CameraPanSpeed = 50;
        CameraTiltSpeed = 50;
        CameraZoomSpeed = 50;
        CultureInfoName = "en-US";
        IPCameraControlHistory = new List<string>();
        CameraNumber = 1;
        Camera1 = new CameraConfig();
        Camera2 = new CameraConfig();
        Camera3 = new CameraConfig();
    }

    /// <summary>
    /// Adds the address only once. The check is an exact, case-sensitive match against the history,
    /// so "Host" and "host" are both stored.
    /// </summary>
    public void AddCameraControlAddress(string address)
    {
        foreach (var val in IPCameraControlHistory)
        {
            if (address == val)
            {
                return;
            }
        }

        IPCameraControlHistory.Add(address);
    }

    private int getCameraConfigIndex()
    {
        return CameraNumber - 1;
    }
} 
