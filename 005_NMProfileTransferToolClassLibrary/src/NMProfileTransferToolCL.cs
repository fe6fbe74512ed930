using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

namespace NMProfileTransferToolClassLibrary
{
    /// <summary>
    /// Moves the NM API's dynamic settings (profiles) in and out of zip archives. The folder that
    /// holds them is named by NMProfileTransferToolSettings.xml, beside this library.
    /// </summary>
    public static class NMProfileTransferToolCL
    {
        private const string SettingsFileName = "NMProfileTransferToolSettings.xml";

        /// <summary>
        /// Writes every file of the dynamic-settings folder, sub-folders kept, into a new zip that
        /// replaces any file at that path. False on any failure.
        /// </summary>
        public static bool OnExportDynamicSettings(string zipFilePath)
        {
            try
            {
                string folderPath = DynamicSettingsFolderPath();
                string[] files = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories);
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }

                using (ZipArchive archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
                {
                    foreach (string file in files)
                    {
                        string entryName = file.Substring(folderPath.Length)
                            .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                            .Replace(Path.DirectorySeparatorChar, '/');
                        archive.CreateEntryFromFile(file, entryName);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Extracts the archive's files into the dynamic-settings folder, replacing files of the
        /// same name. Returns "" on success, else the reason it failed.
        /// </summary>
        public static string OnImportDynamicSettings(string zipFilePath)
        {
            if (!File.Exists(zipFilePath))
            {
                return "The archive does not exist: " + zipFilePath;
            }

            try
            {
                string folderPath = DynamicSettingsFolderPath();
                using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Folder entries have no name and hold no file.
                        if (entry.Name.Length == 0)
                        {
                            continue;
                        }
                        string filePath = Path.Combine(folderPath, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                        entry.ExtractToFile(filePath, true);
                    }
                }
                return "";
            }
            catch (InvalidDataException)
            {
                return "Not a zip archive: " + zipFilePath;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Imports the archive after backing up the current settings beside it, as
        /// "name_backup.zip". The backup stays whatever the import does.
        /// </summary>
        public static bool OnTransferDynamicSettings(string zipFilePath)
        {
            string backupFilePath = Path.Combine(Path.GetDirectoryName(zipFilePath),
                Path.GetFileNameWithoutExtension(zipFilePath) + "_backup.zip");
            return OnExportDynamicSettings(backupFilePath) && OnImportDynamicSettings(zipFilePath).Length == 0;
        }

        private static string DynamicSettingsFolderPath()
        {
            string settingsPath = Path.Combine(Path.GetDirectoryName(typeof(NMProfileTransferToolCL).Assembly.Location), SettingsFileName);
            return XElement.Load(settingsPath).Element("DynamicSettingsFolderPath").Value;
        }
    }
}
