/*
 * A Button with five WPF dependency properties for an image source, the image size, and background
 * visibility and opacity. The button itself uses none of them; they take effect only where its
 * template or style binds to them. Each CLR property only calls GetValue or SetValue, because
 * XAML, bindings and styles set the registered property directly and skip the wrapper.
 */
namespace Veltelio.Utility.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

public class ImageButton : Button
{
    /// <summary>
    /// The registered name must match the wrapper's name for XAML to find it; the default is no
    /// image.
    /// </summary>
    public static readonly DependencyProperty ImageSourceProperty =
        DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton),
        new UIPropertyMetadata(null));

    /// <summary>
    /// ImageWidth and ImageHeight default to NaN, which WPF sizing treats as Auto when bound to an
    /// element's Width or Height.
    /// </summary>
    public static readonly DependencyProperty ImageWidthProperty =
        DependencyProperty.Register("ImageWidth", typeof(double), typeof(ImageButton),
        new UIPropertyMetadata(double.NaN));

    public static readonly DependencyProperty ImageHeightProperty =
        DependencyProperty.Register("ImageHeight", typeof(double), typeof(ImageButton),
        new UIPropertyMetadata(double.NaN));

    public static readonly DependencyProperty BackgroundVisibilityProperty =
       DependencyProperty.Register("BackgroundVisibility", typeof(System.Windows.Visibility), typeof(ImageButton),
       new UIPropertyMetadata(Visibility.Visible));

    /// <summary>
    /// The default of 1.0 is fully opaque; WPF opacity runs from 0.0 to 1.0.
    /// </summary>
    public static readonly DependencyProperty BackgroundOpacityProperty =
        DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(ImageButton),
       new UIPropertyMetadata(1.0));

    public ImageSource ImageSource
    {
        get
        {
            return (ImageSource)GetValue(ImageSourceProperty);
        }

        set
        {
            SetValue(ImageSourceProperty, value);
        }
    }

    public double ImageWidth
    {
        get
        {
            return (double)GetValue(ImageWidthProperty);
        }

        set
        {
            SetValue(ImageWidthProperty, value);
        }
    }

    public double ImageHeight
    {
        get
        {
            return (double)GetValue(ImageHeightProperty);
        }

        set
        {
            SetValue(ImageHeightProperty, value);
        }
    }

    public Visibility BackgroundVisibility
    {
        get
        {
            return (Visibility)GetValue(BackgroundVisibilityProperty);
        }

        set
        {
            SetValue(BackgroundVisibilityProperty, value);
        }
    }

    public double BackgroundOpacity
    {
        get
        {
            return (double)GetValue(BackgroundOpacityProperty);
        }

        set
        {
            SetValue(BackgroundOpacityProperty, value);
        }
    }
}
