namespace Veltelio.Utility.Configuration;

/// <summary>
/// Application-wide names; ApplicationName names the settings folder under local application data.
/// </summary>
public static class ApplicationConfig
{
    public const string ApplicationName = "Veltelio";
}
