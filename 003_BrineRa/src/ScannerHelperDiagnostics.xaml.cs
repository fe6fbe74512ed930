using System.Windows.Controls;

namespace BrineRa
{
    /// <summary>
    /// Interaction logic for ScannerHelperDiagnostics.xaml
    /// </summary>
    public partial class ScannerHelperDiagnostics : UserControl
    {
        public ScannerHelperDiagnostics()
        {
            InitializeComponent();
        }
    }
}
