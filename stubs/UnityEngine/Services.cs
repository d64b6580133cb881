// Stand-in for the Unity engine (UnityEngine): logging, the application, PlayerPrefs kept in a
// file, JsonUtility, and Social's leaderboard (a stand-in for the leaderboard service: it keeps
// the scores it is sent).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Logging goes to standard error, and LogError and LogException print the same way as Log,
    /// while Unity tags them with their log type; this Logger carries only logEnabled.
    /// </summary>
    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();
        public static void Log(object message) { if (unityLogger.logEnabled) Console.Error.WriteLine(message); }
        public static void LogError(object message) => Log(message);
        public static void LogException(Exception e) => Log(e);
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string identifier = "com.studio.diving";
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>PERSISTENT_DATA_PATH, else "PersistentData" in the current folder; made on demand.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "PersistentData" : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only records the URL, where Unity opens it in a browser or app.
        /// </summary>
        public static void OpenURL(string url) => openedURLs.Add(url);
    }

    /// <summary>Kept in a file in persistentDataPath, so a later start sees the keys.</summary>
    public static class PlayerPrefs
    {
        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, int> load()
        {
            var values = new Dictionary<string, int>();
            if (!File.Exists(file)) return values;
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.LastIndexOf('=');
                if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
            }
            return values;
        }

        public static bool HasKey(string key) => load().ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => load().TryGetValue(key, out int v) ? v : defaultValue;

        /// <summary>
        /// Rewrites the file at once, where Unity's PlayerPrefs keeps changes in memory until Save
        /// or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var values = load();
            values[key] = value;
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(file, lines);
        }

        public static void DeleteAll() => File.Delete(file);
    }

    /// <summary>Public and [SerializeField] fields; enums as numbers, lists as arrays.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false) =>
            write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

        /// <summary>Sets only the fields that the JSON holds.</summary>
        public static void FromJsonOverwrite(string json, object target) => read((JsonObject)JsonNode.Parse(json), target);

        static IEnumerable<FieldInfo> fields(Type type)
        {
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Unlike Unity, a field's type need not be marked Serializable, so any nested
                // class is written.
                if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))) yield return f;
            }
        }

        static JsonNode write(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case int i: return JsonValue.Create(i);
                case long l: return JsonValue.Create(l);
                case System.Collections.IList list:
                    var array = new JsonArray();
                    foreach (var item in list) array.Add(write(item));
                    return array;
            }
            var obj = new JsonObject();
            foreach (var f in fields(value.GetType())) obj[f.Name] = write(f.GetValue(value));
            return obj;
        }

        static void read(JsonObject json, object target)
        {
            foreach (var f in fields(target.GetType()))
            {
                if (json.TryGetPropertyValue(f.Name, out var node)) f.SetValue(target, convert(node, f.FieldType));
            }
        }

        static object convert(JsonNode node, Type type)
        {
            if (node == null) return null;
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<long>());
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in node.AsArray()) list.Add(convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            object obj = Activator.CreateInstance(type);
            read(node.AsObject(), obj);
            return obj;
        }
    }

    /// <summary>The leaderboard service: keeps each score as "board=score" and reports success.</summary>
    public static class Social
    {
        public static readonly List<string> reportedScores = new List<string>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            reportedScores.Add(board + "=" + score);
            callback?.Invoke(true);
        }
    }
}
