/*
 * Tests the log report through RunLoggingToolAsync.LogReportingStarted on a new temporary tree.
 * Each test gets a Logs folder with two files, one of them in a Scanner sub-folder, plus a
 * FocusUndo path that holds no files until a test writes one. A DorroVikSettings.xml beside the
 * test binaries points the engine at these paths. Progress values are collected from the progress
 * callback, and Dispose disposes the tool and deletes the tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using BrineRa;
using DorroVikClassLibrary;
using Xunit;

// The libraries read their settings files from beside their DLLs, here the test output folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LogReportingToolTests : IDisposable
{
    private readonly string m_root = Directory.CreateTempSubdirectory("dorrovik").FullName;
    private readonly string m_logFolder;
    private readonly string m_focusUndoFolder;
    private readonly List<int> m_progress = new List<int>();
    private readonly DorroVikCL m_loggingTool = new DorroVikCL();

    public LogReportingToolTests()
    {
        m_logFolder = Path.Combine(m_root, "Logs");
        m_focusUndoFolder = Path.Combine(m_root, "FocusUndo");
        WriteFile(Path.Combine(m_logFolder, "api.log"), "started");
        WriteFile(Path.Combine(m_logFolder, "Scanner", "device.log"), "connected");
        // The settings file is written again for each test because one test deletes it.
        // FocusUndoFilesCheckBoxVisible is only read back as text by the settings test.
        new XElement("DorroVikSettings",
            new XElement("FocusUndoFilesCheckBoxVisible", "1"),
            new XElement("LogFolderPath", m_logFolder),
            new XElement("FocusUndoFilesFolderPath", m_focusUndoFolder)).Save(SettingsPath);
        m_loggingTool.SetProgressCallbackFunction((message, progress) => m_progress.Add(progress));
    }

    private static string SettingsPath => Path.Combine(AppContext.BaseDirectory, "DorroVikSettings.xml");

    private static void WriteFile(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    private (bool result, string error) Run(string focusZip, bool cleanUp, string zip)
    {
        // result starts true because LogReportingStarted can only set it to false; error stays ""
        // on success.
        bool result = true;
        string error = "";
        RunLoggingToolAsync.LogReportingStarted(m_loggingTool, focusZip, cleanUp, zip, ref error, ref result);
        return (result, error);
    }

    private static string[] Entries(string zip)
    {
        using (ZipArchive archive = ZipFile.OpenRead(zip))
        {
            // Ordinal order puts "Scanner/device.log" before "api.log", since upper-case S sorts
            // before lower-case a.
            return archive.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }

    [Fact]
    public void ReportArchivesTheLogFolderAndEndsAt100()
    {
        string zip = Path.Combine(m_root, "report.zip");
        // A file already at the zip path must be replaced rather than make the report fail.
        File.WriteAllText(zip, "an older file in the way");

        var (result, error) = Run("", false, zip);

        Assert.True(result, error);
        Assert.Equal(new[] { "Scanner/device.log", "api.log" }, Entries(zip));
        Assert.Equal(100, m_progress.Last());
        // With two files and no clean-up, WriteArchive reports 1 + 98*0/2 = 1 and then 1 + 98*1/2
        // = 50, followed only by the final 100.
        Assert.All(m_progress.Take(m_progress.Count - 1), p => Assert.InRange(p, 1, 99));
        Assert.True(File.Exists(Path.Combine(m_logFolder, "api.log")));
    }

    [Fact]
    public void CleanUpDeletesTheArchivedFiles()
    {
        string zip = Path.Combine(m_root, "report.zip");

        var (result, _) = Run("", true, zip);

        Assert.True(result);
        Assert.Equal(2, Entries(zip).Length);
        Assert.Empty(Directory.GetFiles(m_logFolder, "*", SearchOption.AllDirectories));
    }

    [Fact]
    public void FocusUndoFilesGetTheirOwnArchive()
    {
        WriteFile(Path.Combine(m_focusUndoFolder, "focus.undo"), "undo");
        string focusZip = Path.Combine(m_root, "focus.zip");

        var (result, error) = Run(focusZip, false, Path.Combine(m_root, "report.zip"));

        Assert.True(result, error);
        Assert.Equal(new[] { "focus.undo" }, Entries(focusZip));
    }

    [Fact]
    public void SettingsXmlIsTheFileBesideTheLibraryOrEmpty()
    {
        XElement settings = XElement.Parse(m_loggingTool.GetVariousToolSettingsAsXml());
        Assert.Equal("1", settings.Element("FocusUndoFilesCheckBoxVisible").Value);
        Assert.Equal(m_logFolder, settings.Element("LogFolderPath").Value);

        // Once the settings file is deleted, GetVariousToolSettingsAsXml returns "" instead of
        // throwing.
        File.Delete(SettingsPath);
        Assert.Equal("", m_loggingTool.GetVariousToolSettingsAsXml());
    }

    [Fact]
    public void MissingLogFolderFailsWithItsPath()
    {
        Directory.Delete(m_logFolder, true);
        WriteFile(Path.Combine(m_focusUndoFolder, "focus.undo"), "undo");

        // The missing log folder throws before the focus-undo archive is tried, so the focus-undo
        // file exists yet no focus.zip is written.
        var (result, error) = Run(Path.Combine(m_root, "focus.zip"), true, Path.Combine(m_root, "report.zip"));

        Assert.False(result);
        Assert.Contains(m_logFolder, error);
        Assert.True(File.Exists(Path.Combine(m_focusUndoFolder, "focus.undo")));
        Assert.False(File.Exists(Path.Combine(m_root, "focus.zip")));
    }

    [Fact]
    public void UnwritableArchiveFailsAndDeletesNothing()
    {
        // The zip's folder does not exist, so ZipFile.Open fails. The IO error becomes a
        // DorroVikCLException naming the path, and neither the clean-up nor the 100 is reached.
        string zip = Path.Combine(m_root, "no such folder", "report.zip");

        var (result, error) = Run("", true, zip);

        Assert.False(result);
        Assert.Contains("no such folder", error);
        Assert.Equal(2, Directory.GetFiles(m_logFolder, "*", SearchOption.AllDirectories).Length);
        Assert.DoesNotContain(100, m_progress);
    }

    [Fact]
    public void NoFocusUndoFilesFails()
    {
        // The FocusUndo folder was never created, so MakeFocusUndoFilesArchive finds no files and
        // throws after the log report itself has succeeded.
        var (result, error) = Run(Path.Combine(m_root, "focus.zip"), false, Path.Combine(m_root, "report.zip"));

        Assert.False(result);
        Assert.Contains("No focus-undo files", error);
    }

    public void Dispose()
    {
        m_loggingTool.Dispose();
        Directory.Delete(m_root, true);
    }
}
