/*
 * Builds an about window that lists bundled third-party libraries and shows the product version.
 * Each library appears as a bold name, a website link and a license link. Every link goes through
 * one navigation handler that opens the address with the shell. A separate mouse handler opens the
 * product site the same way.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using Application = System.Windows.Forms.Application;

namespace de.talnolio.reader
{
    /// <summary>
    /// Interaction logic for AboutScreen.xaml
    /// </summary>
    public partial class AboutScreen : Window
    {
        public AboutScreen()
        {
            InitializeComponent();
            // Each call appends one entry to the end of the Block inline collection, so the
            // on-screen order follows the order of these calls.
            AddLibraryReference("NLOG", "(c) 2004-2011 Jaroslaw Kowalski", "https://github.com/NLog/NLog", "https://github.com/NLog/NLog/blob/master/LICENSE.txt");
            AddLibraryReference("NDEF Library for Proximity APIs / NFC", "LGPL", "https://github.com/andijakl/ndef-nfc", "https://github.com/andijakl/ndef-nfc/blob/master/LICENSE");
            AddLibraryReference("pcsc-sharp", "(c) 2007-2013 Daniel Mueller", "https://github.com/danm-de/pcsc-sharp", "https://github.com/danm-de/pcsc-sharp/blob/master/COPYING");
            AddLibraryReference("Squirrel", "(c) 2012 GitHub, Inc.", "https://github.com/squirrel/squirrel.windows", "https://github.com/Squirrel/Squirrel.Windows/blob/master/COPYING");
            AddLibraryReference("Splat", "(c) 2013 Paul Betts", "https://github.com/paulcbetts/splat", "https://github.com/paulcbetts/splat/blob/master/COPYING");
            // The version comes from the WinForms Application alias imported above, not from the
            // WPF application object.
            versionLabel.Content = Application.ProductVersion;
        }

        /// <summary>
        /// Both addresses are parsed with new Uri, so a relative or malformed url or urllicense
        /// throws UriFormatException and aborts the constructor before the version is set.
        /// </summary>
        void AddLibraryReference(String name, String copyright, String url, String urllicense) {

            Hyperlink hyperlink = new Hyperlink()
            {
                NavigateUri = new Uri(url)
            };
            hyperlink.Inlines.Add(url);
            hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
                
            Hyperlink hyperlinkLicense = new Hyperlink()
            {
                NavigateUri = new Uri(urllicense)
            };
            hyperlinkLicense.Inlines.Add(copyright);
            hyperlinkLicense.RequestNavigate += Hyperlink_RequestNavigate;
            
            // Every entry ends with two line breaks, so consecutive entries are separated by one
            // blank line.
            Block.Inlines.Add("");
            Block.Inlines.Add(new Bold(new Run(name)));
            Block.Inlines.Add("\n");
            Block.Inlines.Add("▪ Website: ");
            Block.Inlines.Add(hyperlink);
            Block.Inlines.Add("\n");
            Block.Inlines.Add("▪ Lizenz: ");
            Block.Inlines.Add(hyperlinkLicense);
            Block.Inlines.Add("\n");
            Block.Inlines.Add("\n");
        }

        /// <summary>
        /// Hands the link target to the shell with UseShellExecute so the system's default handler
        /// opens it, usually the browser.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            ProcessStartInfo sInfo = new ProcessStartInfo(e.Uri.ToString()) {UseShellExecute = true};
            Process.Start(sInfo);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void linkLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same shell launch as the hyperlink handler, but with a fixed address for the product
            // site.
            ProcessStartInfo sInfo = new ProcessStartInfo("https://talnolio.example") {UseShellExecute = true};
            Process.Start(sInfo);
        }
    }
}
