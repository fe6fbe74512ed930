/*
 * Rebuilds a three-column grid of device cards on the UI thread each time a device list is passed
 * in. Each device that is not a proxy client gets its own row in column 0. A device flagged as a
 * proxy also gets a scanner-power checkbox panel beside it in column 1. Proxy clients go in column
 * 2, on the row of the device with the same IP address when that device came earlier in the list.
 * Columns, rows and children are cleared on every call, so each update replaces the whole view.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace BrineRa
{
    /// <summary>
    /// Interaction logic for DevicesUI.xaml
    /// </summary>
    public partial class DevicesUI : UserControl
    {
        public DevicesUI()
        {
            
            InitializeComponent();
        }

        public void UpdateDevicesInfo(IEnumerable<DeviceAvailableInfoStruct> lstDeviceStruct)
        {
            // Captured by the queued delegate, this is the index of the next row to hand out.
            var maxRows = 0;
            // BeginInvoke queues the rebuild on the UI thread and returns at once, so the sequence
            // is only enumerated when the delegate runs.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {

                DevicesUiGrid.ColumnDefinitions.Clear();
                DevicesUiGrid.RowDefinitions.Clear();
                DevicesUiGrid.Children.Clear();

                // The three columns hold the device card, the proxy options panel and the client
                // card.
                for (var i = 0; i < 3; i++)
                {
                    var devcol = new ColumnDefinition();
                    DevicesUiGrid.ColumnDefinitions.Add(devcol);
                }

                // Only devices that are not proxy clients get a row, so clients must share a row
                // with another device.
                for (var i = 0; i < lstDeviceStruct.Count(); i++)
                {
                    if (lstDeviceStruct.ElementAt(i).m_isProxyClient != 1)
                    {
                        var row = new RowDefinition();
                        DevicesUiGrid.RowDefinitions.Add(row);    
                    }
                }

                var map = new Dictionary<string, int>();

                foreach (var item in lstDeviceStruct)
                {
                    var deviceelement = new DeviceUiElement();

                    // Row owners lean right in column 0 and clients lean left in column 2, so both
                    // face the middle column.
                    if (item.m_isProxyClient != 1)
                    {
                        deviceelement.HorizontalAlignment = HorizontalAlignment.Right;
                    }
                    else
                    {
                        deviceelement.HorizontalAlignment = HorizontalAlignment.Left;
                    }

                    deviceelement.DeviceType.Text = item.m_deviceType;
                    deviceelement.DeviceType.FontWeight = FontWeights.Bold;
                    deviceelement.IP.Text = "IpAddress: " + item.m_ipaddress;
                    deviceelement.SN.Text = "SN: " + item.m_serialNumber;
                    deviceelement.FW.Text = "FW: " + item.m_firmwareVersion;
                    deviceelement.HW.Text = "HW: " + item.m_hardwareVersion;
                    // A state of 1 shows "In use", and any other value shows "Idle".
                    deviceelement.Status.Text = item.m_deviceState == 1 ? "Status: In use" : "Status: Idle";
                    DevicesUiGrid.Children.Add(deviceelement);

                    
                    if (item.m_isProxyClient != 1)
                    {

                        if (item.m_ipaddress != "127.0.0.1")
                        {
                            map.Add(item.m_ipaddress, maxRows);
                        }
                       
                        Grid.SetRow(deviceelement, maxRows);
                        Grid.SetColumn(deviceelement, 0);


                        if (item.m_isProxy == 1)
                        {
                            var proxyStackPanel = new StackPanel();
                            proxyStackPanel.Orientation = Orientation.Vertical;
                            proxyStackPanel.VerticalAlignment = VerticalAlignment.Center;
                            var separator = new Separator();
                            var proxyOptions = new StackPanel();
                            proxyOptions.Orientation = Orientation.Horizontal;
                            var checkbox = new CheckBox();
                            var textblock = new TextBlock();
                            textblock.Text = "SCANNER POWER";
                            proxyOptions.Children.Add(checkbox);
                            proxyOptions.Children.Add(textblock);
                            proxyStackPanel.Children.Add(separator);
                            proxyStackPanel.Children.Add(proxyOptions);

                            DevicesUiGrid.Children.Add(proxyStackPanel);

                            Grid.SetRow(proxyStackPanel, maxRows);
                            Grid.SetColumn(proxyStackPanel, 1);
                        }

                        // Advances only for a device that owns a row, so each later proxy gets the
                        // next row whatever clients came between.
                        maxRows++;
                    }
                    else 
                    {
                        if (map.ContainsKey(item.m_ipaddress))
                        {
                            Grid.SetRow(deviceelement, map[item.m_ipaddress]);
                        }
                        else
                        {
                            // A client with no earlier match takes the row index the next
                            // row-owning device would get.
                            Grid.SetRow(deviceelement, maxRows);
                        }
                        
                        Grid.SetColumn(deviceelement, 2);
                    }
                }
                
            }));
        }
    
    }
}
