namespace Siemens.SQLStarter.Inventory
{
    using global::System.Collections.Generic;
    using Data;

    /// <summary>
    /// define MediaType and it's Edition
    /// </summary>
    public static class SqlMediaVersionEdition
    {
        // sql media version
        public enum Version
        {
            /// <summary>
            /// Numbering starts at 1, so an unset value (0) matches no member and can be told apart
            /// from a real version.
            /// </summary>
            Sql2005 = 1,

            Sql2008,

            Sql2008R2,

            Sql2012,

            Sql2014,

            Sql2016,
            
            /// <summary>
            /// Each member counts up from the one before, so Sql2016 is 6 and this is 7. Add newer
            /// versions after it so that existing values do not shift.
            /// </summary>
            Sql2017
        }

        // sql media edition
        public enum Edition
        {
            /// <summary>
            /// Starts at 1, so 0 means no edition was set.
            /// </summary>
            Express = 1,

            /// <summary>
            /// Implicitly 2, one more than Express.
            /// </summary>
            Standard
        }
    }

    /// <summary>
    /// Inventory interface from IPlatformInventory
    /// </summary>
    public interface IInventory
    {
        /// <summary>
        /// Gets or sets the property values to be used by other functions
        /// </summary>
        InventoryData InventoryData { get; set; }

        /// <summary>
        /// Load the instance and its property values
        /// </summary>
        /// <returns>returns inventory data</returns>
        InventoryData LoadInventory(StarterConfig starterConfig);

        /// <summary>
        /// Pass list of supported inventory, that are there on the current machine
        /// </summary>
        /// <returns>return a list of platform specific object that are installed on the machine</returns>
        List<IInventory> GetInventory(bool logValues);

        /// <summary>
        /// List all DLL versions.
        /// </summary>
        /// <returns>version read from configuration file and the dll present in a dictionary of string values</returns>
        Dictionary<string, string> GetVersions();
    }
}
