/*
 * Holds one camera's connection settings as an XML-serializable record. Each property is stored
 * under the lower-camel element name given on its attribute, so changing those names stops older
 * saved files from filling the properties.
 */
namespace Veltelio.Utility.Configuration;

using System;
using System.Xml.Serialization;

[Serializable()]
public class CameraConfig
{
    public CameraConfig()
    {

    }

    [XmlElement("cameraProtocol")]
    public string CameraProtocol { get; set; }

    [XmlElement("cameraPort")]
    public string CameraPort { get; set; }

    [XmlElement("cameraPortNumber")]
    public int CameraPortNumber { get; set; }

    [XmlElement("ipCameraUserName")]
    public string IPCameraUserName { get; set; }

    [XmlElement("ipCameraPassword")]
    public string IPCameraPassword { get; set; }

    [XmlElement("cameraConnected")]
    public bool CameraConnected { get; set; }
}
