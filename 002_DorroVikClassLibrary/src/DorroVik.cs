using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace DorroVikClassLibrary
{
    /// <summary>
    /// The native-side log-report engine that DorroVikCL holds. It lives in unmanaged memory, so
    /// its only fields are the console and progress function pointers it reports through; a zero
    /// pointer is not called.
    /// </summary>
    internal unsafe struct DorroVik
    {
        private const string SettingsFileName = "DorroVikSettings.xml";

        private nint m_consoleFuncPtr;
        private nint m_progressFuncPtr;

        public DorroVik* Construct()
        {
            m_consoleFuncPtr = 0;
            m_progressFuncPtr = 0;
            fixed (DorroVik* self = &this)
            {
                return self;
            }
        }

        public void SetConsoleFuncPtr(nint consoleFuncPtr)
        {
            m_consoleFuncPtr = consoleFuncPtr;
        }

        public void SetProgressFuncPtr(nint progressFuncPtr)
        {
            m_progressFuncPtr = progressFuncPtr;
        }

        /// <summary>
        /// The settings file shipped beside this library, as text; "" when it is absent.
        /// </summary>
        public string GetVariousToolSettingsAsXml()
        {
            string settingsPath = SettingsPath();
            return File.Exists(settingsPath) ? File.ReadAllText(settingsPath) : "";
        }

        /// <summary>
        /// Archives every file under the log folder, sub-folders kept, into a new zip. Progress runs
        /// from 1 and reaches 100 only once the archive, and the clean-up asked for, are done.
        /// </summary>
        public void RunLoggingTools(bool reportProgress, bool printToConsole, bool cleanUpLogFolder, string zipFileName)
        {
            string logFolderPath = ReadSetting("LogFolderPath");
            if (!Directory.Exists(logFolderPath))
            {
                throw new DorroVikCLException("The log folder does not exist: " + logFolderPath);
            }

            string[] logFiles = Directory.GetFiles(logFolderPath, "*", SearchOption.AllDirectories);
            WriteArchive(logFolderPath, logFiles, zipFileName, reportProgress, printToConsole);

            if (cleanUpLogFolder)
            {
                Report(reportProgress, printToConsole, "Cleaning up the log folder " + logFolderPath, 99);
                foreach (string logFile in logFiles)
                {
                    File.Delete(logFile);
                }
            }

            Report(reportProgress, printToConsole, "The log report is complete: " + zipFileName, 100);
        }

        /// <summary>
        /// Archives the focus-undo files into their own zip, without progress: the log report has
        /// already reported its end.
        /// </summary>
        public void MakeFocusUndoFilesArchive(string zipFileName)
        {
            string focusUndoFolderPath = ReadSetting("FocusUndoFilesFolderPath");
            string[] focusUndoFiles = Directory.Exists(focusUndoFolderPath)
                ? Directory.GetFiles(focusUndoFolderPath, "*", SearchOption.AllDirectories)
                : new string[0];
            if (focusUndoFiles.Length == 0)
            {
                throw new DorroVikCLException("No focus-undo files were found in " + focusUndoFolderPath);
            }

            WriteArchive(focusUndoFolderPath, focusUndoFiles, zipFileName, false, false);
        }

        private void WriteArchive(string folderPath, string[] files, string zipFileName, bool reportProgress, bool printToConsole)
        {
            try
            {
                if (File.Exists(zipFileName))
                {
                    File.Delete(zipFileName);
                }

                using (ZipArchive archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        string entryName = files[i].Substring(folderPath.Length)
                            .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                            .Replace(Path.DirectorySeparatorChar, '/');
                        Report(reportProgress, printToConsole, "Archiving " + entryName, 1 + 98 * i / files.Length);
                        archive.CreateEntryFromFile(files[i], entryName);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                // The framework's messages name the file that is locked or the path that cannot
                // be written.
                throw new DorroVikCLException(e.Message, e);
            }
        }

        private void Report(bool reportProgress, bool printToConsole, string message, int progress)
        {
            fixed (char* text = message)
            {
                if (printToConsole && m_consoleFuncPtr != 0)
                {
                    Marshal.GetDelegateForFunctionPointer<DorroVikCL.ConsolePrintToNative>(m_consoleFuncPtr)(text);
                }
                if (reportProgress && m_progressFuncPtr != 0)
                {
                    Marshal.GetDelegateForFunctionPointer<DorroVikCL.ProgressCallbackToNative>(m_progressFuncPtr)(text, progress);
                }
            }
        }

        private static string SettingsPath()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(DorroVik).Assembly.Location), SettingsFileName);
        }

        private static string ReadSetting(string name)
        {
            string settingsPath = SettingsPath();
            if (!File.Exists(settingsPath))
            {
                throw new DorroVikCLException("The settings file was not found: " + settingsPath);
            }
            return XElement.Load(settingsPath).Element(name).Value;
        }
    }
}
