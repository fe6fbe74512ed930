/*
 * Runs the app as a tray application. A hidden main window sits behind a NotifyIcon whose context
 * menu is built from the device list XML that NMApiWrapper returns. The culture, the API wrapper
 * and two registry-backed display flags must be set up before CreatePopupMenu first runs, because
 * the menu reads all of them. The menu is rebuilt whenever a flag is toggled or a device-change
 * callback arrives. Closing the window only hides it unless Exit set m_finalClose first; only then
 * are the wrapper and icon cleaned up.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml.Linq;
using WindowsFormsDialog = System.Windows.Forms.MessageBox;
using System.Windows.Shell;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;


namespace BrineRa
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set only by OnExit; Window_Closing uses it to tell a real exit from the close button,
        /// which merely hides the window.
        /// </summary>
        private bool m_finalClose = false;
        private System.Windows.Forms.NotifyIcon m_nIcon;
        public NMApiWrapper m_apiWrapper;
         /// <summary>
         /// Gates both balloon tips, the device-change one and the still-running notice; it is also
         /// shown as the ShowEvents check state.
         /// </summary>
         private bool m_displayEvents;
         private bool m_displayErrors;

         /// <summary>
         /// Opens or creates the key under HKCU and reads the value with a default of 1. A missing
         /// value therefore counts as true, a stored 1 as true, and any other number (0, 2) as
         /// false.
         /// </summary>
         private bool GetBooleanRegistryKeyValue(string subKey, string key)
         {
             RegistryKey rKey;
             rKey = Registry.CurrentUser.CreateSubKey(subKey);
             long? res = 1;
             Object keyValue = rKey.GetValue(key, res);
             rKey.Close();
             if (keyValue != null)
             {
                 res = Convert.ToInt64(keyValue);
                 if (res.HasValue)
                 {
                     return (res == 1);
                 }
             }

             return false;
         }

         /// <summary>
         /// Writes 1 or 0 as a DWORD under HKCU, creating the key if needed, so
         /// GetBooleanRegistryKeyValue reads it back through Convert.ToInt64.
         /// </summary>
         private void SetBooleanRegistryKeyValue(string subKey, string key, bool value)
         {

             RegistryKey rKey;
             rKey = Registry.CurrentUser.CreateSubKey(subKey);
             rKey.SetValue(key, value ? "1" : "0", RegistryValueKind.DWord);
             rKey.Close();
         }
        public MainWindow()
        {
            //get active culture 
            CultureInfo culture = CultureInfo.CurrentUICulture;

            // Only these three UI cultures are kept; any other, even a related one such as
            // "de-AT", falls back to en-US for the thread defaults and the resource culture.
            switch (culture.Name)
            {
                case "de-DE":
                case "ja-JP":
                case "fr-FR":
                    CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(culture.Name);
                    CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture.Name);
                    DorroVik.Cultures.Resources.Culture = new CultureInfo(culture.Name);

                    break;

                default:
                    CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
                    CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
                    DorroVik.Cultures.Resources.Culture = new CultureInfo("en-US");

                    break;
            }

            InitializeComponent();
            // Must exist before CreatePopupMenu, which asks the wrapper for the device XML; the
            // wrapper gets this window, presumably for callbacks such as
            // ShowDeviceChangePopUpCallBack.
            m_apiWrapper = new NMApiWrapper(this);
            
            m_displayEvents = true;
            m_displayErrors = true;

           
            // Both flags are loaded before the menu is built, since the menu copies them into its
            // check marks.
            m_displayEvents = GetBooleanRegistryKeyValue(@"SOFTWARE\Bellerio\NMTray\DDS", "ShowEvents");
            m_displayErrors = GetBooleanRegistryKeyValue(@"SOFTWARE\Bellerio\NMTray\DDS", "ShowErrors");
            
            m_nIcon = new System.Windows.Forms.NotifyIcon();
            m_nIcon.Icon = Properties.Resources.BrineRaIcon;
            m_nIcon.Visible = true;
            // The initial menu already contains one submenu per device found at startup.
            m_nIcon.ContextMenu = CreatePopupMenu();
            m_nIcon.Click += new EventHandler(nIcon_leftClick);
            m_nIcon.DoubleClick += new EventHandler(ShowDialog);
            
            // The window starts hidden and minimized, so at first only the tray icon is visible.
            Visibility = Visibility.Hidden;
            WindowState = WindowState.Minimized;
       }
        private void nIcon_leftClick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Builds the menu in this order: show/hide, a separator, one submenu per device, a
        /// separator, the two display toggles, a separator, and Exit. It also hands the parsed
        /// devices to DevicesUIObject.
        /// </summary>
        private System.Windows.Forms.ContextMenu CreatePopupMenu()
        {


           System.Windows.Forms.ContextMenu m = new System.Windows.Forms.ContextMenu();
            m.MenuItems.Add(new System.Windows.Forms.MenuItem("NM Scanner Helper", new EventHandler(ShowDialog)));
            m.MenuItems.Add("-");

            // Each AvailableDevice element must contain every named child. A missing one makes
            // .Value throw on null, and non-numeric state or proxy text makes Convert.ToInt64
            // throw. The query is deferred, so each enumeration below projects the elements again.
            IEnumerable<DeviceAvailableInfoStruct> myDevices = XElement.Parse(m_apiWrapper.GetAvailableDeviceListAsXml()).Elements("AvailableDevice").Select(d => new DeviceAvailableInfoStruct { m_ipaddress = d.Element("IpAddress").Value, m_deviceType = d.Element("DeviceType").Value, m_serialNumber = d.Element("SerialNumber").Value, m_firmwareVersion = d.Element("FirmwareVersion").Value, m_hardwareVersion = d.Element("HardwareVersion").Value, m_deviceState = Convert.ToInt64(d.Element("DeviceState").Value), m_isProxy = Convert.ToInt64(d.Element("IsProxy").Value), m_isProxyClient = Convert.ToInt64(d.Element("IsProxyClient").Value) });

            DevicesUIObject.UpdateDevicesInfo(myDevices);
            
            
            foreach (var myDevice in myDevices)
	        {

                // The top-level item shows only the type; the version and address details sit in
                // its submenu.
                System.Windows.Forms.MenuItem thisDeviceMenuItem = new System.Windows.Forms.MenuItem("DeviceType: " + myDevice.m_deviceType);
                m.MenuItems.Add(thisDeviceMenuItem);

                System.Windows.Forms.MenuItem thisFirmwareVersionMenuItem = new System.Windows.Forms.MenuItem("FirmwareVersion: " + myDevice.m_firmwareVersion);
                thisDeviceMenuItem.MenuItems.Add(thisFirmwareVersionMenuItem);
                
                System.Windows.Forms.MenuItem thisHardwareVersionMenuItem = new System.Windows.Forms.MenuItem("HardwareVersion: " + myDevice.m_hardwareVersion);
                thisDeviceMenuItem.MenuItems.Add(thisHardwareVersionMenuItem);

                System.Windows.Forms.MenuItem thisIpAddressMenuItem = new System.Windows.Forms.MenuItem("IpAddress: " + myDevice.m_ipaddress);
                thisDeviceMenuItem.MenuItems.Add(thisIpAddressMenuItem);

                System.Windows.Forms.MenuItem thisScannerPowerMenuItem = new System.Windows.Forms.MenuItem("ScannerPower " + myDevice.m_ipaddress);
                thisDeviceMenuItem.MenuItems.Add(thisScannerPowerMenuItem);
		 
	        }


            m.MenuItems.Add("-");
            System.Windows.Forms.MenuItem miShowEvents = new System.Windows.Forms.MenuItem("ShowEvents", new EventHandler(ToggleEventsDisplay));
            // Check states are fixed when the menu is built, which is why each toggle rebuilds the
            // whole menu.
            miShowEvents.Checked = m_displayEvents;
            m.MenuItems.Add(miShowEvents);

            System.Windows.Forms.MenuItem miShowErrors = new System.Windows.Forms.MenuItem("ShowErrors", new EventHandler(ToggleErrorsDisplay));
            miShowErrors.Checked = m_displayErrors;
            m.MenuItems.Add(miShowErrors);


            m.MenuItems.Add("-");
            m.MenuItems.Add(new System.Windows.Forms.MenuItem("E&xit", new EventHandler(OnExit)));

            return m;
           
        }

        /// <summary>
        /// Shared by the tray double-click and the first menu item; it flips between visible/normal
        /// and hidden/minimized.
        /// </summary>
        private void ShowDialog(object sender, EventArgs eventArgs)
        {
            if (Visibility != Visibility.Visible)
            {
                Visibility = Visibility.Visible;
                WindowState = WindowState.Normal;

            }
            else
            {
                Visibility = Visibility.Hidden;
                WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Setting the flag before Close lets Window_Closing take the cleanup path instead of
        /// cancelling.
        /// </summary>
        private void OnExit(object Sender, EventArgs e)
        {
            m_finalClose = true;
            this.Close();
        }

        /// <summary>
        /// Flips the flag, saves it, and rebuilds the menu so its check mark matches. The settings
        /// tab's checkboxes are refreshed only if that tab is showing.
        /// </summary>
        private void ToggleEventsDisplay(object Sender, EventArgs e)
        {
            m_displayEvents = !m_displayEvents;
            SetBooleanRegistryKeyValue(@"SOFTWARE\Bellerio\NMTray\DDS", "ShowEvents",m_displayEvents);
            m_nIcon.ContextMenu = CreatePopupMenu();

            if (ScannerHelperSettings.IsSelected)
            {
                ScannerHelperSettingsObject.UpdateCheckBoxes();
            }
        }

        private void ToggleErrorsDisplay(object Sender, EventArgs e)
        {
            m_displayErrors = !m_displayErrors;
            SetBooleanRegistryKeyValue(@"SOFTWARE\Bellerio\NMTray\DDS", "ShowErrors", m_displayErrors);
            m_nIcon.ContextMenu = CreatePopupMenu();
            if (ScannerHelperSettings.IsSelected)
            {
                ScannerHelperSettingsObject.UpdateCheckBoxes();
            }
        }

        /// <summary>
        /// Rebuilding the menu picks up the current device list. When event display is on, the raw
        /// XML text is shown in a five-second balloon titled with the entry assembly name.
        /// </summary>
        public void ShowDeviceChangePopUpCallBack(string dataAsXml)
        {
            m_nIcon.ContextMenu = CreatePopupMenu();
            if ((m_nIcon != null) && (m_displayEvents))
            {

                m_nIcon.ShowBalloonTip(5000, Assembly.GetEntryAssembly().GetName().Name, dataAsXml, System.Windows.Forms.ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// Each tab's control gets this window as its parent only when its tab is selected. The
        /// settings tab re-reads its checkboxes so they match toggles made from the tray.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (ProfilesTransfer.IsSelected)
            {
                ProfileTransferUIObject.SetParent(this);
            }
            if (LogReportingTool.IsSelected)
            {
                LogReportingToolObject.SetParent(this);
            }

            if (ScannerHelperSettings.IsSelected)
            {
                ScannerHelperSettingsObject.UpdateCheckBoxes();
            }
        }

        /// <summary>
        /// The placement is saved on every close attempt, including one that only hides the window,
        /// so the last position survives a later real exit.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {

            // Save Main Window Placement
            Properties.Settings.Default.MainWindowPlacement = WindowPlacementExample.WindowPlacement.GetPlacement(new WindowInteropHelper(this).Handle);

                Properties.Settings.Default.Save();

            if (m_finalClose)
            {
                // Hiding and disposing the icon on a real exit stops it from lingering in the
                // notification area.
                m_apiWrapper.CleanUpPointers();
                m_nIcon.Visible = false;
                m_nIcon.Icon = null;
                m_nIcon.Dispose();
            }
            else
            {
                // Cancelling turns the close button into hide-to-tray; the process keeps running
                // and the tray menu stays usable.
                e.Cancel = true;
                Visibility = Visibility.Hidden;
                //notify user if minimized to tray
                if ((m_nIcon != null) && (m_displayEvents))
                {
                    m_nIcon.ShowBalloonTip(5000, Assembly.GetEntryAssembly().GetName().Name, "BrineRa is still running...", System.Windows.Forms.ToolTipIcon.Info);
                }
            }

        }

        /// <summary>
        /// Placement is restored here because the native window handle exists from this point on.
        /// If restoring fails, the user gets a warning and the window keeps its default position.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            try
            {             // Restore the window position from settings
                WindowPlacementExample.WindowPlacement.SetPlacement(new WindowInteropHelper(this).Handle, Properties.Settings.Default.MainWindowPlacement);
            }
            catch (Exception ex)
            {
                MessageBox.Show("A ArgumentException exception just occurred:" + ex.Message, "ArgumentException",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }


        private void OnScannerPower(object Sender, EventArgs e)
        {
           
        }

        private void OnShowDdsEvents(object Sender, EventArgs e)
        {
        }

        private void OnShowDdsErrors(object Sender, EventArgs e)
        {
        }

        private void DdsRestartDdsPlugins(object Sender, EventArgs e)
        {
         }


        private void DdsRestartFailingDdsPlugins(object Sender, EventArgs e)
        {
   
        }

        private void ScannerHelperSettings_GotFocus(object sender, RoutedEventArgs e)
        {
            
        }

     }
}
