// Stand-in for the Unity engine's platform services: Application, PlayerPrefs (kept in a file in
// persistentDataPath), Screen, Input, Time, Debug, SystemInfo and the attributes and enums that the
// game's scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXWebPlayer,
        WindowsWebPlayer,
        LinuxPlayer
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Application
    {
        /// <summary>The folder that the host sets.</summary>
        public static string persistentDataPath { get; set; }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static string loadedLevelName { get; internal set; }

        public static int targetFrameRate { get; set; }

        /// <summary>The scene that the host registered under that name is built at the end of the
        /// frame.</summary>
        public static void LoadLevel(string name)
        {
            Engine.LoadLevelAtEndOfFrame(name);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static string _loadedFrom;
        private static Dictionary<string, string> _values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_loadedFrom != Application.persistentDataPath)
                {
                    _loadedFrom = Application.persistentDataPath;
                    var path = Path.Combine(_loadedFrom, FileName);
                    _values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            int result;
            return Values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void Save()
        {
            // Only this call writes the file, whereas Unity also writes the prefs when the
            // application quits.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), JsonSerializer.Serialize(Values));
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Released = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key)
        {
            // True only in the frame when the host releases the key, like GetKeyUp, whereas
            // Unity's GetKey is true in every frame the key is held down.
            return Released.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Released.Contains(key);
        }

        /// <summary>Host entry: the key is held and released during the next frame.</summary>
        public static void ReleaseKeyNextFrame(KeyCode key)
        {
            Released.Add(key);
        }

        internal static void EndFrame()
        {
            Released.Clear();
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed thirtieth of a second here, unlike Unity, which measures the last frame's real
        /// duration.
        /// </summary>
        public static float deltaTime { get { return 1f / 30f; } }

        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable on one machine: a hash of the machine's and the user's names.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var bytes = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return string.Concat(bytes.Select(b => b.ToString("x2")));
            }
        }
    }

    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }
}
