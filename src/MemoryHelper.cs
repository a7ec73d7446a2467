/*
 * Reports the working set of the current process in whole megabytes, read through
 * System.Diagnostics.Process.
 */
using System.Diagnostics;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Memory used by this process, in MB.
    /// </summary>
    public static class MemoryHelper
    {
        public struct MemInfo
        {
            public int memused;
        }

        public static MemInfo GetMemInfo()
        {
            using (Process process = Process.GetCurrentProcess())
            {
                // Integer division rounds down, so 157,286,399 bytes report 149 MB.
                return new MemInfo { memused = (int)(process.WorkingSet64 / (1024 * 1024)) };
            }
        }
    }
}
