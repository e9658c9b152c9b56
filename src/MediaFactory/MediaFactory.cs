/*
 * Attaches an inventory and a version-specific command set to an existing SqlMedia.
 */
using Siemens.SQLStarter.Inventory;

namespace Siemens.SQLStarter.MediaFactory
{
    public class MediaFactory
    {

        /// <summary>
        /// Changes and returns the same sqlMedia passed in, and returns null without changes when
        /// either argument or the inventory data is null. Sql2005 gets DataSet2005, Sql2017 gets
        /// DataSet2017, and any other version keeps the DataSet2014 default.
        /// </summary>
        public static Siemens.SQLStarter.Media.SqlMedia GetSqlMedia(IInventory inventory, Siemens.SQLStarter.Media.SqlMedia sqlMedia)
        {
            if (inventory == null || sqlMedia == null || inventory.InventoryData == null)
                return null;

            sqlMedia.Inventory = inventory;
            //default initialization
            sqlMedia.DataSet = new Siemens.SQLStarter.Media.DataSet2014();
            if (inventory.InventoryData.Version == SqlMediaVersionEdition.Version.Sql2005)
            {
                sqlMedia.DataSet = new Siemens.SQLStarter.Media.DataSet2005();
            }
            else if (inventory.InventoryData.Version == SqlMediaVersionEdition.Version.Sql2017)
            {
                sqlMedia.DataSet = new Siemens.SQLStarter.Media.DataSet2017();
            }


            return sqlMedia;
        }
    }
}
