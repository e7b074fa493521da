namespace Veltelio.Utility;

using System.Collections.Generic;

/// <summary>
/// One command or configuration control as UIHelper describes it: its name, category, type,
/// place and size, value, confirmation text and options. Options start empty and IsEnabled true.
/// </summary>
public class CommandItem
{
    public CommandItem()
    {
        Options = new Dictionary<string, object>();
        IsEnabled = true;
    }

    public string Name { get; set; }

    public string Category { get; set; }

    public string Type { get; set; }

    public int Left { get; set; }

    public int Top { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public object Value { get; set; }

    public string ConfirmationMessage { get; set; }

    public IDictionary<string, object> Options { get; set; }

    public bool IsEnabled { get; set; }
}
