namespace Veltelio.Utility;

using System.Collections.Generic;

/// <summary>
/// A command with its detail and the configuration values gathered for it.
/// </summary>
public class Command
{
    public Command()
    {
        Configurations = new Dictionary<string, object>();
    }

    public string CommandDetail { get; set; }

    public IDictionary<string, object> Configurations { get; private set; }

    /// <summary>
    /// Copies each entry into Configurations; an entry already there takes the new value.
    /// </summary>
    public void AddConfigurations(IDictionary<string, object> configurations)
    {
        foreach (var configuration in configurations)
        {
            Configurations[configuration.Key] = configuration.Value;
        }
    }
}
