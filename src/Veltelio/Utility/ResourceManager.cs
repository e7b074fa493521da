/*
 * Lazily creates one ResourceDictionary on the first read of SharedDictionary and returns that
 * same instance on every later read.
 */
namespace Veltelio.Utility;

using System;
using System.Windows;

/// <summary>
/// Holds the library's shared WPF resources, loaded once from SharedDictionary.xaml.
/// </summary>
public static class ResourceManager
{
    private static ResourceDictionary sharedDictionary;

    public static ResourceDictionary SharedDictionary
    {
        get
        {
            if (sharedDictionary == null)
            {
                sharedDictionary = new ResourceDictionary();
                // Assigning Source loads the XAML from the Veltelio.Utility assembly through a
                // relative pack URI.
                sharedDictionary.Source = new Uri("/Veltelio.Utility;component/SharedDictionary.xaml", UriKind.Relative);
            }

            return sharedDictionary;
        }
    }
}
