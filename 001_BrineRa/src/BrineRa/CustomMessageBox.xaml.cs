/*
 * Modal dialog that shows one message with an optional status icon. The constructor sets the text
 * and hides the image, so a box built without a SetImage call shows text only. SetImage makes the
 * image visible and fills it with a system icon converted to a WPF bitmap. SetText can replace the
 * message after construction, and the OK button closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BrineRa
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// The three values select which system icon SetImage shows; a value outside them leaves
        /// the image visible with whatever source it already had.
        /// </summary>
        public enum statusImage { ok, warning, error };

        public CustomMessageBox(string customMessage)
        {
            InitializeComponent();
            CustomMessageTextBlock.Text = customMessage;
            Image_MessageBox.Visibility = Visibility.Collapsed;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        public void SetText(string customMessage)
        {
            CustomMessageTextBlock.Text = customMessage;
        }

        public void SetImage(statusImage image)
        {
            Image_MessageBox.Visibility = Visibility.Visible;

            switch (image)
            {
                case statusImage.ok:
                    {
                        // Int32Rect.Empty converts the whole icon, and the empty size options keep
                        // the icon at its native size.
                        var hIcon = System.Drawing.SystemIcons.Information.Handle;

                        Image_MessageBox.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(hIcon,
                            System.Windows.Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        break;
                    }
                case statusImage.warning:
                    {
                        var hIcon = System.Drawing.SystemIcons.Warning.Handle;

                        Image_MessageBox.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(hIcon,
                            System.Windows.Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        break;
                    }
                case statusImage.error:
                    {
                        var hIcon = System.Drawing.SystemIcons.Error.Handle;

                        Image_MessageBox.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(hIcon,
                            System.Windows.Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        break;
                    }
            }
        }
    }
}
