/*
 * Marks a class or property with the name used for it in INI sections and keys.
 */
namespace Siemens.SQLStarter.CustomAttributes 
{
    using global::System;

    public class DisplayName : Attribute
    {
        /// <summary>
        /// Read by reflection and compared with section and key names.
        /// </summary>
        public string Name { get; set; }
    }
}
