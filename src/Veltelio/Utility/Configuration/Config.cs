/*
 * Keeps one process-wide settings object and saves it as config.xml in a per-application folder
 * under the local application-data directory. The static constructor runs before the first use of
 * the type. It reads the file if it exists; otherwise it builds defaults and writes them at once,
 * so Current is set from then on. Update and Reset write the shared instance back through
 * XmlSerializer and replace the whole file.
 */
namespace Veltelio.Utility.Configuration;

using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Veltelio.Utility.Helper;

[Serializable()]
[XmlRoot("config")]
public class Config
{
    private const string CONFIG_FILE_NAME = "config.xml";

    private static Config config;

    /// <summary>
    /// An exception here, such as XML that does not match the Config shape, surfaces as a
    /// TypeInitializationException at the first use of Config, and the type stays unusable for the
    /// rest of the process.
    /// </summary>
    static Config()
    {
        if (config == null)
        {
            if (SourceExists())
            {
                config = Deserialize();
            }
            else
            {
                Logger.Log("Config's source doesn't exist.");
                config = new Config();
                config.Update(ConfigSubType.General, false);
            }
        }
    }

    public static Config Current
    {
        get { return config; }
    }

    [XmlElement("general")]
    public GeneralConfig General { get; set; }

    private Config()
    {
        General = new GeneralConfig();
    }

    /// <summary>
    /// Writes the static shared instance, whichever instance it is called on, so changes must be
    /// made on Current before calling it.
    /// </summary>
    public void Update()
    {
        // the source is always serializable source
        Serialize(config, getConfigFilePath());
    }

    public void Update(ConfigSubType subType, bool raiseEvent)
    {
        Update();
    }

    /// <summary>
    /// Keeps the current file under the backup name, then puts the default settings in place and
    /// saves them.
    /// </summary>
    public void Reset()
    {
        if (SourceExists())
        {
            File.Copy(getConfigFilePath(), getConfigFilePathForBackup(), true);
        }

        // Only General is replaced; the new GeneralConfig brings its constructor defaults (speeds
        // 50, culture en-US, camera 1).
        config.General = new GeneralConfig();
        Serialize(config);
    }

    static private void Serialize(Config config)
    {
        Serialize(config, getConfigFilePath());
    }

    static private void Serialize(Config config, string path)
    {
        var xSerializer = new XmlSerializer(typeof(Config));
        using (TextWriter textWriter = new StreamWriter(path))
        {
            xSerializer.Serialize(textWriter, config);
        }
    }

    static private bool SourceExists()
    {
        var sourcePath = getConfigFilePath();
        return File.Exists(sourcePath);
    }

    static private Config Deserialize()
    {
        return Deserialize(getConfigFilePath());
    }

    /// <summary>
    /// File.OpenRead throws when the path is missing, and XmlSerializer throws
    /// InvalidOperationException on malformed XML; neither is caught here.
    /// </summary>
    static public Config Deserialize(string path)
    {
        var xSerializer = new XmlSerializer(typeof(Config));
        Logger.Log("Deserializing config from " + path);
        Config retValue;
        using (Stream stream = File.OpenRead(path))
        {
            retValue = (Config)xSerializer.Deserialize(stream);

        }
        return retValue;
    }

    static private string getConfigFilePath()
    {
        return Path.Combine(GetConfigFolderPath(), getConfigFileName());
    }

    static private string getConfigFileName()
    {
        return CONFIG_FILE_NAME;
    }

    static private string getConfigFilePathForBackup()
    {
        // The backup name appends a 14-digit yyyyMMddhhmmss stamp to config.xml_backup in the same
        // folder, and Reset copies with overwrite on, so two resets in the same second keep one
        // backup.
        return Path.Combine(GetConfigFolderPath(), CONFIG_FILE_NAME + "_backup" + DateTime.Now.ToString("yyyyMMddhhmmss"));
    }

    public static string GetConfigFolderPath()
    {
        var appName = getApplicationName();

        var folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName);

        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        return folderPath;
    }

    private static string getApplicationName()
    {
        return ApplicationConfig.ApplicationName;
    }
}

public enum ConfigSubType
{
    General,
}
