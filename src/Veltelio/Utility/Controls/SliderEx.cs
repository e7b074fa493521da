/*
 * A Slider that marks the arrow, Home, End, PageUp and PageDown keys handled in the preview phase,
 * so they never move its value; all other keys go through normal handling.
 */
namespace Veltelio.Utility.Controls;

using System.Windows.Controls;
using System.Windows.Input;

using Veltelio.Utility.Helper;

public class SliderEx : Slider
{
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (UIHelper.IsCameraControlKey(e.Key))
        {
            e.Handled = true;
        }
        else
        {
            base.OnPreviewKeyDown(e);
        }
    }

    protected override void OnPreviewKeyUp(KeyEventArgs e)
    {
        if (UIHelper.IsCameraControlKey(e.Key))
        {
            e.Handled = true;
        }
        else
        {
            base.OnPreviewKeyUp(e);
        }
    }

}
