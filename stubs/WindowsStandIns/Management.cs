// Stand-in for the WMI service behind System.Management, which Mono does not implement (Get() throws
// NotImplementedException). Only what PreRequisite calls: a query answers Win32_Processor with this machine's
// processor, read from /proc/cpuinfo; a class it knows nothing of gives an empty collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    /// <summary>Runs a WQL "SELECT * FROM class" query.</summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string m_ClassName;

        public ManagementObjectSearcher(string queryString)
        {
            // Only the last word of the query is used, so any WHERE clause is ignored here. The
            // real searcher applies it.
            m_ClassName = queryString.Split(' ').Last();
        }

        public ManagementObjectCollection Get()
        {
            var objects = new List<ManagementObject>();
            if (m_ClassName.Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
                objects.Add(new ManagementObject(new PropertyData("Name", ReadProcessorName())));
            return new ManagementObjectCollection(objects);
        }

        /// <summary>Nothing to release: no WMI connection is opened.</summary>
        public void Dispose()
        {
        }

        private static string ReadProcessorName()
        {
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in File.ReadAllLines("/proc/cpuinfo"))
            {
                var colon = line.IndexOf(':');
                if (colon > 0 && !fields.ContainsKey(line.Substring(0, colon).Trim()))
                    fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string name;
            if (fields.TryGetValue("model name", out name))
                return name;
            if (fields.TryGetValue("CPU implementer", out name))
                return "CPU implementer " + name + ", part " + (fields.ContainsKey("CPU part") ? fields["CPU part"] : "?");
            return null;
        }
    }

    /// <summary>The objects a query found.</summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> m_Objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            m_Objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Objects.GetEnumerator();
        }

        /// <summary>Nothing to release: the objects are plain values.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>One WMI object; its property names are compared case-blind, as WMI does.</summary>
    public class ManagementObject
    {
        private readonly PropertyData[] m_Properties;

        internal ManagementObject(params PropertyData[] properties)
        {
            m_Properties = properties;
        }

        public IEnumerable Properties
        {
            get { return m_Properties; }
        }

        public object this[string propertyName]
        {
            get
            {
                var property = m_Properties.FirstOrDefault(p => p.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase));
                // An unknown property gives null here, while the real indexer throws
                // ManagementException.
                return property == null ? null : property.Value;
            }
        }
    }

    /// <summary>A property of a WMI object.</summary>
    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
