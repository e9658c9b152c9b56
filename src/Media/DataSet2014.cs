/*
 * Command set that adds nothing to DataSet; the factory uses it as the default.
 */
using Siemens.SQLStarter.Data;

namespace Siemens.SQLStarter.Media
{
    public class DataSet2014 : DataSet
    {
        public DataSet2014()
        { }

    }
}
