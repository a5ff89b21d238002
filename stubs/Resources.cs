// Stand-in for Unity's asset and data services (UnityEngine): Resources reads the Resources/
// folder beside the program, PlayerPrefs is kept in a file, JsonUtility uses System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine;

public static class Resources
{
    private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

    public static T Load<T>(string path) where T : Object
    {
        Object asset = Load(path);
        return asset as T ?? (asset as GameObject)?.GetComponent<T>();
    }

    // path.json is a TextAsset, path.wav an AudioClip, path.prefab a GameObject template: a line
    // a component, "[child/]Type [field=path[,path]]...", each path naming a resource.
    public static Object Load(string path)
    {
        if (loaded.TryGetValue(path, out Object asset)) return asset;
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", path), name = Path.GetFileName(path);
        if (File.Exists(file + ".json")) asset = new TextAsset { name = name, text = File.ReadAllText(file + ".json") };
        else if (File.Exists(file + ".wav")) asset = new AudioClip { name = name, length = WavLength(File.ReadAllBytes(file + ".wav")) };
        else if (File.Exists(file + ".prefab")) asset = Prefab(name, File.ReadAllLines(file + ".prefab"));
        return loaded[path] = asset;
    }

    // The data chunk's size over the byte rate.
    private static float WavLength(byte[] wav)
    {
        int chunk = 12;
        while (Encoding.ASCII.GetString(wav, chunk, 4) != "data") chunk += 8 + BitConverter.ToInt32(wav, chunk + 4);
        return BitConverter.ToInt32(wav, chunk + 4) / (float)BitConverter.ToInt32(wav, 28);
    }

    private static GameObject Prefab(string name, string[] lines)
    {
        Engine.loadingTemplate = true;
        var root = new GameObject(name);
        foreach (string[] words in lines.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 0))
        {
            string[] path = words[0].Split('/');
            Transform target = path.Length > 1 ? root.transform.Find(path[0]) : root.transform;
            if (target is null)
            {
                target = new GameObject(path[0]).transform;
                target.parent = root.transform;
            }
            Type type = new[] { "", "UnityEngine.", "UnityEngine.UI.", "TMPro." }
                .Select(ns => typeof(Resources).Assembly.GetType(ns + path.Last())).First(t => t != null);
            Component component = target.gameObject.Add(type);
            foreach (string[] field in words.Skip(1).Select(w => w.Split('=')))
            {
                FieldInfo info = type.GetField(field[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                Object[] values = field[1].Split(',').Select(Load).ToArray();
                Array array = Array.CreateInstance(info.FieldType.GetElementType() ?? info.FieldType, values.Length);
                Array.Copy(values, array, values.Length);
                info.SetValue(component, info.FieldType.IsArray ? array : values[0]);
            }
        }
        Engine.loadingTemplate = false;
        return root;
    }
}

// Read once from playerprefs.json beside the program, written back on every change.
public static class PlayerPrefs
{
    private static Dictionary<string, int> _prefs;
    private static string FilePath => Path.Combine(AppContext.BaseDirectory, "playerprefs.json");

    private static Dictionary<string, int> Prefs => _prefs ??= File.Exists(FilePath)
        ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath))
        : new Dictionary<string, int>();

    public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out int value) ? value : defaultValue;

    public static void SetInt(string key, int value)
    {
        Prefs[key] = value;
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
    }

    public static void DeleteAll()
    {
        _prefs = null;
        File.Delete(FilePath);
    }
}

public static class JsonUtility
{
    /// <summary>
    /// IncludeFields fills public fields only; unlike Unity's JsonUtility, this stub leaves private
    /// [SerializeField] fields unset, and a JSON name must match a field's name exactly.
    /// </summary>
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
}
