/*
 * Wraps Microsoft.Win32.RegistryKey so the rest of the program can read, write, probe and delete
 * registry entries, and list SQL Server and Reporting Services instance names, without handling
 * registry exceptions itself. Reads run CheckRegistryValue, OpenRegistryBaseKey,
 * ReadRegistryValue, OpenRegistrySubKey and then GetRegistryValue, and each step passes null on
 * failure so the caller gets an empty string. Writes, probes and deletes log through the injected
 * ILogger and turn the exceptions they catch into false, null or a logged return. Most methods
 * take the 64-bit or 32-bit registry view from the injected ISystemAdapter, but RegistryOpenSubKey
 * asks Environment directly and DeleteRegistrySubTree always uses the 32-bit view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using Microsoft.Win32;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.Logger;

namespace Siemens.SQLStarter.Dependency.RegistryInfo
{
    /// <summary>
    /// This Class has all the methods of Registry operations
    /// </summary>
    public class RegistryAdapter : IRegistryAdapter
    {
        #region Local Variables

        //Registry Const Value
        public const string HKEYLOCALMACHINE = @"HKEY_LOCAL_MACHINE";
        /// <summary>
        /// Root names are matched exactly and case-sensitively, by the switch in CheckRegistryValue
        /// and by lookup in m_RegistryHiveDictionary in SetRegistryValue. Callers must pass the
        /// full upper-case form, such as HKEY_LOCAL_MACHINE. Short forms like HKLM fall through to
        /// the LocalMachine default in both methods.
        /// </summary>
        public const string HKEYCLASSESROOT = @"HKEY_CLASSES_ROOT";
        public const string HKEYUSERS = @"HKEY_USERS";
        public const string HKEYCURRENTCONFIG = @"HKEY_CURRENT_CONFIG";
        /// <summary>
        /// HKEYDYNDATA is handled by the switch in CheckRegistryValue but has no entry in
        /// m_RegistryHiveDictionary, so SetRegistryValue writes a request for this root under
        /// HKEY_LOCAL_MACHINE instead.
        /// </summary>
        public const string HKEYDYNDATA = @"HKEY_DYN_DATA";
        public const string HKEYCURRENTUSER = @"HKEY_CURRENT_USER";

        //Creating Registory Dictionary
        private readonly Dictionary<string, RegistryHive> m_RegistryHiveDictionary = new Dictionary<string, RegistryHive>
                                                                                       {
                                                                                           {
                                                                                               HKEYLOCALMACHINE,
                                                                                               RegistryHive.LocalMachine
                                                                                               },
                                                                                           {
                                                                                               HKEYCLASSESROOT,
                                                                                               RegistryHive.ClassesRoot
                                                                                               },
                                                                                           {
                                                                                               HKEYCURRENTCONFIG,
                                                                                               RegistryHive.CurrentConfig
                                                                                               },
                                                                                           {
                                                                                               HKEYUSERS,
                                                                                               RegistryHive.Users
                                                                                               },
                                                                                           {
                                                                                               HKEYCURRENTUSER,
                                                                                               RegistryHive.CurrentUser
                                                                                               }
                                                                                       };

        //we use logger object and environment object to used throughout the class - IoC pattern.
        private ILogger m_Logger;
        /// <summary>
        /// Supplies CheckIs64BitOs, which picks the 64-bit or 32-bit registry view for
        /// CheckRegistryValue, SetRegistryValue, GetSqlInstances and IsReportingServiceInstalled.
        /// All messages this class writes go to m_Logger.
        /// </summary>
        private ISystemAdapter m_EnvironmentAdapter;
        #endregion

        #region Public methods

        /// <summary>
        /// Stores both dependencies for the life of the instance. No registry key is opened here;
        /// each public method opens its own keys when it is called.
        /// </summary>
        public RegistryAdapter(ILogger logger, ISystemAdapter environmentVariable)
        {
            m_Logger = logger;
            m_EnvironmentAdapter = environmentVariable;
        }

        /// <summary>
        /// this method checks whether the given registry key and value is present or not
        /// in the system.
        /// </summary>
        /// <param name="rootReg">HKLM,HKCU</param>
        /// <param name="subKey">Registry base path</param>
        /// <param name="regKey">Registry keyvalue</param>
        /// <returns>registry value(string)</returns>
        public string CheckRegistryValue(string rootReg, string subKey, string regKey)
        {
            // Any null or empty argument is logged and answered with an empty string. This is the
            // same result as a missing key, a missing value or an empty value, so the return value
            // alone cannot tell these cases apart.
            if (string.IsNullOrEmpty(rootReg)
                || string.IsNullOrEmpty(subKey)
                || string.IsNullOrEmpty(regKey))
            {
                m_Logger.LogMessage(
                    Log.LogTypes.MSG_INFORMATION,
                    MethodBase.GetCurrentMethod().Name,
                    " Check Registry Value wasn't performed -> Empty/NULL registry parameter ");
                return string.Empty;
            }

            //ClassesRoot , CurrentConfig , CurrentUser , DynData , LocalMachine , PerformanceData , Users - Registry Hive values.
            RegistryKey regKeyToBeOpen;
            //We will get 64bit/32bit oprating system for registry view --> 256(64bit) , 512(32bit)
            RegistryView registryView = m_EnvironmentAdapter.CheckIs64BitOs()
                                            ? RegistryView.Registry64
                                            : RegistryView.Registry32;

            // A string switch matches exactly, so an unknown root name takes the default branch
            // and reads HKEY_LOCAL_MACHINE. For example, rootReg "HKLM" and rootReg
            // "hkey_current_user" both end up in LocalMachine.
            switch (rootReg)
            {
                case HKEYLOCALMACHINE:
                    regKeyToBeOpen = OpenRegistryBaseKey(RegistryHive.LocalMachine, registryView);
                    break;
                case HKEYCLASSESROOT:
                    regKeyToBeOpen = OpenRegistryBaseKey(RegistryHive.ClassesRoot, registryView);
                    break;
                case HKEYCURRENTUSER:
                    regKeyToBeOpen = OpenRegistryBaseKey(RegistryHive.CurrentUser, registryView);
                    break;
                case HKEYUSERS:
                    regKeyToBeOpen = OpenRegistryBaseKey(RegistryHive.Users, registryView);
                    break;
                case HKEYCURRENTCONFIG:
                    regKeyToBeOpen = OpenRegistryBaseKey(RegistryHive.CurrentConfig, registryView);
                    break;
                case HKEYDYNDATA:
                    regKeyToBeOpen = OpenRegistryBaseKey(RegistryHive.DynData, registryView);
                    break;
                default:
                    regKeyToBeOpen = OpenRegistryBaseKey(RegistryHive.LocalMachine, registryView);
                    break;
            }

            // regKeyToBeOpen is null here if OpenRegistryBaseKey failed. ReadRegistryValue passes
            // it to OpenRegistrySubKey, whose null-conditional call gives a null subkey, so the
            // result is an empty string rather than an exception.
            return ReadRegistryValue(regKeyToBeOpen, subKey, regKey);
        }

        /// <summary>
        /// this method reads the given registry value from the registry section
        /// and returns the registry key-value as string
        /// </summary>
        /// <param name="regSection">registry key - hkey_local_machine</param>
        /// <param name="subKey">Registry path folder - knowledgefolder</param>
        /// <param name="regKey">registry key-name</param>
        /// <returns>Registry value as a string</returns>
        private string ReadRegistryValue(RegistryKey regSection, string subKey, string regKey)
        {
            // Repeats the caller's argument check, so this path never asks OpenSubKey or GetValue
            // for an empty name.
            if (string.IsNullOrEmpty(subKey) || string.IsNullOrEmpty(regKey))
            {
                return string.Empty;
            }

            // The using block disposes only the subkey opened here; the hive key passed in as
            // regSection stays with the caller.
            using (RegistryKey registryView = OpenRegistrySubKey(regSection, subKey))
            {
                //As, registery validation if Code 2 fails we should check for registy validation failure instead for Code 3.
                //As we know SQLADAPTER class contians the code validation. 
                //but our design doest not have liberty to check, so we are handle the NullReferenceException issue..
                //Here, we are returning the empty sting by default.
                if (registryView == null || GetRegistryValue(registryView, regKey) == null)
                {
                    return string.Empty;
                }

                // The value is read again and converted with ToString, so non-string types come
                // back as text; a DWORD holding 1 is returned as "1". An existing value whose text
                // is empty also gives an empty string.
                return (!string.IsNullOrEmpty(GetRegistryValue(registryView, regKey)))
                           ? GetRegistryValue(registryView, regKey)
                           : string.Empty;
            }
        }

        /// <summary>
        /// This method reads a value from the specified registry section,
        /// The method checks whether the given value exists or not by calling
        /// method checkRegistryValue.
        /// If the value exists it will update, otherwise it will create a new registry value
        /// and set the value into it. (create & update operation)
        /// registry value example, version, cat_file name, batch_folder values.
        /// </summary>
        /// <param name="rootReg">registry key value hklm or hkcu</param>
        /// <param name="subKey">registry base path</param>
        /// <param name="regKey">registry key - cat_file_name</param>
        /// <param name="regValue">registry value - c:\cat_file.cat</param>
        public void SetRegistryValue(string rootReg, string subKey, string regKey, string regValue)
        {
            // Only ObjectDisposedException, SecurityException, IOException and
            // UnauthorizedAccessException are caught and logged. Any other exception from opening
            // or writing the key reaches the caller.
            try
            {
                // The three path parts must be non-empty, but regValue is only checked for null.
                // An empty string is therefore accepted and written as the value.
                if (!string.IsNullOrEmpty(rootReg)
                    && !string.IsNullOrEmpty(subKey)
                    && !string.IsNullOrEmpty(regKey) && (regValue != null))
                {
                    // TryGetValue maps the root name to a hive. A name that is not in
                    // m_RegistryHiveDictionary, including HKEY_DYN_DATA, falls back to
                    // LocalMachine.
                    RegistryHive rootRegHive;
                    //The same 64bit/32bit registry view that CheckRegistryValue reads
                    RegistryView registryView = m_EnvironmentAdapter.CheckIs64BitOs()
                                                    ? RegistryView.Registry64
                                                    : RegistryView.Registry32;

                    //Checking in Dictionary whether given rootreg exists.
                    using (RegistryKey registryKey = RegistryKey.OpenBaseKey(m_RegistryHiveDictionary.TryGetValue(rootReg, out rootRegHive)
                                                    ? rootRegHive
                                                    : RegistryHive.LocalMachine, registryView).CreateSubKey(subKey))
                    {
                        // CreateSubKey opens the key for writing if it exists and creates the
                        // missing parts of the path if it does not, so one call serves both update
                        // and create. A null result is only logged.
                        if (registryKey != null)
                        {
                            // Passing a string stores a registry string value and replaces any
                            // existing value of the same name, whatever its earlier type.
                            registryKey.SetValue(regKey, regValue);
                            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                "Setting Registry " + regKey + "=" + regValue + " in " + subKey);
                        }
                        else
                            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION,
                                MethodBase.GetCurrentMethod().Name,
                                "Registry value " + regValue + " could not be set to the Key \"" + regKey +
                                "\" in " + subKey + " in " + rootReg + " - NULL subKey");
                    }
                }
                else
                {
                    // Nothing is written when any argument fails the check; the method logs and
                    // returns normally.
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                        "NULL/Empty Registry value ");
                }
            }
            catch (ObjectDisposedException ode)
            {
                // Every catch logs the same message with the exception text appended and then
                // returns normally, so the caller never learns that the write failed.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION,
                    MethodBase.GetCurrentMethod().Name,
                    "Registry value " + regValue + " could not be set to the Key \"" + regKey +
                    "\" in " + subKey + " in " + rootReg + ode);
            }
            catch (SecurityException se)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION,
                    MethodBase.GetCurrentMethod().Name,
                    "Registry value " + regValue + " could not be set to the Key \"" + regKey +
                    "\" in " + subKey + " in " + rootReg + se);
            }
            catch (IOException ioe)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION,
                    MethodBase.GetCurrentMethod().Name,
                    "Registry value " + regValue + " could not be set to the Key \"" + regKey +
                    "\" in " + subKey + " in " + rootReg + ioe);
            }
            catch (UnauthorizedAccessException uae)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION,
                    MethodBase.GetCurrentMethod().Name,
                    "Registry value " + regValue + " could not be set to the Key \"" + regKey +
                    "\" in " + subKey + " in " + rootReg + uae);
            }
        }

        /// <summary>
        /// This method is used to fetch the Instance Name of all the Installed SQl Instance. 
        /// </summary>
        /// <param name="regKey"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetSqlInstances(string regKey)
        {
            // This dictionary is returned, still empty, only when regKey is null or empty; every
            // other outcome returns from inside the try.
            Dictionary<string, string> sqlInstances = new Dictionary<string, string>();
            try
            {
                RegistryView registryView = m_EnvironmentAdapter.CheckIs64BitOs()
                                            ? RegistryView.Registry64
                                            : RegistryView.Registry32;
                if (!string.IsNullOrEmpty(regKey))
                {
                    // The hive key opened here is used only to reach the instance-name subkey
                    // below.
                    RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);
                    // regKey is joined without a separator, so it must end in a backslash. For
                    // example, "SOFTWARE\Microsoft\Microsoft SQL Server\" gives
                    // "SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL".
                    using (RegistryKey rootKey = localMachineKey.OpenSubKey(regKey + @"Instance Names\SQL"))
                    {
                        // A missing subkey yields null rather than an empty dictionary. Callers
                        // therefore see an empty dictionary when regKey is empty, null for a
                        // missing key or a caught exception, and name-to-data pairs otherwise.
                        return rootKey == null ? null : GetInternalInstanceName(rootKey);
                    }
                }
            }
            catch (SecurityException se)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed Sql Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(se));
                // Each catch here logs and returns null, the same result as a missing key.
                return null;
            }
            catch (ObjectDisposedException ode)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed Sql Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(ode));
                return null;
            }
            catch (UnauthorizedAccessException u)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed Sql Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(u));
                return null;
            }
            catch (ArgumentException iae)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed Sql Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(iae));
                return null;
            }
            return sqlInstances;
        }

        /// <summary>
        /// This Method helps in fetching the Instance Name from the registry window
        /// Here we are getting the values what we filled previously - 
        /// Instance Name & Internal Instance Value.
        /// We can get the internal Instance Value using this Instance Name.
        /// </summary>
        /// <param name="key">regisitry Key</param>
        private Dictionary<string, string> GetInternalInstanceName(RegistryKey key)
        {
            try
            {
                Dictionary<string, string> instances = new Dictionary<string, string>();
                // Each value name under the key becomes a dictionary key, with its data as text
                // for the dictionary value. Value names within one registry key are unique, so Add
                // meets no duplicate.
                foreach (string valueName in key.GetValueNames())
                {
                    string valueData = key.GetValue(valueName).ToString();
                    // An entry with an empty name (the key's default value) or with empty data is
                    // skipped.
                    if (!string.IsNullOrEmpty(valueName) && !string.IsNullOrEmpty(valueData))
                    {
                        instances.Add(valueName, valueData);
                    }

                }
                // The dictionary may be empty when the key holds no usable values; null comes only
                // from the catches below.
                return instances;
            }
            catch (SecurityException se)
            {
                // An exception while enumerating or reading drops any entries already collected
                // and returns null instead of a partial dictionary.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed Sql Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(se));
                return null;
            }
            catch (ObjectDisposedException ode)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed Sql Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(ode));
                return null;
            }
            catch (UnauthorizedAccessException u)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed Sql Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(u));
                return null;
            }
            catch (IOException i)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed Sql Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(i));
                return null;
            }
        }

        //Determining whether registry entry exists or not.
        public bool RegistryOpenSubKey(string regKey)
        {
            // An empty path counts as absent, and the registry is not touched.
            if (string.IsNullOrEmpty(regKey))
            {
                return false;
            }
            try
            {

                // The view comes straight from Environment.Is64BitOperatingSystem, not from
                // m_EnvironmentAdapter, so replacing the adapter does not change which view this
                // method probes.
                RegistryView registryView = Environment.Is64BitOperatingSystem
                                            ? RegistryView.Registry64
                                            : RegistryView.Registry32;
                RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);
                // The key is opened read-only because only its existence is tested. A null result
                // means the path does not exist under HKEY_LOCAL_MACHINE in this view.
                RegistryKey regKeyLmKey = localMachineKey.OpenSubKey(regKey, false);
                if (regKeyLmKey == null)
                {
                    return false;
                }
                // The key is closed at once because only its existence matters. Reaching the end
                // of the try means it was found, and the method returns true.
                regKeyLmKey.Close();
            }
            catch (UnauthorizedAccessException uae)
            {
                // Access failures are reported as false, the same answer as a missing key, with
                // only the log telling them apart.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Accessing registry failed " +
                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(uae));
                return false;
            }
            catch (SecurityException se)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Accessing registry failed " +
                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(se));
                return false;
            }
            catch (ObjectDisposedException ode)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Accessing registry failed " +
                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ode));
                return false;
            }
            return true;
        }


        //To Delete the registry subtree(it deletes all the child) for the given key.
        public bool DeleteRegistrySubTree(string subKeyPath, string keyName)
        {
            // Both the parent path and the child name must be non-empty; otherwise nothing is
            // deleted and false is returned without logging.
            if (string.IsNullOrEmpty(subKeyPath) || string.IsNullOrEmpty(keyName))
            {
                return false;
            }
            try
            {
                // Always uses the 32-bit view of HKEY_LOCAL_MACHINE, whatever the operating
                // system, so subKeyPath is resolved as the 32-bit registry view presents it.
                RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                                                   RegistryView.Registry32);
                // The parent is opened writable because DeleteSubKeyTree needs write access to it.
                // A missing parent returns false without logging.
                using (RegistryKey childRegKey = localMachine.OpenSubKey(subKeyPath, true))
                {
                    if (childRegKey == null)
                    {
                        return false;
                    }
                    // Removes keyName and every key beneath it. If keyName does not exist,
                    // DeleteSubKeyTree throws ArgumentException, and the catch below logs it
                    // before the method returns false.
                    childRegKey.DeleteSubKeyTree(keyName);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                        "Deleted Registry entry   " + subKeyPath + "\\" + keyName);
                    return true;
                }
            }
            catch (ObjectDisposedException ode)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    " Couldn't Delete Registry entry   " + subKeyPath + "\\" + keyName + ode.Message);
            }
            catch (SecurityException se)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    " Couldn't Delete old Registry entry   " + subKeyPath + "\\" + keyName + se.Message);
            }
            catch (UnauthorizedAccessException uae)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    " Couldn't Delete old Registry entry   " + subKeyPath + "\\" + keyName + uae.Message);
            }
            catch (ArgumentException ae)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    " Couldn't find the registry path: " + subKeyPath + "\\" + keyName + ae.Message);
            }
            // Reached only after one of the caught exceptions; success returns true from inside
            // the using block.
            return false;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// this method opens the specified registry view and returns the registry key view
        /// </summary>
        /// <param name="registryHive">regitry values hkcu and hklm</param>
        /// <param name="registryView">specifies if the view 32/64 bit registry view</param>
        /// <returns></returns>
        private RegistryKey OpenRegistryBaseKey(RegistryHive registryHive, RegistryView registryView)
        {
            try
            {
                // The caught exceptions are logged and turned into null. CheckRegistryValue passes
                // that null on to ReadRegistryValue, which ends with an empty string.
                return RegistryKey.OpenBaseKey(registryHive, registryView);
            }
            catch (ArgumentException ex)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    " Couldn't open RegistryBase key " + Siemens.SQLStarter.ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ex));
                return null;
            }
            catch (UnauthorizedAccessException uae)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    " Couldn't open RegistryBase key " + Siemens.SQLStarter.ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(uae));
                return null;
            }
            catch (SecurityException se)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    " Couldn't open RegistryBase key " + Siemens.SQLStarter.ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(se));
                return null;
            }
        }


        /// <summary>
        /// This method reads the children for the given registry key.
        /// </summary>
        /// <param name="registryKey">Registry key - HKLM</param>
        /// <param name="subKey">Registry Key Path</param>
        /// <returns>Registry key children</returns>
        private RegistryKey OpenRegistrySubKey(RegistryKey registryKey, string subKey)
        {
            try
            {
                // The null-conditional call turns a null base key from OpenRegistryBaseKey into a
                // null subkey instead of an exception. The subkey is opened read-only.
                return registryKey?.OpenSubKey(subKey);
            }
            catch (ObjectDisposedException ode)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    " Couldn't open RegistrySubKey " + Siemens.SQLStarter.ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ode));
                return null;
            }
            catch(SecurityException se)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    " Couldn't open RegistrySubKey " + Siemens.SQLStarter.ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(se));
                return null;
            }
        }

        /// <summary>
        /// This method get the value for the given key.
        /// Simiarly registry string, registry - int, registry - byte[]
        /// For this current application we are using 
        /// </summary>
        /// <param name="registryKey">Registry - HKLM</param>
        /// <param name="keyname">Registry keyname</param>
        /// <returns></returns>
        private string GetRegistryValue(RegistryKey registryKey, string keyname)
        {
            try
            {
                // A null key or a missing value gives null, which ReadRegistryValue treats as
                // absent. GetValue without options expands environment variables in expandable
                // string values, so the text returned is the expanded form.
                return registryKey != null
                           ? (registryKey.GetValue(keyname) != null
                               ? registryKey.GetValue(keyname).ToString()
                               : null)
                           : null;
            }
            catch (SecurityException se)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    " Couldn't read registry value : " + keyname +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(se));
                return null;
            }
            catch (IOException ioe)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    " Couldn't read registry value : " + keyname +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(ioe));
                return null;
            }
            catch (UnauthorizedAccessException uae)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    " Couldn't read registry value : " + keyname +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(uae));
                return null;
            }
            catch (ObjectDisposedException ode)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    " Couldn't read registry value : " + keyname +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(ode));
                return null;
            }
        }
        #endregion


        /// <summary>
        /// It checks that the Reporting service instance is installed for the the corresponding /default SQl instance or not.
        /// </summary>
        /// <param name="instanceName"></param>
        /// <param name="isX86"></param>
        /// <returns></returns>
        public bool IsReportingServiceInstalled(string instanceName, bool isX86)
        {
            try
            {
                // The view comes from the adapter, while isX86 separately chooses between the
                // Wow6432Node path and the native path inside that view, so both settings decide
                // where the lookup lands.
                RegistryView registryView = m_EnvironmentAdapter.CheckIs64BitOs()
                                            ? RegistryView.Registry64
                                            : RegistryView.Registry32;
                if (!string.IsNullOrEmpty(instanceName))
                {

                    // With isX86 true the key read is SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL
                    // Server\Instance Names\RS; with false it is Software\Microsoft\Microsoft SQL
                    // Server\Instance Names\RS. The differing capitals do not matter, because
                    // registry key names are case-insensitive.
                    string sqlServerString = isX86 ? @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\" :
                                                @"Software\Microsoft\Microsoft SQL Server\";
                    RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);
                    using (RegistryKey rootKey = localMachineKey.OpenSubKey(sqlServerString + @"Instance Names\RS"))
                    {
                        if (rootKey == null)
                            return false;
                        foreach (string valueName in rootKey.GetValueNames())
                        {
                            // Only value names are compared, ignoring case, so an instance counts
                            // as installed when its name is listed under the RS key, whatever data
                            // it holds.
                            if (valueName.Equals(instanceName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (SecurityException se)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed RS Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(se));
                return false;
            }
            catch (ObjectDisposedException ode)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed RS Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(ode));
                return false;
            }
            catch (UnauthorizedAccessException u)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed RS Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(u));
                return false;
            }
            catch (ArgumentException iae)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Fetching Installed RS Instance Failed " +
                                    Siemens.SQLStarter.ExceptionHandler.ExceptionInfo
                                                     .GetFormattedExceptionMessage(iae));
                return false;
            }
            // Reached when instanceName is empty or when no value name under the RS key matches
            // it.
            return false;

        }
    }
}
