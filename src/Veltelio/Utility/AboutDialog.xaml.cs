/*
 * Shows an About window whose version label is filled in after initialization, using the entry
 * assembly's version or, when there is no entry assembly, the executing assembly's. Hyperlinks
 * open through the shell, and the button closes the window.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Win32;

using Veltelio.Utility.Helper;

namespace Veltelio.Utility
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // Asynchronously display the application version.
            //
            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                try
                {
                    // Errors reading the version are logged and shown to the user instead of
                    // escaping the queued dispatcher callback.
                    lblVersion.Content = "Version: " + getVersionNumber();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    UIHelper.ShowException(ex);
                }
            }));

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell open the URI with its default handler instead of
            // treating it as an executable path.
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            // Marking the event handled stops the Hyperlink from also navigating on its own.
            e.Handled = true;
        }

        private string getVersionNumber()
        {
            var v = this.CurrentVersion;
            return String.Format("{0}.{1}.{2}.{3} (Build {4})",
                v.Major, v.Minor, v.Build, v.Revision, v.Build);
        }

        public Version CurrentVersion
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                if (Assembly.GetEntryAssembly() != null) version = Assembly.GetEntryAssembly().GetName().Version;
                return version;
            }
        }

    }
}
