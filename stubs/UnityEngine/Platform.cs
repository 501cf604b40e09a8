// Stand-in for Unity's platform services: Application (scene loading), Debug (prints),
// PlayerPrefs (kept in a file), Screen, SystemInfo, Input (set by the start's typed commands),
// and AndroidJavaClass/AndroidJavaObject (no Android device here: calls are logged; the sign-ins
// answer as the native side would, by calling the named method on the named object with the
// sign-in stand-in's answer, the picture picker MobileHeadOperation with the file named by
// $HEAD_PICTURE (none set: an empty answer), and GameExit quits).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using SignIn;

namespace UnityEngine
{
    public static class Application
    {
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get; internal set; } = "";

        /// The stand-in device is on a local network.
        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static event Action quitting;

        public static void LoadLevel(string name)
        {
            EngineLoop.RequestScene(new AsyncOperation { scene = name });
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation { scene = name };
            EngineLoop.RequestScene(op);
            return op;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            if (quitting != null)
            {
                quitting();
            }
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Debug
    {
        static readonly object _lock = new object();

        public static void Log(object message)
        {
            Write(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        static void Write(string line)
        {
            lock (_lock)
            {
                Console.WriteLine(line);
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;

        /// The file the values are kept in: $PLAYERPREFS_FILE, or PlayerPrefs.json in the working folder.
        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is long ? (int)(long)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is double ? (float)(double)v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, (long)value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, (double)value);
        }

        public static void DeleteAll()
        {
            _values = new Dictionary<string, object>();
            Save();
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Environment.GetEnvironmentVariable("DEVICE_ID") ?? ("device-" + Environment.MachineName); }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        KeypadEnter = 271
    }

    /// The pointer and keys; the start sets them from typed commands.
    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly bool[] _buttons = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return _buttons[button];
        }

        /// Presses a key for the next frame.
        public static void PressKey(KeyCode key)
        {
            _down.Add(key);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            _buttons[button] = pressed;
        }

        internal static void EndFrame()
        {
            _down.Clear();
        }
    }

    public class AndroidJavaObject
    {
        readonly string _className;

        public AndroidJavaObject(string className)
        {
            _className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("No Android device: " + _className + "." + fieldName);
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(_className + "." + fieldName);
            }
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("No Android device: " + _className + "." + methodName + "(" + string.Join(", ", args) + ")");
            switch (methodName)
            {
                case "WeChatLogin":
                    GameObject.Find("MobileLogin").SendMessage("WeChatLoginCallBack", SignInStandIn.WeChatCode(SystemInfo.deviceUniqueIdentifier));
                    break;
                case "SDKLogin":
                    GameObject.Find((string)args[0]).SendMessage((string)args[1], SignInStandIn.ChannelLogin(SystemInfo.deviceUniqueIdentifier));
                    break;
                case "MobileHeadOperation":
                    GameObject.Find((string)args[0]).SendMessage((string)args[1], Environment.GetEnvironmentVariable("HEAD_PICTURE") ?? "");
                    break;
                case "GameExit":
                    Application.Quit();
                    break;
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
