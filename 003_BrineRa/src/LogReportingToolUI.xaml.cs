using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using DorroVikClassLibrary;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.IO;
using System.Security.Principal;

namespace BrineRa
{
  /// <summary>
  /// Interaction logic for LogReportingToolUI.xaml
  /// </summary>
  public partial class LogReportingToolUI : UserControl
  {
    Window m_parent;
    public DorroVikCL m_loggingToolCL;
    private string m_zipFileName;
    private string m_focusUndoFileszipFileName;
    private string m_logFolderPath;
    private bool m_cleanUpLogFolder;

    public LogReportingToolUI()
    {
      this.InitializeComponent();

      m_loggingToolCL = new DorroVikCL();
      m_loggingToolCL.SetProgressCallbackFunction(UpdateProgressBarCallback);

      string xmlAsString = m_loggingToolCL.GetVariousToolSettingsAsXml();
      if (xmlAsString.Length > 0)
      {
        // When the settings XML is present it must contain both the FocusUndoFilesCheckBoxVisible
        // and LogFolderPath elements, or Element(...) returns null and .Value throws during
        // construction.
        XElement reportSettingsAsXElement = XElement.Parse(xmlAsString);

        // Any value other than "0" leaves the Focus undo files checkbox visible; hiding it also
        // unchecks it so no second archive is requested.
        if (reportSettingsAsXElement.Element("FocusUndoFilesCheckBoxVisible").Value == "0")
        {
          FocusUndoFiles.Visibility = System.Windows.Visibility.Hidden;
          FocusUndoFiles.Width = 0;
          FocusUndoFiles.IsChecked = false;
        }

        m_logFolderPath = reportSettingsAsXElement.Element("LogFolderPath").Value;        
      }
      else
      {
        // With no settings XML the Focus undo option is always hidden and unchecked, and the log
        // folder path stays empty.
        FocusUndoFiles.Visibility = System.Windows.Visibility.Hidden;
        FocusUndoFiles.Width = 0;
        FocusUndoFiles.IsChecked = false;
        m_logFolderPath = "";
      }

      m_focusUndoFileszipFileName = "";
      m_zipFileName = "";
      logReportProgressBar.Value = 0;
      m_cleanUpLogFolder = false;
    }

    public void SetParent(Window parent)
    {
      m_parent = parent;
    }

    /// <summary>
    /// async void is used because this is a UI event handler; the archiving work runs on a pool
    /// thread while the dispatcher stays free to show progress.
    /// </summary>
    private async void ActionButton_Click(object sender, RoutedEventArgs e)
    {
      // get the version number (same as for application) 
      string fileVersionNumber = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;

      // define the archive' file name
      SaveFileDialog saveFileDialog = new SaveFileDialog();
      saveFileDialog.Title = "Choose a file name for the log report";
      saveFileDialog.Filter = "Zip Files (*.zip)| *.zip";
      saveFileDialog.FileName = "NMAPI_Report_" + fileVersionNumber + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";

      // ShowDialog returns a nullable bool, so comparing with true treats both false and null as
      // cancel and nothing is started.
      Nullable<bool> dialogStatus = saveFileDialog.ShowDialog();
      if (dialogStatus == true)
      {        
        // keep a local copy of the zip file name (used for others methods)
        m_zipFileName = saveFileDialog.FileName;

        // keep a local copy of the Focus undo files archive name (used for others methods)
        m_focusUndoFileszipFileName = "";
        if(FocusUndoFiles.IsChecked == true)
        {
          saveFileDialog.Title = "Choose a file name for the Focus undo files archive";
          saveFileDialog.Filter = "Zip Files (*.zip)| *.zip";
          saveFileDialog.FileName = "FocusUndoFiles_" + fileVersionNumber + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";
          // The same dialog object is reused for the second archive; cancelling it only skips the
          // undo files, and the main report still runs.
          dialogStatus = saveFileDialog.ShowDialog();
          if (dialogStatus == true)
          {        
              m_focusUndoFileszipFileName = saveFileDialog.FileName;
          }
        else
          {
            CustomMessageBox messageBoxObj = new CustomMessageBox("Focus undo files: action canceled");
            messageBoxObj.SetText("No Focus undo files will be archived.\nThe main log reporting will now proceed.");
            messageBoxObj.SetImage(CustomMessageBox.statusImage.warning);
            messageBoxObj.Owner = m_parent;
            messageBoxObj.ShowDialog();
          }
        }

        // get the cleanup parameter if necessary
        m_cleanUpLogFolder = (CleanUpCheckBox.IsChecked == true);

        // attach the UI callback
        m_loggingToolCL.SetProgressCallbackFunction(UpdateProgressBarCallback);

        bool success = true;
        string errorAsString = "";

        // The ref arguments are captured by the lambda, so success and errorAsString hold their
        // final values only after the await completes.
        await Task.Run(() =>
        {          
          RunLoggingToolAsync.LogReportingStarted(m_loggingToolCL, m_focusUndoFileszipFileName, m_cleanUpLogFolder, m_zipFileName, ref errorAsString, ref success);
        });

        // handle log reporting report back
        if (success == false)
        {
          CustomMessageBox messageBoxObj = new CustomMessageBox("Creating the log not a success");
          messageBoxObj.SetText("Creating the log not a success:\r\r" + errorAsString);
          messageBoxObj.SetImage(CustomMessageBox.statusImage.error);
          messageBoxObj.Owner = m_parent;
          messageBoxObj.ShowDialog();
        }

        // ensure the control and action buttons are available again
        CleanUpCheckBox.IsEnabled = true;
        ActionButton.IsEnabled = true;
        ActionButton.Content = "Start";

      }
    }

