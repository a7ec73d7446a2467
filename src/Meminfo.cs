using System;
using System.IO;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Reads the system memory figures (kB) from /proc/meminfo, as the Android plugin did from the
    /// same file.
    /// </summary>
    public static class Meminfo
    {
        public struct meminf
        {
            public int memtotal;
            public int memfree;
            public int memavailable;
        }

        public static meminf minf = new meminf();

        /// <summary>
        /// Fills minf; false when the file cannot be read.
        /// </summary>
        public static bool getMemInfo()
        {
            try
            {
                foreach (string line in File.ReadAllLines("/proc/meminfo"))
                {
                    string[] parts = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 2 || !int.TryParse(parts[1], out int value))
                    {
                        continue;
                    }

                    switch (parts[0])
                    {
                        case "MemTotal": minf.memtotal = value; break;
                        case "MemFree": minf.memfree = value; break;
                        case "MemAvailable": minf.memavailable = value; break;
                    }
                }
                return minf.memtotal > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void gc_Collect()
        {
            GC.Collect();
        }
    }
}
