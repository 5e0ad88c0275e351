// Stand-in for UnityEngine.SystemInfo: read from this machine.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;

        public static string operatingSystem => Environment.OSVersion.ToString();

        public static int processorCount => Environment.ProcessorCount;
    }
}
