// Stands in for WMI where there is none (Mono on Linux): only what HwInfo.LoadCPUInfo calls.
// Win32_Processor is answered from /proc/cpuinfo, one object per physical package; any other
// class gives no objects.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private string _className;

        public ManagementObjectSearcher(string query)
        {
            _className = query.Substring(query.ToLowerInvariant().LastIndexOf(" from ") + 6).Trim();
        }

        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection objects = new ManagementObjectCollection();
            if (!string.Equals(_className, "Win32_Processor", StringComparison.OrdinalIgnoreCase)) return objects;

            // Entries are separated by blank lines; each line is "field : value".
            List<Dictionary<string, string>> entries = new List<Dictionary<string, string>>();
            Dictionary<string, string> entry = null;
            foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
            {
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    entry = null;
                    continue;
                }
                if (entry == null) entries.Add(entry = new Dictionary<string, string>());
                entry[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }

            // One package where "physical id" is absent.
            foreach (var package in entries.Where(e => e.ContainsKey("processor")).GroupBy(e => Field(e, "physical id")))
            {
                Dictionary<string, string> first = package.First();
                string cores = Field(first, "cpu cores");
                ManagementObject obj = new ManagementObject();
                obj.Add("DeviceID", "CPU" + objects.Count);
                obj.Add("Name", Field(first, "model name"));
                obj.Add("Manufacturer", Field(first, "vendor_id"));
                obj.Add("NumberOfCores", cores == null ? (uint)package.Count() : uint.Parse(cores));
                obj.Add("NumberOfLogicalProcessors", (uint)package.Count());
                objects.Add(obj);
            }
            return objects;
        }

        // Nothing native is held here.
        public void Dispose()
        {
        }

        private static string Field(Dictionary<string, string> entry, string name)
        {
            string value;
            return entry.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>
    /// The collection derives from List here, so it can be indexed and added to, unlike the real
    /// collection, which is only enumerable. Its Dispose does nothing, while the real one releases
    /// the WMI objects it holds.
    /// </summary>
    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private List<PropertyData> _properties = new List<PropertyData>();

        public object this[string propertyName]
        {
            // A property name that is absent throws InvalidOperationException from First here,
            // whereas System.Management throws ManagementException.
            get { return _properties.First(p => p.Name == propertyName).Value; }
        }

        public IEnumerable<PropertyData> Properties
        {
            get { return _properties; }
        }

        internal void Add(string name, object value)
        {
            _properties.Add(new PropertyData { Name = name, Value = value });
        }
    }

    public class PropertyData
    {
        public string Name { get; internal set; }
        public object Value { get; internal set; }
    }
}
