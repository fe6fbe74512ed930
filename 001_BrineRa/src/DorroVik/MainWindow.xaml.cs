/*
 * Main window that picks the culture for the whole application before its XAML loads, and then
 * shows the executable's file version in its title.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Reflection;
using System.Diagnostics;
using System.Globalization;

namespace DorroVik
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Detect current language
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // Only exact matches of these three names keep the user's language; for example,
            // "de-AT" or "fr-CA" fall through to en-US. The choice becomes the default for new
            // threads and is set on the resource class before InitializeComponent, so text looked
            // up while the window builds uses it.
            if (culture.Name == "de-DE" || culture.Name == "ja-JP" || culture.Name == "fr-FR")
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(culture.Name);
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture.Name);
                Cultures.Resources.Culture = new CultureInfo(culture.Name);
            }
            else  // If some English style
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
                Cultures.Resources.Culture = new CultureInfo("en-US");
            }

            // Initialize of control elements.
            InitializeComponent();

            // Here I have to show the version.
            string applicationVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            // The localized Version string is used as a format string, with the file version as
            // its single argument.
            Title = String.Format(Cultures.Resources.Version, applicationVersion);
        }
    }
}
