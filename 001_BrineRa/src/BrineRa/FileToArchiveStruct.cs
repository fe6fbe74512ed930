using System.IO.Compression;

namespace BrineRa {
  /// <summary>
  /// Copied by value and never validated here; a default instance leaves both paths null.
  /// </summary>
  public struct FileToArchiveStruct {
    /// <summary> Specify the absolute and/or wild-cards and/or relative-with-respect-to-current-directory path of the file to add to the archive </summary>
    public string m_fullFilePath;

    /// <summary> Specify the relative path (as it will appear in the zip) of the file to be added to the archive zip. It can be just file name to specify that the file should be added in the root of the zip. Can also be relative directory of the zip path like Results/Module_1.csv or DataSummary_Module_1_Run_1.txt </summary>
    public string m_filePathInArchive;
  }
}
