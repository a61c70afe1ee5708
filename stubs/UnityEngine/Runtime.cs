// Stand-in for UnityEngine's services: Debug (to the console), Application, PlayerPrefs (kept in
// PlayerPrefs.json beside the running assembly: read on first use, written on each change),
// JsonUtility (on Newtonsoft.Json) and Resources, which loads the project's Resources folder
// beside the running assembly as TextAsset, Sprite, AudioClip and Material.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>
    /// Only six languages are listed, so a UI culture that Unity names, such as German, gives
    /// Unknown here.
    /// </summary>
    public enum SystemLanguage
    {
        Arabic,
        English,
        French,
        Polish,
        Spanish,
        Unknown
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string version
        {
            // Unity returns the version set in the player settings. Here it is the major and minor
            // parts of the entry assembly's version, or 1.0 when that has none.
            get
            {
                Version v = (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName().Version;
                return v == null ? "1.0" : v.Major + "." + v.Minor;
            }
        }

        // The machine's UI language, as the engine reports it.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture && culture != CultureInfo.InvariantCulture)
                {
                    culture = culture.Parent;
                }
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }
    }

    public static class PlayerPrefs
    {
        static readonly string _file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, object> _values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(_file))
                    {
                        foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(_file)))
                        {
                            _values[pair.Key] = pair.Value.Type == JTokenType.Integer ? (object)(int)pair.Value : (string)pair.Value;
                        }
                    }
                }
                return _values;
            }
        }

        static void Save()
        {
            File.WriteAllText(_file, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            _values = new Dictionary<string, object>();
            Save();
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft fills public properties too, but it skips private [SerializeField] fields,
        /// which Unity's JsonUtility fills. Unity also rejects a top-level array or primitive,
        /// which this accepts.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        static string[] Extensions(Type type)
        {
            if (type == typeof(TextAsset)) return new[] { ".json", ".xml", ".txt" };
            if (type == typeof(Sprite)) return new[] { ".png" };
            if (type == typeof(AudioClip)) return new[] { ".wav" };
            if (type == typeof(Material)) return new[] { ".mat" };
            return new string[0];
        }

        public static T Load<T>(string path) where T : Object
        {
            foreach (string ext in Extensions(typeof(T)))
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return (T)LoadFile(typeof(T), file);
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string dir = Path.Combine(Root, path.TrimEnd('/'));
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (Array.IndexOf(Extensions(typeof(T)), Path.GetExtension(file)) >= 0) found.Add((T)LoadFile(typeof(T), file));
                }
            }
            else
            {
                T single = Load<T>(path);
                if (single != null) found.Add(single);
            }
            return found.ToArray();
        }

        static Object LoadFile(Type type, string file)
        {
            if (_loaded.TryGetValue(file, out Object asset)) return asset;
            asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileNameWithoutExtension(file);
            if (asset is TextAsset text) text.text = File.ReadAllText(file);
            _loaded[file] = asset;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>
    /// A loaded sprite carries only its name, with no image data.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _ints = new Dictionary<string, int>(source._ints);
        }

        public void SetInt(string name, int value)
        {
            _ints[name] = value;
        }

        public int GetInt(string name)
        {
            return _ints.TryGetValue(name, out int value) ? value : 0;
        }
    }
}
