/*
 * Wraps System.IO calls, plus an injected ini reader, so that callers get null, false or a
 * ReturnCode instead of exceptions. Each public method checks its path argument, does one
 * file-system step and turns the exceptions it catches into an information log entry and a
 * fallback result. Instances hold only the logger and the ini handler, both set by a constructor.
 * Deletions report Success even when nothing was there and Warning on failure. Creation, copying
 * and attribute changes report Fatal on failure, and the queries fall back to null or false.
 */
using System;
using System.Collections.Generic;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.DataHandler;
using Siemens.SQLStarter.Diagnostics;
using System.Text;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Security;

namespace Siemens.SQLStarter.Dependency.FileSystem
{
    /// <summary>
    /// Every method logs through m_Logger with no null check, so the logger passed to either
    /// constructor must be non-null.
    /// </summary>
    public class FileIOAdapter : IIOAdapter
    {
        #region PrivateMembers

        private ILogger m_Logger;

        /// <summary>
        /// Only ReadSection uses this field, and only the two-argument constructor sets it.
        /// </summary>
        private IIniFileReaderWriter m_IniFileHandler;

        #endregion

        #region Methods
        public FileIOAdapter(ILogger logger, IIniFileReaderWriter iniFileHandler)
        {
            this.m_Logger = logger;
            this.m_IniFileHandler = iniFileHandler;
        }

        /// <summary>
        /// This constructor leaves m_IniFileHandler unset, so ReadSection needs an instance built
        /// with the other constructor.
        /// </summary>
        public FileIOAdapter(ILogger logger)
        {
            this.m_Logger = logger;
        }

        /// <summary>
        /// Returns null without touching the ini handler when either argument is null or empty;
        /// otherwise the result is whatever EnumSection returns for the loaded file.
        /// </summary>
        public List<string> ReadSection(string sectionName, string fileName)
        {
            if ((string.IsNullOrEmpty(sectionName)) || (string.IsNullOrEmpty(fileName)))
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL sectionName or FileName");
                return null;
            }
            // The file must be loaded before EnumSection runs, because the section lookup reads
            // whichever file the handler loaded last.
            m_IniFileHandler.LoadIniFile(fileName);
            return m_IniFileHandler.EnumSection(sectionName);
        }

        /// <summary>
        /// Splits the first sectionBufferLength bytes of buffer into strings at each zero byte, so
        /// sectionBufferLength must not exceed buffer.Length. Each byte becomes one char with the
        /// same code, so multi-byte encodings are not reassembled. For the bytes 'a','b',0,'c',0,0
        /// with length 6 the result is ["ab","c"].
        /// </summary>
        private List<string> ReadSectionParameterList(int sectionBufferLength, byte[] buffer)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                var parameterList = new List<string>();

                for (int i = 0; i < sectionBufferLength; i++)
                {
                    if (buffer[i] != 0)
                    {
                        sb.Append((char)buffer[i]);
                    }
                    else
                    {
                        // Runs of zero bytes yield no empty entries because a string is added only
                        // when text has built up. Text after the last zero byte inside the length
                        // is never added, since nothing ends it.
                        if (sb.Length > 0)
                        {
                            parameterList.Add(sb.ToString());
                            // A fresh builder starts the next entry so that text from the previous
                            // entry does not carry over.
                            sb = new StringBuilder();
                        }
                    }
                }

