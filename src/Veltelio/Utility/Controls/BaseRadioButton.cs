/*
 * A WPF RadioButton with centred, top-aligned content and the shared RadioButtonStyle, plus
 * Enabled and Text wrappers over IsEnabled and Content.
 */
namespace Veltelio.Utility.Controls;

using System.Windows;
using System.Windows.Controls;

public class BaseRadioButton : RadioButton
{
    public BaseRadioButton()
    {
        this.HorizontalContentAlignment = HorizontalAlignment.Center;
        this.VerticalContentAlignment = VerticalAlignment.Top;

        // Any failure looking up the style is swallowed, so the button keeps its default look.
        try
        {
            this.Style = ResourceManager.SharedDictionary["RadioButtonStyle"] as Style;
        }
        catch
        { }
    }

    public bool Enabled
    {
        get
        {
            return IsEnabled;
        }
        set { IsEnabled = value; }
    }

    public string Text
    {
        get { return Content.ToString(); }
        set { Content = value; }
    }

    public double TextBlockWidth { get; set; }
}
