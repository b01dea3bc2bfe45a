// Stand-in for the engine's UnityEngine.SystemInfo: a plain Android phone's answers.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Phone";
        public static string operatingSystem => "Android OS 8.0.0 / API-26";
        public static string processorType => "ARMv7 VFPv3 NEON";
        public static int systemMemorySize => 3072;
        public static bool supportsVibration => true;
    }

}
