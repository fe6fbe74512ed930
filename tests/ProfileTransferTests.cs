/*
 * Tests NMProfileTransferToolCL on a temporary DynamicSettings folder that holds profile.xml and
 * Scanner/calibration.bin, named by a settings file written beside the test binaries. Settings()
 * captures the folder as sorted "relative path=content" rows, so each test compares the folder
 * before and after an export, import or transfer.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using NMProfileTransferToolClassLibrary;
using Xunit;

public class ProfileTransferTests : IDisposable
{
    private readonly string m_root = Directory.CreateTempSubdirectory("nmprofiles").FullName;
    private readonly string m_settingsFolder;

    public ProfileTransferTests()
    {
        m_settingsFolder = Path.Combine(m_root, "DynamicSettings");
        WriteSetting("profile.xml", "<Profile>A</Profile>");
        WriteSetting(Path.Combine("Scanner", "calibration.bin"), "old calibration");
        new XElement("NMProfileTransferToolSettings",
            new XElement("DynamicSettingsFolderPath", m_settingsFolder))
            .Save(Path.Combine(AppContext.BaseDirectory, "NMProfileTransferToolSettings.xml"));
    }

    private void WriteSetting(string relativePath, string text)
    {
        string path = Path.Combine(m_settingsFolder, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    /// <summary>
    /// Substring keeps the leading separator, so rows look like
    /// /profile.xml=&lt;Profile&gt;A&lt;/Profile&gt;.
    /// </summary>
    private string[] Settings() => Directory.GetFiles(m_settingsFolder, "*", SearchOption.AllDirectories)
        .Select(f => f.Substring(m_settingsFolder.Length) + "=" + File.ReadAllText(f))
        .OrderBy(s => s, StringComparer.Ordinal).ToArray();

    private void EmptySettingsFolder()
    {
        Directory.Delete(m_settingsFolder, true);
        Directory.CreateDirectory(m_settingsFolder);
    }

    [Fact]
    public void ExportThenImportGivesBackTheSameSettings()
    {
        string[] before = Settings();
        string zip = Path.Combine(m_root, "profiles.zip");

        Assert.True(NMProfileTransferToolCL.OnExportDynamicSettings(zip));
        // The folder is recreated empty so Settings() can still list it; the import must recreate
        // the Scanner sub-folder itself.
        EmptySettingsFolder();

        Assert.Equal("", NMProfileTransferToolCL.OnImportDynamicSettings(zip));
        Assert.Equal(before, Settings());
    }

    [Fact]
    public void TransferKeepsABackupOfTheOldSettings()
    {
        string[] oldSettings = Settings();
        string zip = Path.Combine(m_root, "transfer.zip");
        // The archive holds only profile.xml, so the transfer replaces that one file and leaves
        // Scanner/calibration.bin as it was, since import deletes nothing.
        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        using (StreamWriter writer = new StreamWriter(archive.CreateEntry("profile.xml").Open()))
        {
            writer.Write("<Profile>B</Profile>");
        }

        Assert.True(NMProfileTransferToolCL.OnTransferDynamicSettings(zip));

        Assert.Equal(new[] { "/Scanner/calibration.bin=old calibration", "/profile.xml=<Profile>B</Profile>" }, Settings());
        EmptySettingsFolder();
        // The transfer wrote the pre-import settings beside the archive as transfer_backup.zip.
        NMProfileTransferToolCL.OnImportDynamicSettings(Path.Combine(m_root, "transfer_backup.zip"));
        Assert.Equal(oldSettings, Settings());
    }

    [Fact]
    public void ImportingAMissingArchiveGivesAReasonAndChangesNothing()
    {
        string[] before = Settings();

        Assert.NotEqual("", NMProfileTransferToolCL.OnImportDynamicSettings(Path.Combine(m_root, "missing.zip")));
        Assert.Equal(before, Settings());
    }

    [Fact]
    public void ExportingToAnEmptyPathFails()
    {
        // With an empty path the zip step throws, and OnExportDynamicSettings turns that into
        // false.
        Assert.False(NMProfileTransferToolCL.OnExportDynamicSettings(""));
    }

    [Fact]
    public void TransferOfAnUnreadableArchiveFailsAndChangesNoSetting()
    {
        string[] before = Settings();
        string zip = Path.Combine(m_root, "broken.zip");
        File.WriteAllText(zip, "not a zip archive");

        // The backup is written first and kept. Opening the text file raises InvalidDataException,
        // so the import returns a reason before writing any file, and the transfer returns false.
        Assert.False(NMProfileTransferToolCL.OnTransferDynamicSettings(zip));
        Assert.Equal(before, Settings());
        Assert.True(File.Exists(Path.Combine(m_root, "broken_backup.zip")));
    }

    public void Dispose()
    {
        Directory.Delete(m_root, true);
    }
}
