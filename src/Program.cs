/*
 * Gathers CPU usage, free RAM, the core count, each Win32_Processor property and the version of
 * each Office application into one DebugData. It then prints each row to the console with
 * tab-separated fields. When a path is given as the first argument, it also writes the rows to
 * that path as XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace WaDebugTool
{
    class Program
    {
        public static void Main(string[] args)
        {
            HwInfo hw = new HwInfo();
            DebugData data = new DebugData();
            data.Add("CPU usage", hw.getCurrentCpuUsage(), "");
            data.Add("Available RAM", hw.getAvailableRAM(), "");
            data.Add("Cores", hw.cores, "");
            foreach (KeyValuePair<string, string> info in hw._cpuinfo)
            {
                data.Add(info.Key, info.Value, "Win32_Processor");
            }
            foreach (OfficeComponent com in Enum.GetValues(typeof(OfficeComponent)))
            {
                string version;
                // An application that is not found still gets a row, with an empty value and a
                // note, so each OfficeComponent appears.
                if (hw.office.TryGetVersion(com, out version)) data.Add(com, version, "");
                else data.Add(com, "", "not installed");
            }

            foreach (Row row in data.Rows)
            {
                Console.WriteLine(string.Join("\t", row.toObjects()));
            }
            if (args.Length > 0)
            {
                // StreamWriter overwrites any existing file at this path.
                using (StreamWriter writer = new StreamWriter(args[0]))
                {
                    new XmlSerializer(typeof(DebugData)).Serialize(writer, data);
                }
            }
        }
    }
}
