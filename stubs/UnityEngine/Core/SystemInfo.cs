// Engine stand-in: SystemInfo, answering as a plain Android device.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return "Generic Android Device"; } }
        public static string graphicsDeviceName { get { return "Generic GPU"; } }
        public static string processorType { get { return "ARMv7 VFPv3 NEON"; } }
        public static int systemMemorySize { get { return 2048; } }
        public static string operatingSystem { get { return "Android OS 7.0 / API-24"; } }
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] h = MD5.HashData(Encoding.UTF8.GetBytes("device:" + Environment.MachineName + ":" + Environment.UserName));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
        /// <summary>
        /// Every format is reported as supported, whereas Unity answers false for formats the
        /// graphics device lacks.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public struct LayerMask
    {
        static readonly string[] s_names = new string[32];
        static LayerMask()
        {
            s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
        }

        // The project's own layer names are not known: each new name takes the next free user layer (8..31).
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_names)
            {
                for (int i = 0; i < 32; i++) if (s_names[i] == layerName) return i;
                // Unity gives -1 for an undefined name instead.
                for (int i = 8; i < 32; i++) if (s_names[i] == null) { s_names[i] = layerName; return i; }
            }
            return -1;
        }
    }
}
