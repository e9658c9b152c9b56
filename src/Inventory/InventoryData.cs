/*
 * Plain data record for one SQL Server instance or media: version, edition, bitness, instance name
 * and service pack.
 */
namespace Siemens.SQLStarter.Inventory
{
    public class InventoryData
    {
        public SqlMediaVersionEdition.Version Version { get; set; }

        public SqlMediaVersionEdition.Edition Edition { get; set; }

        public bool IsX86 { get; set; }

        public string InstanceName { get; set; }

        public string ServicePack { get; set; }
    }
}
