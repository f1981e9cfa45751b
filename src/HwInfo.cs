/*
 * Gathers machine details for a debug report. OfficeInfo finds an Office application's executable
 * through the registry App Paths entries, reads the file's major version and maps it to a release
 * name. HwInfo samples CPU load and free memory through performance counters, and fills a
 * dictionary of property name to text from the WMI processor objects. The HwInfo constructor
 * creates an OfficeInfo and loads the processor data once; calling LoadCPUInfo again refreshes
 * that data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace WaDebugTool
{
    class OfficeInfo
    {
        /// <summary>
        /// Keyed by the executable's file major version. Gaps such as 13 have no entry, so
        /// TryGetVersion reports those versions as plain numbers.
        /// </summary>
        private Dictionary<int, string> _mapFileVersToProductVers = null;

        public OfficeInfo()
        {
            _mapFileVersToProductVers = new Dictionary<int, string>()
            {
                {7,  "97"  },
                {8,  "98"  },
                {9,  "2000"},
                {10, "XP"  },
                {11, "2003"},
                {12, "2007"},
                {14, "2010"},
                {15, "2013"},
                {16, "2016"},
            };
        }

        /// <summary>
        /// Resolves the executable path, reads its major version and names it. For example, 16
        /// gives "2016" and 17 gives "17". A missing or unreadable file gives 0, which is not a
        /// key, so the method returns false and leaves version empty.
        /// </summary>
        public bool TryGetVersion(OfficeComponent com, out string version)
        {
            version = string.Empty;

            string strVer;
            int ver = GetMajorVersion(GetComponentPath(com));
            if (_mapFileVersToProductVers.TryGetValue(ver, out strVer))
            {
                version = strVer;
                return true;
            }
            else if (ver > 0)
            {
                version = ver.ToString();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries the per-user App Paths entry first and uses the machine-wide one only when that
        /// finds nothing. Returns an empty string if neither entry holds a default value. An enum
        /// value outside the four cases leaves app empty, so the key opened is App Paths itself.
        /// </summary>
        private string GetComponentPath(OfficeComponent _component)
        {
            string componentPath = string.Empty;
            string app = string.Empty;

            switch (_component)
            {
                case OfficeComponent.Word:
                    app = @"winword.exe";
                    break;
                case OfficeComponent.Excel:
                    app = @"excel.exe";
                    break;
                case OfficeComponent.PowerPoint:
                    app = @"powerpnt.exe";
                    break;
                case OfficeComponent.Outlook:
                    app = @"outlook.exe";
                    break;
            }
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
            try
            {
                key = key.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + app, false);
                // The default, unnamed value holds the full executable path. If that value is
                // missing, ToString throws and the empty catch leaves the result empty.
                if (key != null) componentPath = key.GetValue(string.Empty).ToString();
            }
            catch { }
            if (key != null) key.Close();

            key = Microsoft.Win32.Registry.LocalMachine;
            if (string.IsNullOrEmpty(componentPath))
            {
                try
                {
                    key = key.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + app, false);
                    if (key != null) componentPath = key.GetValue(string.Empty).ToString();
                }
                catch { }
            }

            // When the machine-wide lookup is skipped this is the root key.
            if (key != null) key.Close();

            return componentPath;
        }

        private int GetMajorVersion(string _path)
        {
            int ver = 0;
            // An empty path from a failed lookup makes File.Exists false, so no version read is
            // attempted and the method returns 0.
            if (File.Exists(_path))
            {
                try
                {
                    ver = FileVersionInfo.GetVersionInfo(_path).FileMajorPart;
                }
                catch { }
            }
            return ver;
        }
    }

    class HwInfo
    {
        private PerformanceCounter _cpuCounter;
        private PerformanceCounter _ramCounter;
        public int cores;
        public Dictionary<string, string> _cpuinfo;
        public OfficeInfo office;

        public HwInfo()
        {
            // The "_Total" instance combines all logical processors into one figure.
            _cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
            _ramCounter = new PerformanceCounter("Memory", "Available MBytes");
            _cpuinfo = new Dictionary<string, string>();
            office = new OfficeInfo();
            LoadCPUInfo();
        }

        /// <summary>
        /// A rate counter's first NextValue has no earlier sample and returns 0. So the method
        /// reads once, waits one second and reads again, and callers block for that second.
        /// </summary>
        public string getCurrentCpuUsage()
        {
            _cpuCounter.NextValue();
            System.Threading.Thread.Sleep(1000);
            return _cpuCounter.NextValue() + "%";
        }

        public string getAvailableRAM()
        {
            // A single reading of the megabytes available at the moment of the call.
            return _ramCounter.NextValue() + "MB";
        }

        /// <summary>
        /// Reads every Win32_Processor instance. On a multi-socket machine, cores is the sum over
        /// all sockets, while each dictionary entry keeps the value from the last instance read.
        /// Any error, such as a missing NumberOfCores, is logged and stops the loop, so the fields
        /// keep whatever was gathered before it.
        /// </summary>
        public void LoadCPUInfo()
        {
            _cpuinfo.Clear();
            cores = 0;
            string className = @"Win32_Processor";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"select * from " + className);
            ManagementObjectCollection collection = null;
            try
            {
                collection = searcher.Get();
                foreach (ManagementObject managementObject in collection)
                {
                    // Adds up across sockets; reset above with _cpuinfo.
                    cores += int.Parse(managementObject["NumberOfCores"].ToString());
                    foreach (PropertyData propertyData in managementObject.Properties)
                    {
                        // Null and empty values are skipped, so those properties get no key at
                        // all.
                        if (propertyData.Value == null || propertyData.Value.ToString() == "") continue;

                        switch (propertyData.Value.GetType().ToString())
                        {
                            // Array values are joined with a space after each element, so
                            // {"a","b"} becomes "a b " with a trailing space.
                            case @"System.String[]":
                                string[] StrData = (string[])propertyData.Value;
                                string StrValues = "";
                                foreach (string str in StrData)
                                {
                                    StrValues += str + " ";
                                }
                                _cpuinfo[propertyData.Name] = StrValues;
                                break;

                            case @"System.UInt16[]":
                                ushort[] UshData = (ushort[])propertyData.Value;
                                string UshValues = "";
                                foreach (ushort Ush in UshData)
                                {
                                    UshValues += Ush.ToString() + " ";
                                }
                                _cpuinfo[propertyData.Name] = UshValues;
                                break;

                            default:
                                _cpuinfo[propertyData.Name] = propertyData.Value.ToString();
                                break;
                        }//switch
                    }//foreach
                }//foreach
            }//try
            catch (Exception ex)
            {
                Singleton<WaLogger>.Instance.Error("can't get data because of the followeing error " + ex.Message);
            }//catch
            finally
            {
                // Both WMI objects are released even when the loop ends in an error.
                if (collection != null) collection.Dispose();
                searcher.Dispose();
            }
        }
    }
}
