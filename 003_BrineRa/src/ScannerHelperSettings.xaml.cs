/*
 * Keeps the two DDS check boxes in step with DWORD values under a current-user registry key. The
 * constructor reads both values once through UpdateCheckBoxes, and each check box's changed
 * handler writes its new state back as 1 or 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;


namespace BrineRa
{
  /// <summary>
  /// Interaction logic for ScannerHelperSettings.xaml
  /// </summary>
  public partial class ScannerHelperSettings : UserControl
  {
    private bool GetBooleanRegistryKeyValue(string subKey, string key)
    {
      // CreateSubKey opens the key or creates it if absent, so even reading leaves the key in
      // place.
      RegistryKey rk = Registry.CurrentUser.CreateSubKey(subKey);
      // This default is what GetValue returns when the value is missing, so an unset value reads
      // as true.
      Int64? value = 1;
      object o = rk.GetValue(key, value);
      rk.Close();
      if (o != null)
      {
        value = Convert.ToInt64(o);
        if (value != null)
        {
          // Only a stored 1 counts as true; 0 or any other number, such as 2, gives false.
          return (value == 1 ? true : false);
        }
      }
      return false;
    }

    private void SetBooleanRegistryKeyValue(string subKey, string key, bool value)
    {
      RegistryKey rk = Registry.CurrentUser.CreateSubKey(subKey);
      string stringValue = (value == true ? "1" : "0");
      // With DWord as the kind, the string "1" or "0" is converted and stored as the number.
      rk.SetValue(key, stringValue, RegistryValueKind.DWord);
      rk.Close();
    }


    public ScannerHelperSettings()
    {
      InitializeComponent();
      UpdateCheckBoxes();
    }

    public void UpdateCheckBoxes()
        {
      DisplayDdsEvents.IsChecked = GetBooleanRegistryKeyValue(@"SOFTWARE\Bellerio\NMTray\DDS", "ShowEvents");
      DisplayDdsErrors.IsChecked = GetBooleanRegistryKeyValue(@"SOFTWARE\Bellerio\NMTray\DDS", "ShowErrors");
    }
    
    private void checkBox_DdsEvents_changed(object sender, RoutedEventArgs e)
    {
      bool value = (DisplayDdsEvents.IsChecked == true ? true : false);
      SetBooleanRegistryKeyValue(@"SOFTWARE\Bellerio\NMTray\DDS", "ShowEvents", value);
    }

    private void checkBox_DdsErrors_changed(object sender, RoutedEventArgs e)
    {
      bool value = (DisplayDdsErrors.IsChecked == true ? true : false);
      SetBooleanRegistryKeyValue(@"SOFTWARE\Bellerio\NMTray\DDS", "ShowErrors", value);
    }
    
  } // end: public partial class ScannerHelperSettings : UserControl
} // end: namespace BrineRa
