using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace TalvaTec
{
    /// <summary>
    /// Logique d'interaction pour InfoWindow.xaml
    /// </summary>
    public partial class InfoWindow : Window
    {
        public InfoWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI and marks the event handled, so the
            // window does not navigate on its own.
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // The license file name comes from a resource string and is resolved against the
            // application base directory. Selecting everything first makes Load replace the whole
            // content of the box with the RTF.
            using (var reader = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Properties.Resources.License)))
            {
                textBoxLicense.SelectAll();
                textBoxLicense.Selection.Load(reader.BaseStream, System.Windows.DataFormats.Rtf);
            }
        }

        public string Version
        {
            get
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    // Each call reads the main module's version information again and disposes the
                    // process handle afterwards.
                    FileVersionInfo fvi = process.MainModule.FileVersionInfo;
                    return string.Format("{0}", fvi.ProductVersion);
                }
            }
        }

        public string Copyright
        {
            get
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    FileVersionInfo fvi = process.MainModule.FileVersionInfo;
                    return string.Format("{0}", fvi.LegalCopyright);
                }
            }
        }
    }
}
