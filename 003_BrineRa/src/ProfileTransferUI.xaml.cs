using Microsoft.Win32;
using NMProfileTransferToolClassLibrary;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrineRa
{
    /// <summary>
    /// Interaction logic for ProfileTransferUI.xaml
    /// </summary>
    public partial class ProfileTransferUI : UserControl
    {
        private Window m_parent = null; // The parent window that should own any new dialog that is spawned

        public ProfileTransferUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set the value of the parent window object.
        /// </summary>
        /// <param name="parent">The parent window that should own any new dialog that is spawned.</param>
        public void SetParent(Window parent) { m_parent = parent; }

        /// <summary>
        /// Export button callback.
        /// </summary>
        /// <param name="sender">The object (button) that sent a click event.</param>
        /// <param name="e">The event information.</param>
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();

            fileDialog.Filter = "Zip Files (*.zip)| *.zip";
            // The default name carries a timestamp down to the second, so exports made in
            // different seconds get distinct names.
            fileDialog.FileName = "NMAPI_DynamicSettings_r58208_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";
            // ShowDialog returns a nullable bool; only an explicit true proceeds, so cancelling or
            // closing the dialog does nothing.
            if (fileDialog.ShowDialog() == true)
            {
                // The chosen path is shown before the export runs, so it stays visible whatever
                // the outcome.
                ExportPath.Text = fileDialog.FileName;

				CustomMessageBox msg = new CustomMessageBox("");
				if (string.IsNullOrEmpty(fileDialog.FileName))
				{
					msg.SetText("There is no path to work with!");
					msg.SetImage(CustomMessageBox.statusImage.warning);
				}
				else
				{
					if (NMProfileTransferToolCL.OnExportDynamicSettings(fileDialog.FileName))
					{
						msg.SetText("The export succeeded!");
						msg.SetImage(CustomMessageBox.statusImage.ok);
					}
					else
					{
						msg.SetText("Something went wrong with the export...");
						msg.SetImage(CustomMessageBox.statusImage.error);
					}
				}

				// The result box appears only after SetParent has supplied an owner window;
				// without one the outcome is not shown.
				if (m_parent != null)
				{
					msg.Owner = m_parent;
					msg.ShowDialog();
				}
			}
        }

        /// <summary>
        /// Import button callback.
        /// </summary>
        /// <param name="sender">The object (button) that sent a click event.</param>
        /// <param name="e">The event information.</param>
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.Filter = "Zip Files (*.zip)| *.zip";
            if (fileDialog.ShowDialog() == true)
            {
                ImportPath.Text = fileDialog.FileName;
				
				CustomMessageBox msg = new CustomMessageBox("");
				if (string.IsNullOrEmpty(fileDialog.FileName))
				{
					msg.SetText("There is no path to work with!");
					msg.SetImage(CustomMessageBox.statusImage.warning);
				}

				// The import reports success by returning an empty result; any non-empty result is
				// the error text, shown as a failure.
				string result = NMProfileTransferToolCL.OnImportDynamicSettings(fileDialog.FileName);
				if (result.Length == 0)
				{
					msg.SetText("The import succeeded!");
					msg.SetImage(CustomMessageBox.statusImage.ok);
				}
				else
				{
					msg.SetText(result);
					msg.SetImage(CustomMessageBox.statusImage.error);
				}

				if (m_parent != null)
				{
					msg.Owner = m_parent;
					msg.ShowDialog();
				}
			}
        }
    }
}
