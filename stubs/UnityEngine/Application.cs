// Stand-in for Unity's engine (UnityEngine): Application (scene loading at the end of the frame, data path,
// platform, Quit), RuntimePlatform and SystemInfo.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
    }

    public static class Application
    {
        internal static string s_loaded_level_name = "";
        internal static int s_loaded_level = -1;

        public static string loadedLevelName => s_loaded_level_name;
        public static int loadedLevel => s_loaded_level;
        public static bool isLoadingLevel => Runtime.s_pending_load != null;
        public static int levelCount => Runtime.s_scene_order.Count;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static string persistentDataPath => Host.DataPath;

        public static void LoadLevel(string name) => Runtime.RequestLoad(name, null);
        public static void LoadLevel(int index) => LoadLevel(index >= 0 && index < Runtime.s_scene_order.Count ? Runtime.s_scene_order[index] : "#" + index);
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            Runtime.RequestLoad(name, op);
            return op;
        }
        public static AsyncOperation LoadLevelAsync(int index) =>
            LoadLevelAsync(index >= 0 && index < Runtime.s_scene_order.Count ? Runtime.s_scene_order[index] : "#" + index);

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
        public static string deviceModel => "Stand-in Android phone";
        public static string operatingSystem => "Android OS";
    }
}