                return parameterList;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ex));
                return null;
            }
        }

        /// <summary>
        /// File.Exists is false for a null, empty or missing path, so all three fall to the else
        /// branch and still return Success. Callers therefore cannot tell "deleted" from "was not
        /// there" by the return code alone.
        /// </summary>
        public ReturnCode DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath) && (!string.IsNullOrEmpty(filePath)))
                {
                    // File.Delete throws UnauthorizedAccessException for a read-only file, which
                    // ends as Warning below; RemoveReadOnlyAttributeOfFile can clear the flag
                    // first.
                    File.Delete(filePath);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Deleted file " + filePath);
                    return ReturnCode.Success;
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL FilePath");
                    return ReturnCode.Success;
                }
            }
            catch (IOException ioEXception)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File deletion  failed : " + ioEXception.Message);
                return ReturnCode.Warning;
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File deletion  failed : " + eUnauthorized.Message);
                return ReturnCode.Warning;
            }
            catch (NotSupportedException eNotSupported)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File deletion  failed : " + eNotSupported.Message);
                return ReturnCode.Warning;
            }
        }

        /// <summary>
        /// Like DeleteFile, a missing, null or empty folder returns Success, and failures return
        /// Warning.
        /// </summary>
        public ReturnCode DeleteFolder(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath) && (!string.IsNullOrEmpty(folderPath)))
                {
                    // The recursive flag removes all files and subfolders too. Without it, a
                    // non-empty folder would throw IOException and the call would end as Warning.
                    Directory.Delete(folderPath, true);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Deleted folder " + folderPath);
                    return ReturnCode.Success;
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Folder is NULL/EMPTY");
                    return ReturnCode.Success;
                }
            }
            catch (IOException ioEXception)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Folder deletion  failed : " + ioEXception.Message);
                return ReturnCode.Warning;
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Folder deletion  failed : " + eUnauthorized.Message);
                return ReturnCode.Warning;
            }
            catch (NotSupportedException eNotSupported)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Folder deletion  failed : " + eNotSupported.Message);
                return ReturnCode.Warning;
            }
        }

        /// <summary>
        /// Scans the file line by line and returns the first line that contains text, using a
        /// case-sensitive ordinal match. For a file with lines "Name=A" and "Result=OK", text
        /// "Result" returns "Result=OK". It returns null when no line matches, when an argument is
        /// empty, or when one of the caught exceptions occurs.
        /// </summary>
        public string ReadTextFile(string text, string summaryTxtFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(summaryTxtFilePath))
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "NULL/Empty Summaryfile or text ");
                    return null;
                }
                // The using block closes the reader on every path, including the early return of a
                // matching line.
                using (var objReader = new StreamReader(@summaryTxtFilePath))
                {
                    string sLine;
                    while ((sLine = objReader.ReadLine()) != null)
                    {
                        if (sLine.Contains(text))
                        {
                            // Only the first match is returned, so later lines with the same text
                            // are ignored.
                            return sLine;
                        }
                    }
                    return null;
                }
            }
            catch (ArgumentException argEx)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reading Text File failed : " + argEx.Message);
                return null;
            }
            catch (FileNotFoundException fEx)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reading Text File failed : " + fEx.Message);
                return null;
            }
            catch (OutOfMemoryException outOfMEx)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reading Text File failed : " + outOfMEx.Message);
                return null;
            }
            catch (DirectoryNotFoundException dirEx)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reading Text File failed : " + dirEx.Message);
                return null;
            }
            catch (IOException ioEx)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reading Text File failed : " + ioEx.Message);
                return null;
            }
        }

        /// <summary>
        /// An empty or null name is logged but still passed on; File.Exists returns false for it
        /// instead of throwing.
        /// </summary>
        public bool IsFileExist(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL File name");
            }
            return File.Exists(fileName);
        }

        /// <summary>
        /// Path.IsPathRooted is true for "C:\data" and for "\data" on Windows, and false for
        /// "data\file.txt". It reports only whether the path has a root, not whether the path
        /// exists.
        /// </summary>
        public bool IsFilePathRooted(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL File name");
                    return false;
                }
                return Path.IsPathRooted(fileName);
            }
            catch (ArgumentException argEx)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(argEx));
                return false;
            }
        }

        public bool IsDirectoryExists(string directoryPath)
        {
            if (string.IsNullOrEmpty(directoryPath))
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL Directory name");
            }
            // Directory.Exists is false for null, empty or missing paths, so such input returns
            // false after the log entry.
            return (directoryPath != null) && Directory.Exists(directoryPath);
        }

        /// <summary>
        /// Returns the absolute path of the parent, with relative input resolved against the
        /// current directory. "C:\a\b" gives "C:\a", while "C:\a\b\" gives "C:\a\b" because the
        /// trailing separator counts as an empty last segment.
        /// </summary>
        public string GetParentDirectory(string directoryPath)
        {
            try
            {
                if (!string.IsNullOrEmpty(directoryPath))
                {
                    // GetParent returns null for a root such as "C:\", and the null-conditional
                    // passes that null on instead of throwing.
                    return Directory.GetParent(directoryPath)?.FullName;
                }

                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL Directory path");
                return null;
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eUnauthorized));
                return null;
            }
            catch (PathTooLongException ePathTooLong)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ePathTooLong));
                return null;
            }
            catch (DirectoryNotFoundException eDirectoryNOtFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eDirectoryNOtFound));
                return null;
            }
            catch (IOException ioException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ioException));
                return null;
            }
            catch (ArgumentException argException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(argException));
                return null;
            }
            catch (NotSupportedException eNotsupported)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eNotsupported));
                return null;
            }
        }

        /// <summary>
        /// searchOption picks between the top folder only and every nested folder. The returned
        /// paths start with directoryPath as given, so relative input gives relative results.
        /// </summary>
        public string[] GetAllDirectories(string directoryPath, string pattern, SearchOption searchOption)
        {
            try
            {
                if (!string.IsNullOrEmpty(directoryPath))
                {
                    // With AllDirectories, one inaccessible subfolder aborts the whole search, and
                    // the method then returns null rather than a partial list.
                    string[] dirList = Directory.GetDirectories(directoryPath, pattern, searchOption);
                    return dirList;
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL Directory path");
                    return null;
                }
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eUnauthorized));
                return null;
            }
            catch (PathTooLongException ePathTooLong)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ePathTooLong));
                return null;
            }
            catch (DirectoryNotFoundException eDirectoryNOtFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eDirectoryNOtFound));
                return null;
            }
            catch (IOException ioException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ioException));
                return null;
            }
        }

        /// <summary>
        /// Gets all files within specified path
        /// </summary>
        public string[] GetAllFiles(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    string[] files = Directory.GetFiles(path);
                    return files;
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL Directory path");
                    return null;
                }
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eUnauthorized));
                return null;
            }
            catch (PathTooLongException ePathTooLong)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ePathTooLong));
                return null;
            }
            catch (DirectoryNotFoundException eDirectoryNOtFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eDirectoryNOtFound));
                return null;
            }
        }

        /// <summary>
        /// Gets all files within specified path based on search pattern
        /// </summary>
        public string[] GetAllFilesWithSearchPattern(string path, string searchPattern)
        {
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    string[] files = Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
                    return files;
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL Directory path");
                    return null;
                }
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eUnauthorized));
                return null;
            }
            catch (PathTooLongException ePathTooLong)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ePathTooLong));
                return null;
            }
            catch (DirectoryNotFoundException eDirectoryNOtFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eDirectoryNOtFound));
                return null;
            }
        }

        /// <summary>
        /// True when at least one drive reports the optical type. It reflects the drive hardware,
        /// not whether a disc is inserted.
        /// </summary>
        public bool CheckCdDvdDriveExist()
        {

            try
            {
                var cDroms = DriveInfo.GetDrives()
                                      .Where(drive => drive.DriveType == DriveType.CDRom);

                // Any stops at the first optical drive found, so the remaining drives are not
                // checked.
                return cDroms.Any();
            }
            catch (IOException ex)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ex));
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ex));
                return false;
            }
        }

        /// <summary>
        /// Creates every missing folder along the path, so "C:\a\b\c" works even when only "C:\"
        /// exists. An existing folder is not an error and returns Success.
        /// </summary>
        public ReturnCode CreateFolder(string directoryPath)
        {
            try
            {
                if (!string.IsNullOrEmpty(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Empty/NULL Directory path");
                    return ReturnCode.Fatal;
                }
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                // Concatenating the exception calls its ToString, so the log holds the type,
                // message and stack trace, not just the message.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Folder creation failed - " + eUnauthorized);
                return ReturnCode.Fatal;
            }
            catch (PathTooLongException ePathTooLong)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Folder creation failed - " + ePathTooLong);
                return ReturnCode.Fatal;
            }
            catch (DirectoryNotFoundException eDirectoryNOtFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Folder creation failed - " + eDirectoryNOtFound);
                return ReturnCode.Fatal;
            }
            catch (IOException ioException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Folder creation failed - " + ioException);
                return ReturnCode.Fatal;
            }
            catch (NotSupportedException eNotsupported)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Folder creation failed - " + eNotsupported);
                return ReturnCode.Fatal;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Creates or truncates the file and writes fileContent followed by a line break. A null
        /// fileContent writes only the line break, and the file ends up holding only the new text.
        /// </summary>
        public ReturnCode CreateFileAndWrite(string filePath, string fileContent)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    // File.Create returns an open stream; disposing it at once releases the handle
                    // before the StreamWriter opens the same path. Without this, the writer would
                    // hit a sharing violation, which ends as Fatal through the IOException clause.
                    File.Create(filePath).Dispose();

                    // StreamWriter with a path alone overwrites rather than appends and uses UTF-8
                    // by default. Leaving the using block flushes the text and closes the file.
                    using (TextWriter writer = new StreamWriter(filePath))
                    {
                        writer.WriteLine(fileContent);
                    }
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to empty/NULL file path ");
                    return ReturnCode.Fatal;
                }
            }
            catch (PathTooLongException ePathTooLong)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + ePathTooLong);
                return ReturnCode.Fatal;
            }
            catch (DirectoryNotFoundException eDirectoryNOtFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + eDirectoryNOtFound);
                return ReturnCode.Fatal;
            }
            catch (IOException ioException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + ioException);
                return ReturnCode.Fatal;
            }
            catch (NotSupportedException eNotsupported)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + eNotsupported);
                return ReturnCode.Fatal;
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + eUnauthorized);
                return ReturnCode.Fatal;
            }
            catch (ObjectDisposedException eObjectDisposed)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + eObjectDisposed);
                return ReturnCode.Fatal;
            }
            catch (SecurityException eSecurityEx)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + eSecurityEx);
                return ReturnCode.Fatal;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Returns drive roots such as "C:\" as an array, or null if the query fails.
        /// </summary>
        public IEnumerable<string> GetLogicalDrives()
        {
            try
            {
                return Directory.GetLogicalDrives();
            }
            catch (IOException eIQException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eIQException));
                return null;
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(eUnauthorized));
                return null;
            }
        }

        /// <summary>
        /// Copies with overwrite enabled, so an existing destination file is replaced. Either path
        /// being null or empty returns Fatal before any copy is tried.
        /// </summary>
        public ReturnCode CopyFile(string sourceFilePath, string destinationFilePath)
        {
            try
            {
                if (!(string.IsNullOrEmpty(sourceFilePath) || string.IsNullOrEmpty(destinationFilePath)))
                {
                    // A read-only destination makes File.Copy throw UnauthorizedAccessException
                    // even with overwrite on, which ends as Fatal; RemoveReadOnlyAttributeOfFile
                    // can clear the destination first.
                    File.Copy(sourceFilePath, destinationFilePath, true);
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Copying file failed due to empty/NULL SOURCE/DESTINATION file path");
                    return ReturnCode.Fatal;
                }
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + eUnauthorized);
                return ReturnCode.Fatal;
            }
            catch (PathTooLongException ePathTooLong)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + ePathTooLong);
                return ReturnCode.Fatal;
            }
            catch (DirectoryNotFoundException eDirectoryNOtFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + eDirectoryNOtFound);
                return ReturnCode.Fatal;
            }
            catch (NotSupportedException eNotsupported)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + eNotsupported);
                return ReturnCode.Fatal;
            }
            catch (FileNotFoundException eFileNotFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + eFileNotFound);
                return ReturnCode.Fatal;
            }
            catch (IOException ioException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "File creation failed due to - " + ioException);
                return ReturnCode.Fatal;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Clears only the read-only bit and keeps the other attributes. A missing file, like a
        /// null or empty path, returns Fatal; a file that is already writable returns Success
        /// without being changed.
        /// </summary>
        public ReturnCode RemoveReadOnlyAttributeOfFile(string filePath)
        {
            try
            {
                FileAttributes attributes;

                // IsFileExist also writes a log entry for empty input, so an empty path logs
                // twice: once there and once in the else branch.
                if (!string.IsNullOrEmpty(filePath) && IsFileExist(filePath))
                {
                    // Get the file attributes
                    attributes = File.GetAttributes(filePath);
                    // Check whether read only 
                    if ((attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                        return ReturnCode.Success;

                    // set file attributes
                    attributes &= ~FileAttributes.ReadOnly;
                    // Example: ReadOnly|Archive (0x21) masked with ~ReadOnly becomes Archive
                    // (0x20), so only that one bit is cleared when the attributes are written
                    // back.
                    File.SetAttributes(filePath, attributes);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "The file is no longer Read Only : " + filePath);
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Removing Read Only Attribute Of File failed because of NULL/Empty file path");
                    return ReturnCode.Fatal;
                }
            }
            catch (PathTooLongException ePathTooLong)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Removing Read Only Attribute Of File failed - " + ePathTooLong);
                return ReturnCode.Fatal;
            }
            catch (NotSupportedException eNotSupported)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Removing Read Only Attribute Of File failed - " + eNotSupported);
                return ReturnCode.Fatal;

            }
            catch (FileNotFoundException eFileNotFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Removing Read Only Attribute Of File failed - " + eFileNotFound);
                return ReturnCode.Fatal;

            }
            catch (DirectoryNotFoundException eDirectoryNOtFound)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Removing Read Only Attribute Of File failed - " + eDirectoryNOtFound);
                return ReturnCode.Fatal;

            }
            catch (UnauthorizedAccessException eUnAuthorized)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Removing Read Only Attribute Of File failed - " + eUnAuthorized);
                return ReturnCode.Fatal;
            }
            catch (IOException ioException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Removing Read Only Attribute Of File failed - " + ioException);
                return ReturnCode.Fatal;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Path.GetTempPath returns the temporary folder with a trailing separator, so a file name
        /// can be appended directly. Null means the lookup was refused.
        /// </summary>
        public string GetTempFolderPath()
        {
            try
            {
                return Path.GetTempPath();
            }
            catch (SecurityException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Couldn't get temporary folder path");
                return null;
            }

        }
        #endregion
    }
}
