/*
 * These xUnit tests cover the tool end to end and in parts. Main's XML output is read back with
 * the same serializer. OfficeInfo is pointed, through App Paths registry entries, at this test
 * assembly and at the tool's own assembly, whose file versions differ. HwInfo's formatted strings
 * are parsed back to numbers, and DebugData.Add is checked for argument handling. The registry
 * test writes keys under both the current user and the local machine and deletes them in finally,
 * whatever the asserts do.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using Xunit;

namespace WaDebugTool.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainPrintsAndSavesTheRows()
        {
            // GetTempFileName creates an empty file; Main overwrites it through its first
            // argument, and the finally block deletes it.
            string path = Path.GetTempFileName();
            try
            {
                Program.Main(new[] { path });
                DebugData data;
                using (StreamReader reader = new StreamReader(path))
                {
                    data = (DebugData)new XmlSerializer(typeof(DebugData)).Deserialize(reader);
                }
                string[] items = data.Rows.Select(r => r.Item).ToArray();
                Assert.Contains("Cores", items);
                // Main adds the Office rows last, in the enum's declared order, so they are the
                // final four items however many CPU rows came before.
                Assert.Equal(new[] { "Word", "Excel", "PowerPoint", "Outlook" }, items.Skip(items.Length - 4));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class OfficeInfoTests
    {
        /// <summary>
        /// This path is relative to the root key; each application's entry is a subkey named after
        /// its exe, holding the file path as its default value.
        /// </summary>
        const string AppPath = @"Software\Microsoft\Windows\CurrentVersion\App Paths\";

        static void SetEntry(RegistryKey root, string app, string path)
        {
            using (RegistryKey key = root.CreateSubKey(AppPath + app))
            {
                // A null path leaves the key with no default value, which is how the fallback case
                // below is set up.
                if (path != null) key.SetValue(string.Empty, path);
            }
        }

        [Fact]
        public void TryGetVersionReadsTheAppPathsEntry()
        {
            string testFile = typeof(OfficeInfoTests).Assembly.Location;   // FileVersion 16.0.0.0
            string toolFile = typeof(OfficeInfo).Assembly.Location;        // FileVersion 1.0.0.0
            OfficeInfo office = new OfficeInfo();
            string version;
            try
            {
                // Per-user wins over machine-wide.
                SetEntry(Registry.LocalMachine, "winword.exe", toolFile);
                // The two roots point at files with different majors, so getting "2016", the name
                // for major 16, shows that the per-user entry was read.
                SetEntry(Registry.CurrentUser, "winword.exe", testFile);
                Assert.True(office.TryGetVersion(OfficeComponent.Word, out version));
                Assert.Equal("2016", version);

                // A per-user entry with no default value falls back to the machine-wide one,
                // whose major 1 is not in the map and is given as its number.
                SetEntry(Registry.CurrentUser, "excel.exe", null);
                SetEntry(Registry.LocalMachine, "excel.exe", toolFile);
                Assert.True(office.TryGetVersion(OfficeComponent.Excel, out version));
                Assert.Equal("1", version);

                // An entry whose file is missing is not found.
                SetEntry(Registry.CurrentUser, "outlook.exe", testFile + ".missing");
                // A failed lookup still sets the out value to the empty string rather than null.
                Assert.False(office.TryGetVersion(OfficeComponent.Outlook, out version));
                Assert.Equal(string.Empty, version);
            }
            finally
            {
                // Passing false lets cleanup skip keys that were never made because an earlier
                // assert failed.
                foreach (RegistryKey root in new[] { Registry.CurrentUser, Registry.LocalMachine })
                {
                    foreach (string app in new[] { "winword.exe", "excel.exe", "outlook.exe" })
                    {
                        root.DeleteSubKeyTree(AppPath + app, false);
                    }
                }
            }
        }
    }

    public class HwInfoTests
    {
        [Fact]
        public void CpuUsageIsAPercentage()
        {
            string usage = new HwInfo().getCurrentCpuUsage();
            Assert.EndsWith("%", usage);
            // Parse throws on a non-number, and that throw is what fails the test; the parsed
            // value is ignored.
            float.Parse(usage.TrimEnd('%'));
        }

        [Fact]
        public void AvailableRamIsInMegabytes()
        {
            string ram = new HwInfo().getAvailableRAM();
            Assert.EndsWith("MB", ram);
            // This strips the two-character MB suffix before parsing.
            float.Parse(ram.Substring(0, ram.Length - 2));
        }

        [Fact]
        public void LoadCPUInfoCountsCoresOnce()
        {
            HwInfo hw = new HwInfo();
            int cores = hw.cores;
            Assert.True(cores > 0);
            Assert.True(hw._cpuinfo.ContainsKey("NumberOfCores"));
            // Construction has already filled cores, so a second load must set the count rather
            // than add to it.
            hw.LoadCPUInfo();
            Assert.Equal(cores, hw.cores);
        }
    }

    public class DebugDataTests
    {
        [Fact]
        public void AddKeepsItemValueAndNoteInOrder()
        {
            DebugData data = new DebugData();
            // The fourth element is ignored, and the value 4 is stored as the string "4"; Add
            // returns the very array it was given.
            object[] objs = { "Cores", 4, "note", "extra" };
            Assert.Same(objs, data.Add(objs));
            Assert.Equal(new object[] { "Cores", "4", "note" }, data.Rows.Single().toObjects());
            // Two arguments throw a plain Exception with this message, and the failed call adds no
            // row, as the next assert checks.
            Assert.Equal("wrong parameters", Assert.Throws<System.Exception>(() => data.Add("a", "b")).Message);
            Assert.Single(data.Rows);
        }
    }
}
