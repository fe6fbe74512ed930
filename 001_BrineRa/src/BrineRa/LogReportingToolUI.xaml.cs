/*
 * Hosts the log-report workflow: it reads tool settings as XML from a DorroVikCL instance, asks
 * the user for one or two zip file names, runs the report on a worker thread, and then turns the
 * action button into an exit command. Progress comes back from that worker through
 * UpdateProgressBarCallBack, which queues each update onto the UI dispatcher. The zip paths,
 * clean-up choice and close flag are fields shared by the click handler, the callback and the
 * browse handler. The browse handler opens the folder of the zip chosen in the click handler.
 * SetParent supplies the owner of the message boxes raised here.
 */
using System.Windows.Controls;
using System.Windows;

using System.Reflection;

using DorroVikClassLibrary;
using DorroVik.Cultures;
using System.Diagnostics;
using System.IO;
using System.Windows.Documents;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Windows.Threading;
using System.Xml.Linq;

namespace BrineRa
{
    public partial class LogReportingToolUI : UserControl
    {
        /// <summary>
        /// Owner for the message boxes shown by this control; it stays null until SetParent is
        /// called.
        /// </summary>
        Window m_parent = null;

        public DorroVikCL m_loggingToolCL;

        string m_zipFileName = null;
        string m_focusUndoFileszipFileName = null;
        string m_logFolderPath = null;
        bool m_cleanUpLogFolder = false;
        /// <summary>
        /// Set once a report run finishes; the next button click then shuts the application down
        /// instead of starting another run.
        /// </summary>
        bool m_closeApp = false;

        // ---------------------------------------------
        // Constructor
        // ---------------------------------------------
        public LogReportingToolUI()
        {
            InitializeComponent();

            m_loggingToolCL = new DorroVikCL();
            m_loggingToolCL.SetProgressCallbackFunction(UpdateProgressBarCallBack);

            // An empty string means there are no settings: the focus undo check box is hidden and
            // unchecked, and the log folder path is left empty. Otherwise the XML is read for the
            // FocusUndoFilesCheckBoxVisible and LogFolderPath elements, and a value of "0" in the
            // first one hides the check box.
            string toolSettings = m_loggingToolCL.GetVariousToolSettingsAsXml();
            if (toolSettings.Length > 0)
            {
                // Initiate XML parsing and collection of data.
                XElement toolSettingsData = XElement.Parse(toolSettings);

                var xElem = toolSettingsData.Element("FocusUndoFilesCheckBoxVisible");
                if (xElem.Value == "0")
                {
                    FocusUndoFiles.Visibility = Visibility.Collapsed;
                    // Zero width as well as Collapsed keeps the hidden box from taking space, and
                    // unchecking it means the click handler never asks for the second archive.
                    FocusUndoFiles.Width = 0;
                    FocusUndoFiles.IsChecked = false;
                }
                m_logFolderPath = toolSettingsData.Element("LogFolderPath").Value;
            }
            else
            {
                FocusUndoFiles.Visibility = Visibility.Collapsed;
                FocusUndoFiles.Width = 0;
                FocusUndoFiles.IsChecked = false;
                m_logFolderPath = "";
            }

            StatusTextBlock.Visibility = Visibility.Collapsed;

            m_focusUndoFileszipFileName = "";
            m_zipFileName = "";
            logReportProgressBar.Value = 0;
            m_cleanUpLogFolder = false;
        }

        public void SetParent(Window parent)
        {
            m_parent = parent;
        }

        // -----------------------------------------------------------
        // Event handling for pressing the button
        // -----------------------------------------------------------
        private async void ActionButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The cast expects the application's main window to be DorroVik.MainWindow; returning
            // here keeps a finished control from starting a new run.
            if (m_closeApp == true)
            {
                DorroVik.MainWindow main = (DorroVik.MainWindow)Application.Current.MainWindow;
                main.Close();
                Application.Current.Shutdown();
                return;
            }

            string applicationVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog getZIPFileName = new Microsoft.Win32.SaveFileDialog();
            getZIPFileName.Title = DorroVik.Cultures.Resources.ChooseFileName;
            getZIPFileName.Filter = DorroVik.Cultures.Resources.ZipFormat; // Filter files by extension
            // The default name is NMAPI_Report_, then the file version, then the local time
            // formatted as yyyyMMdd_HHmmss, which gives an 8-digit date and a 6-digit time joined
            // by an underscore.
            getZIPFileName.FileName = "NMAPI_Report_" + applicationVersion + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";

            // Show save file dialog box
            Nullable<bool> result = getZIPFileName.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                m_zipFileName = getZIPFileName.FileName;

                // The second prompt reuses the same dialog object with a new title and default
                // name. Cancelling it only shows a warning, and the report still runs with an
                // empty focus undo file name.
                if (FocusUndoFiles.IsChecked == true)
                {
                    // Configure save file dialog box
                    getZIPFileName.Title = DorroVik.Cultures.Resources.ChooseFileNameFocus;
                    getZIPFileName.Filter = DorroVik.Cultures.Resources.ZipFormat; // Filter files by extension
                    getZIPFileName.FileName = "FocusUndoFiles_" + applicationVersion + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";

                    // Show save file dialog box
                    result = getZIPFileName.ShowDialog();

                    // Process save file dialog box results
                    if (result == true)
                    {
                        m_focusUndoFileszipFileName = getZIPFileName.FileName;
                    }
                    else
                    {
                        CustomMessageBox focusFileNotArchivedInfoBox = new CustomMessageBox(DorroVik.Cultures.Resources.NoFocusFilesArchived);
                        focusFileNotArchivedInfoBox.Title = DorroVik.Cultures.Resources.WarningCaption;
                        focusFileNotArchivedInfoBox.SetImage(CustomMessageBox.statusImage.warning);
                        focusFileNotArchivedInfoBox.Owner = m_parent;
                        focusFileNotArchivedInfoBox.ShowDialog();
                    }
                }

