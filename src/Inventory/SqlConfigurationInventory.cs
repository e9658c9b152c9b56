/*
 * Builds the inventory of the SQL Server instance that the starter configuration asks for, so it
 * can be compared with what is installed. LoadInventory fills the InventoryData created in the
 * constructor from the configured instance name, the media service pack, the edition and version
 * packed into the media server type, and the x86 option. It returns that object, or null when
 * parsing fails.
 */
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.Dependency.Logger;
using System;
using System.Collections.Generic;
using System.Reflection;
using Log = Siemens.SQLStarter.Dependency.Logger.Log;

namespace Siemens.SQLStarter.Inventory
{
    public class SqlConfigurationInventory : IInventory
    {
        private InventoryData m_InventoryData;

        private ILogger m_Logger;

        public SqlConfigurationInventory(ILogger logger)
        {
            m_InventoryData = new InventoryData();
            m_Logger = logger;
        }

        public InventoryData InventoryData
        {
            get { return m_InventoryData; }
            set { m_InventoryData = value; }
        }

        public InventoryData LoadInventory(StarterConfig starterConfig)
        {
            try
            {
                m_InventoryData.InstanceName = starterConfig.Options.SqlServerInstanceName;
                string isx86 = null;
                m_InventoryData.ServicePack = starterConfig.MediaInfo.SqlServicePackVersion;
                string sqlversionEdition = starterConfig.MediaInfo.SqlSvrType;
                // When SqlSvrType is empty, this array keeps only null entries, so the check below
                // skips parsing and Edition and Version keep their earlier values.
                var sqlInfo = new string[32768];
                if (!String.IsNullOrEmpty(sqlversionEdition))
                {
                    sqlInfo = sqlversionEdition.Split('_');
                }
                // For a value like "Express_2014", Edition is parsed from "Express" and Version
                // from "Sql2014", ignoring case; parts after the second are ignored, and a name
                // missing from the enum throws ArgumentException.
                if (sqlInfo.Length > 1 && !String.IsNullOrEmpty(sqlInfo[0]) && !String.IsNullOrEmpty(sqlInfo[1]))
                {
                    m_InventoryData.Edition = (SqlMediaVersionEdition.Edition)Enum.Parse(typeof(SqlMediaVersionEdition.Edition), sqlInfo[0], true);
                    m_InventoryData.Version = (SqlMediaVersionEdition.Version)Enum.Parse(typeof(SqlMediaVersionEdition.Version), "Sql" + sqlInfo[1], true);
                }
                if (!string.IsNullOrEmpty(starterConfig.Options.X86))
                {
                    // Quotes are stripped, so an option written as "\"true\"" is read as true.
                    isx86 = (starterConfig.Options.X86).Replace("\"", string.Empty);
                }
                if (!String.IsNullOrEmpty(isx86))
                {
                    // Any other non-empty value sets false; an empty option leaves IsX86
                    // unchanged.
                    m_InventoryData.IsX86 = isx86.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                }
            }
            catch (OverflowException exception)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, ("Loading SQL Config Inventory for Media Compare Failed "
                            + ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(exception)));
                // Instance name and service pack may already be written into the object before the
                // failure; callers only see null.
                return null;
            }
            catch (ArgumentException exception)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, ("Loading SQL Config Inventory for Media Compare Failed "
                           + ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(exception)));
                return null;
            }
            // Each call updates and returns the same object rather than a new one.
            return InventoryData;
        }


        public List<IInventory> GetInventory(bool logValues)
        {
            return null;
        }

        public Dictionary<string, string> GetVersions()
        {
            return null;
        }
    }
}
