// Stand-in for the Unity engine's static services (Time, Debug, Application, PlayerPrefs, Cursor,
// QualitySettings), its coroutine types and the Inspector attributes: a plain replacement, not the
// engine. The console takes the place of the log, the browser and the player's settings store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The current frame's time step.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// The frame's length scaled by timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>
    /// Prints one line for each message.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Предупреждение: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Ошибка: " + message);
        }
    }

    /// <summary>
    /// The running program.
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// There is no browser here: the address is printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("Открыть в браузере: " + url);
        }

        /// <summary>
        /// The host ends the program after the frame.
        /// </summary>
        public static void Quit()
        {
            EngineHost.quitRequested = true;
        }

        /// <summary>
        /// Whether a scene of that name is registered.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return EngineHost.HasScene(levelName);
        }
    }

    /// <summary>
    /// Int and float values by key, kept in a file that Save writes and the next run reads.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// The file beside the program; a host may point it elsewhere.
        /// </summary>
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        private static Dictionary<string, object> values;

        private static Dictionary<string, object> Values => values ??= Load();

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out object value) && value is float number ? number : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        /// <summary>
        /// One line a key: the key, "int" or "float", and the value.
        /// </summary>
        public static void Save()
        {
            File.WriteAllLines(path, Values.Select(pair =>
                pair.Key + "\t" + (pair.Value is int ? "int" : "float") + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
        }

        private static Dictionary<string, object> Load()
        {
            Dictionary<string, object> loaded = new Dictionary<string, object>();

            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string[] parts = line.Split('\t');
                loaded[parts[0]] = parts[1] == "int"
                    ? (object)int.Parse(parts[2], CultureInfo.InvariantCulture)
                    : float.Parse(parts[2], CultureInfo.InvariantCulture);
            }

            return loaded;
        }
    }

    /// <summary>
    /// Holds the vsync setting.
    /// </summary>
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    /// <summary>
    /// Holds the cursor's state.
    /// </summary>
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public enum VerticalWrapMode
    {
        Truncate,
        Overflow
    }

    /// <summary>
    /// Something a coroutine can yield.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Waits scaled time, so it stands still while timeScale is 0.
    /// </summary>
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A running routine, with the nested routines it waits on.
    /// </summary>
    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped;
        internal float wait;
        internal int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    /// <summary>
    /// A scene load that is done at the end of the frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinAttribute : Attribute
    {
        public MinAttribute(float min)
        {
        }
    }
}
