/*
 * Collects host details and logs them: the OS product name, service pack, logical drives, whether
 * an optical drive is present, boot drive sizes, display settings and processor. It also checks
 * whether the system drive has enough free space for a given SQL Server media version. Logger,
 * registry, system and file access come from injected adapters, while WMI and the primary screen
 * are queried directly. LogSystemConfiguration runs each private probe in turn, logs the outcome
 * and returns only Information or Warning. CheckAvailableDiskFreeSpace stands alone and returns
 * Success or Fatal based on a per-version megabyte table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows.Forms;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.ExceptionHandler;

namespace Siemens.SQLStarter.Media
{
    public class PreRequisite
    {
        #region Members

        private readonly ILogger m_Logger;


        private readonly IRegistryAdapter m_RegistryAdapter;

        /// <summary>
        /// Supplies the 64-bit check, the service pack string and the SystemDrive value that the
        /// registry lookup and both disk-space queries depend on.
        /// </summary>
        private readonly ISystemAdapter m_EnvironmentAdapter;
        /// <summary>
        /// Static, so every instance shares this one string; each GetLogicalDrivesList call resets
        /// it before rebuilding it.
        /// </summary>
        private static string DriveList { get; set; }
        /// <summary>
        /// Used only for the optical drive check and the logical drive enumeration.
        /// </summary>
        private IIOAdapter m_FileAdapter;

        //Required installation space in MB (min DB+SSMS+RS for install)
        private readonly Dictionary<string, int> m_InstallationSpaceRequired = new Dictionary<string, int>()
        {
            {"Standard_2014", GlobalData.STD_2014_SP1_Clean_REQUIREDSPACE},
            {"Express_2014", GlobalData.EXP_2014_SP1_Clean_REQUIREDSPACE},
            {"Standard_2016", 5593},
            {"Express_2016", 1058},
            {"Standard_2017" , 7000},
            {"Express_2017" , 1500}
        };
        #endregion

        #region Constructor

        /// <summary>
        /// constructor of Prerequisite class
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="registryAdapter"></param>
        /// <param name="systemAdapter"></param>
        /// <param name="fileAdapter"></param>
        public PreRequisite(ILogger logger, IRegistryAdapter registryAdapter, ISystemAdapter systemAdapter,
            IIOAdapter fileAdapter)
        {
            // No argument is checked for null, so each adapter must be non-null before any method
            // that uses it is called.
            m_Logger = logger;
            m_RegistryAdapter = registryAdapter;
            m_EnvironmentAdapter = systemAdapter;
            m_FileAdapter = fileAdapter;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Log System Configuration
        /// </summary>
        public ReturnCode LogSystemConfiguration()
        {
            // The result starts as Information, and any failed probe lowers it to Warning; later
            // successes never restore it, so one failure anywhere yields Warning.
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "-----Logging System Configuration-----");
            var returnCode = ReturnCode.Information;

            // GetOsName logs the product name itself on success, so only the failure case is
            // logged here.
            if (string.IsNullOrEmpty(GetOsName()))
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "***OS Name Fetching FAILED***");
                returnCode = ReturnCode.Warning;
            }

            // Unlike the other probes, the service pack string is logged here rather than inside
            // its helper.
            var nTServicePack = GetNtServicePack();
            if (!string.IsNullOrEmpty(nTServicePack))
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "NT ServicePack   :   " + nTServicePack);
            else
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "---No Service Pack found---");
                returnCode = ReturnCode.Warning;
            }

            // Besides returning the list, this call logs it and overwrites the static DriveList.
            if (string.IsNullOrEmpty(GetLogicalDrivesList()))
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "***Logical Drives fetching FAILED***");
                returnCode = ReturnCode.Warning;
            }

            #region VALIDATIONS

            // The helper returns a non-null string only when a drive exists; only null versus
            // non-null matters here, not the text.
            if (!string.IsNullOrEmpty(ValidateCdDvdDrive()))
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "CD/DVD Drive Detected");
            else
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "CD/DVD Drive Missing");
                returnCode = ReturnCode.Warning;
            }

            #endregion VALIDATIONS

            // The SystemDrive name is logged inside the helper before the space query, so it
            // appears in the log even when this branch reports failure.
            if (GetBootDriveInfo() == false)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Failed to fetch BootDrive info");
                returnCode = ReturnCode.Warning;
            }

            // Has no result, so display problems never change the return code; it catches only
            // InvalidCastException, and other exceptions propagate out of this method.
            GetDisplayInfo();

            // Type and architecture come from process environment variables, not WMI, and are
            // logged only when WMI found a processor with a non-null name.
            if (GetProcessorInfo())
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Processor Type   :   " + Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER"));
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Processor Architecture   :   " + Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"));
            }
            else
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "*** Processor Info Fetching FAILURE ***");
                returnCode = ReturnCode.Warning;
            }

            return returnCode;

        }


        /// <summary>
        /// Returns OS Name
        /// </summary>
        /// <returns></returns>
        private string GetOsName()
        {
            // On a 64-bit OS the Wow6432Node view of CurrentVersion is read; otherwise the native
            // path. Either way the ProductName value under HKEY_LOCAL_MACHINE is requested.
            var regKeyPath = m_EnvironmentAdapter.CheckIs64BitOs()
                ? @"SOFTWARE\Wow6432Node\Microsoft\Windows NT\CurrentVersion"
                : @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            var productName = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", regKeyPath,
                "ProductName");
            // Null or empty maps to null with nothing logged; the caller logs the failure.
            if (string.IsNullOrEmpty(productName)) return null;
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                "Operating System :   " + productName);
            return productName;
        }

        /// <summary>
        /// Returns NT Service Pack Version
        /// </summary>
        /// <returns></returns>
        private string GetNtServicePack()
        {
            // The adapter is queried twice, once to test and once to return; an empty string is
            // normalised to null so the caller's IsNullOrEmpty test covers both.
            return string.IsNullOrEmpty(m_EnvironmentAdapter.GetOsServicePackVersion()) ?
                null : m_EnvironmentAdapter.GetOsServicePackVersion();
        }

        /// <summary>
        /// Validates CD/DVD Drive
        /// </summary>
        /// <returns></returns>
        private string ValidateCdDvdDrive()
        {
            var result = m_FileAdapter.CheckCdDvdDriveExist() ? "CD/DVD Drive Detected" : null;
            return result;
        }

        private string GetLogicalDrivesList()
        {
            var drives = m_FileAdapter.GetLogicalDrives();
            // Clearing first keeps a previous call's drives from carrying over. Drives C:\ and D:\
            // produce " C:\ D:\" with a leading space; an empty collection leaves null, which is
            // returned without logging.
            DriveList = null;

            foreach (var drive in drives)
            {
                DriveList = DriveList + " " + drive;
            }

            if (DriveList == null) return null;
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                "Logical Drive(s) :   " + DriveList);
            return DriveList;
        }

        /// <summary>
        /// Get's Boot drive info : Free space and allocated space
        /// </summary>
        /// <returns></returns>
        private bool GetBootDriveInfo()
        {
            // SystemDrive is a drive root such as "C:", passed unchanged to GetDiskFreeSpaceEx
            // below.
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                "Boot-up drive    :   " + m_EnvironmentAdapter.GetEnvironmentVariableValue("SystemDrive"));

            ulong freeBytesAvailable;
            ulong allocatedSpaceBytes;
            ulong freeSpaceBytes;
            // The out parameters are, in order, bytes free to the caller, total drive size and
            // total free bytes. Integer division by 1048576 truncates to whole megabytes: for
            // example, 5,000,000,000 bytes logs as 4768.
            var bRes = NativeMethods.GetDiskFreeSpaceEx(
                m_EnvironmentAdapter.GetEnvironmentVariableValue("SystemDrive"),
                out freeBytesAvailable, out allocatedSpaceBytes, out freeSpaceBytes);
            if (!bRes)
            {
                return false;
            }

            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                "Boot-UP Drive Allocated Space :   " + allocatedSpaceBytes / (1024 * 1024));
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                "Boot-UP Drive Free Space      :   " + freeSpaceBytes / (1024 * 1024));
            return true;
        }

        /// <summary>
        /// Gets Display Info - type of Display Driver/Adapter, Screen Resolution, Color Settings
        /// </summary>
        private void GetDisplayInfo()
        {
            try
            {
                // Fetching the Display card type
                using (var mosDisplays = new ManagementObjectSearcher("SELECT * FROM Win32_DisplayConfiguration"))
                using (var displays = mosDisplays.Get())
                {
                    // Flattens every Win32_DisplayConfiguration object's properties and keeps only
                    // Description, logging one line per configuration found.
                    foreach (var displayCardType in from mo in displays.Cast<ManagementObject>()
                                                    from property in mo.Properties.Cast<PropertyData>()
                                                    where property.Name == "Description"
                                                    select property.Value.ToString())
                    {
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            "VideoAdapterType :   " + displayCardType);
                    }
                }

                // getting the screen resolution
                var screenResolution = Screen.PrimaryScreen.Bounds.Width +
                                       " X " + Screen.PrimaryScreen.Bounds.Height;
                // Bounds gives the primary screen in pixels, for example "1920 X 1080"; other
                // monitors are not reported.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Screen Resolution:   " + screenResolution);

                // Color Settings found using built in resolution settings after this
                var colorDepth = Screen.PrimaryScreen.BitsPerPixel + "-Bit Color Setting";
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Colors Settings  :   " + colorDepth);
            }
            catch (InvalidCastException ex)
            {
                // Failure is logged at information level, not as an error, matching the rest of
                // this report.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Getting Display Info failed:" + ExceptionInfo.GetFormattedExceptionMessage(ex));
            }
        }

        /// <summary>
        /// gets Processor Info
        /// </summary>
        private bool GetProcessorInfo()
        {
            // fetching the processorInfo
            try
            {
                // Returns true at the first processor whose name is non-null, so on a
                // multi-processor machine only that one name is logged; false means WMI returned
                // no named processor.
                using (var mosProcessor = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
                using (var processors = mosProcessor.Get())
                {
                    foreach (var moProcessor in from ManagementObject moProcessor in processors
                                                where moProcessor["name"] != null
                                                select moProcessor)
                    {
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            "Processor Name   :   " + moProcessor["name"]);
                        return true;
                    }
                }
                return false;
            }
            catch (InvalidCastException ex)
            {
                // Only InvalidCastException is handled here; any other WMI exception propagates to
                // LogSystemConfiguration.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Fetching Processor Info failed:" + ExceptionInfo.GetFormattedExceptionMessage(ex));
                return false;
            }
        }

        /// <summary>
        /// Every failure path logs an error and returns Fatal; only enough free space yields
        /// Success.
        /// </summary>
        public ReturnCode CheckAvailableDiskFreeSpace(string mediaVersion)
        {
            ulong freeBytesAvailable;
            ulong totalSpace;

            // For windows XP GetDiskFreeSpaceEx API [sometimes] gets affected by reserved space  XPSP3 bug#1540386 (see microsoft articles on GetDiskFreeSpaceEx )
            // we cannot use DriveInfo.AvailableFreeSpace due to this
            if (string.IsNullOrEmpty(mediaVersion))
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    "Empty/NULL media Version");
                return ReturnCode.Fatal;
            }

            ulong availableFreeSpaceBytes;

            // Uses the third out value, total free bytes on the system drive, rather than the
            // caller-quota figure.
            var bRes = NativeMethods.GetDiskFreeSpaceEx(m_EnvironmentAdapter.GetEnvironmentVariableValue("SystemDrive"), out freeBytesAvailable,
                out totalSpace, out availableFreeSpaceBytes);
            if (!bRes)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    "Failed to retrive available Free space");
                return ReturnCode.Fatal;
            }

            // Bytes are truncated to whole megabytes before the cast, for example 2,147,483,648
            // bytes gives 2048.
            var freeSpaceMb = (int)(availableFreeSpaceBytes / (1024 * 1024));

            int minSpaceRequired;
            // Every "Sql" substring is removed to form the table key: "SqlExpress_2016" becomes
            // "Express_2016", which requires 1058 MB. Keys are case-sensitive, so
            // "sqlExpress_2016" finds no entry.
            if (m_InstallationSpaceRequired.TryGetValue(mediaVersion.Replace("Sql", ""), out minSpaceRequired))
            {
                // The comparison is strict: with 1058 required and exactly 1058 MB free, the check
                // fails and returns Fatal.
                if (minSpaceRequired < freeSpaceMb) return ReturnCode.Success;
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    "Available free space is less than Required space for media installation");
                return ReturnCode.Fatal;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                "Media Version not found in dictionary");
            return ReturnCode.Fatal;
        }

        #endregion private methods
    }
}