    /// <summary>
    /// May be called from the worker thread; all control access is marshalled through the
    /// dispatcher.
    /// </summary>
    public void UpdateProgressBarCallback(string progressMessage, int progress)
    {
      // reset message and progress values
      var statusMsg = progressMessage;
      var progressInPercent = (int)progress;

      // update status bar  
      Console.WriteLine(statusMsg);
      // BeginInvoke queues the update without blocking the caller, so several updates can be
      // pending and are applied in order.
      this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
      {
        // ensure the control and action buttons are not available during the logging process
        CleanUpCheckBox.IsEnabled = false;
        ActionButton.IsEnabled = false;
        ActionButton.Content = "Busy...";

        if(statusMsg.Length > 0)
        {
          StatusTextBlock.Text = statusMsg;
        }
        
        logReportProgressBar.Value = progressInPercent;

        // ensure the action button is now available for the "user action phase"
        if (progressInPercent == 0)
        {
          CleanUpCheckBox.IsEnabled = true;
          ActionButton.IsEnabled = true;
          ActionButton.Content = "Start";
        }

        // ensure the action button is now available for the "user action phase" and disable the cleanup checkbox
        if (progressInPercent == 100)
        {
          CleanUpCheckBox.IsEnabled = true;
          ActionButton.IsEnabled = true;
          ActionButton.Content = "Exit";
          InstructionsTextBlock.Text = "Click on the archive's name to access it: ";
          // m_zipFileName was set before the task started, so it is not empty when 100 is reached
          // through the Start path.
          FileNameTextBlock.Text = new FileInfo(m_zipFileName).Name;

          CleanUpCheckBox.IsEnabled = false;
          CleanUpText.IsEnabled = false;
        }

      }));  // end: this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>

    } // end: public void UpdateProgressBarCallback(string progressMessage, int progress)

    private void BrowseToFile_Click(object sender, RoutedEventArgs e)
    {
      ProcessStartInfo startInfo = new ProcessStartInfo("explorer.exe", System.IO.Path.GetDirectoryName(m_zipFileName));
      // Administrators get explorer started via the shell with the runas verb, with an error
      // dialog shown if the launch fails.
      if (IsAdministrator())
      {
          startInfo.UseShellExecute = true;
          startInfo.Verb = "runas";
          startInfo.ErrorDialog = true;
      }
      Process.Start(startInfo);
    }
        
    public static bool IsAdministrator()
    {
        using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
        {
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }

  } // end: public partial class LogReportingToolUI : UserControl
} // end: namespace BrineRa