                InstructionsTextBlock.Visibility = Visibility.Hidden;
                CleanUpCheckBox.Visibility = Visibility.Collapsed;
                CleanUpText.Visibility = Visibility.Collapsed;
                StatusTextBlock.Visibility = System.Windows.Visibility.Visible;
                // The choice is read into the field here because that field, not the check box, is
                // what gets passed to the worker.
                m_cleanUpLogFolder = CleanUpCheckBox.IsChecked == true;
                m_loggingToolCL.SetProgressCallbackFunction(UpdateProgressBarCallBack);

                // Have to run this in a seperate thread.
                // If we do not, then this main is using the processor resource in a way 
                //  that the UpdateProgressBarCallBack function cannot receive the progress information.
                bool result1 = true;
                string errorString = "";

                // The worker reports its outcome through the two ref locals, which are read only
                // after the await resumes on the UI thread. A false result shows an error box with
                // the returned error text appended to the localized message.
                await Task.Run(() => RunLoggingToolAsync.LogReportingStarted(m_loggingToolCL,
                    m_focusUndoFileszipFileName,
                    m_cleanUpLogFolder,
                    m_zipFileName,
                    ref errorString,
                    ref result1));
                if (result1 == false)
                {
                    CustomMessageBox logReportErrorInfoBox =
                        new CustomMessageBox(DorroVik.Cultures.Resources.LogReportErrorOccurred + errorString);
                    logReportErrorInfoBox.Title = DorroVik.Cultures.Resources.WarningCaption;
                    logReportErrorInfoBox.SetImage(CustomMessageBox.statusImage.error);
                    logReportErrorInfoBox.Owner = m_parent;
                    logReportErrorInfoBox.ShowDialog();
                }

                // These lines run whether or not the report failed, so after any completed run the
                // button reads Close and the next click exits.
                InstructionsTextBlock.Visibility = Visibility.Visible;
                InstructionsTextBlock.FontStyle = FontStyles.Normal;
                ActionButton.IsEnabled = true;
                ActionButton.Content = "Close";
                m_closeApp = true;     
            }
        }

        // -----------------------------------------------------------
        // Discribe the method to call back progress bar.
        // -----------------------------------------------------------
        public void UpdateProgressBarCallBack(string progressMessage, int progress)
        {
            // this function is called back in threaded way from outside.
            // progress bar is under the manager of dispatcher, so this control is only possible with progress bar.

            string statusMsg = progressMessage;
            int progressInPercent = progress;

            // The message also goes to the console. The UI changes below are queued with
            // BeginInvoke because this method is called on the worker thread, and WPF controls may
            // only be touched from their dispatcher's thread.
            Console.WriteLine(statusMsg);
            // below is dispatcher operation.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                // Each update first marks the control as busy. An empty message leaves the
                // previous status text in place.
                CleanUpCheckBox.IsEnabled = false;
                ActionButton.IsEnabled = false;
                ActionButton.Content = DorroVik.Cultures.Resources.Busy;
                if (statusMsg.Length != 0)
                {
                    StatusTextBlock.Text = statusMsg;
                }
                logReportProgressBar.Value = progressInPercent;

                // A value of 0 re-enables the button as Start. A value of 100 turns it into Exit
                // and switches the instructions to the archive location, showing only the zip's
                // file name without its folder. For example, a value of 50 leaves the button
                // disabled and reading Busy.
                if (progressInPercent == 0)
                {
                    CleanUpCheckBox.IsEnabled = true;
                    ActionButton.IsEnabled = true;
                    ActionButton.Content = "Start";
                }
                if (progressInPercent == 100)
                {
                    CleanUpCheckBox.IsEnabled = true;
                    ActionButton.IsEnabled = true;
                    ActionButton.Content = "Exit";
                    InstructionsTextBlock.Text = "Open the archive location: ";
                    FileNameTextBlock.Text = new FileInfo(m_zipFileName).Name;
                    CleanUpCheckBox.IsEnabled = false;
                    CleanUpText.IsEnabled = false;
                }
            }));
        }

        private void BrowseToFile_Click(object sender, RoutedEventArgs e)
        {
            // Opens Explorer on the folder that holds the report zip; the path is quoted so a
            // folder name with spaces stays one argument.
            ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe", "\"" + Path.GetDirectoryName(m_zipFileName) + "\"");

            // When running as administrator, the launch goes through the shell with the runas
            // verb, and ErrorDialog lets the shell show its own error dialog if Explorer cannot
            // start.
            if (IsAdministrator() == true)
            {
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
                startInfo.ErrorDialog = true;
            }
            Process.Start(startInfo);
        }

        public static bool IsAdministrator()
        {
            // The identity is disposed after the check; the result is true only when the current
            // token is in the built-in Administrators role.
            using (WindowsIdentity current = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(current);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
