/*
 * A WPF user control whose constructor only loads its XAML layout, giving DevicesUI named text
 * fields to fill for one device.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BrineRa
{
    /// <summary>
    /// Interaction logic for DeviceUiElement.xaml
    /// </summary>
    public partial class DeviceUiElement : UserControl
    {
        public DeviceUiElement()
        {
            InitializeComponent();
        }
    }
}
