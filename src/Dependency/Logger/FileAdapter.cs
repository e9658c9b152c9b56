using System.IO;

namespace Siemens.SQLStarter.Dependency.Logger
  {
      public class FileAdapter : IFileAdapter
      {
          /// <summary>
          /// Fetches wheather the file exists or not
          /// </summary>
          /// <param name="fileName">File name to be used for checking wheather file exists.</param>
          /// <returns>True if file exists else returns False</returns>
          public bool IsFileExist(string fileName)
            {
                // File.Exists returns false for a directory path or an empty path instead of
                // throwing.
                return File.Exists(fileName);
            }

          /// <summary>
          /// Creates a new folder at directoryPath if not exists
          /// </summary>
          public bool CreateFolder(string directoryPath)
            {
                if (!string.IsNullOrEmpty(directoryPath))
                  {
                      // CreateDirectory does nothing when the folder already exists, so true also
                      // means "already there".
                      Directory.CreateDirectory(directoryPath);
                      return true;
                  }
                return false;
            }
      }
  }
