namespace Siemens.SQLStarter.CustomAttributes 
{
    using System;

    public class DisplayName : Attribute
    {
        public string Name { get; set; }
    }
}
