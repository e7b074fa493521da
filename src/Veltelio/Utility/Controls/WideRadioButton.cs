/*
 * A BaseRadioButton 110 wide, with 90 reserved for text and a localized caption.
 */
namespace Veltelio.Utility.Controls;

using Veltelio.Utility.Resources;

public class WideRadioButton : BaseRadioButton
{
    public WideRadioButton()
    {
        this.Width = 110;
        TextBlockWidth = 90;
        this.Text = Strings.wideRadioButton_Title;
    }
}
