// Stand-in for Unity's engine (UnityEngine): Application (scene loading at the end of the frame, data path,
// platform, Quit), RuntimePlatform and SystemInfo.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        internal static string s_loaded_level_name = "";

        public static string loadedLevelName => s_loaded_level_name;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath => Host.DataPath;

        public static void LoadLevel(string name) => Runtime.RequestLoad(name, null);
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            Runtime.RequestLoad(name, op);
            return op;
        }

        // the player quits at the end of this frame
        public static void Quit() => Runtime.s_quit_requested = true;
    }

    public static class SystemInfo
    {
        // a stable id for this machine and user, as a device's id is stable
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
    }
}
