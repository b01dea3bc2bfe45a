// Stand-in for the engine's UnityEngine.SystemInfo: a plain Android phone's answers.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Phone";
        public static string deviceName => "stand-in";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000001";
        public static string operatingSystem => "Android OS 8.0.0 / API-26";
        public static string processorType => "ARMv7 VFPv3 NEON";
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => 3072;
        public static int graphicsMemorySize => 512;
        public static string graphicsDeviceName => "Stand-in GPU";
        public static bool supportsVibration => true;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => true;
        public static bool supportsLocationService => false;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
}
