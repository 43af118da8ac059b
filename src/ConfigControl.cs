using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Loads assets/config/&lt;RowType&gt;.json (a JSON array of rows keyed by field name) for every
/// config row type into ConfigManager.
/// </summary>
public static class ConfigControl
{
    private static readonly JsonSerializerOptions ms_options = new JsonSerializerOptions { IncludeFields = true };

    /// <summary>
    /// Reads every table now; onDone runs on a later frame.
    /// </summary>
    public static void Load(Action onDone)
    {
        // Config text holds numbers with a decimal point, which the code float.Parses.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        ConfigData data = new ConfigData();
        string dir = Path.Combine(Engine.AssetsPath, "config");
        foreach (Type type in typeof(ConfigBase).Assembly.GetTypes())
        {
            if (type.IsAbstract || !type.IsSubclassOf(typeof(ConfigBase)))
            {
                continue;
            }
            string file = Path.Combine(dir, type.Name + ".json");
            if (!File.Exists(file))
            {
                continue;
            }
            try
            {
                data.tables[type] = (ConfigBase[])JsonSerializer.Deserialize(File.ReadAllText(file), type.MakeArrayType(), ms_options);
            }
            catch (JsonException e)
            {
                Logger.Error("{0}: {1}", file, e.Message);
                throw;
            }
        }
        Singleton<ConfigManager>.Instance.Init(data);

        GameObject go = new GameObject("ConfigControl");
        UnityEngine.Object.DontDestroyOnLoad(go);
        ConfigControlRunner runner = go.AddComponent<ConfigControlRunner>();
        runner.StartCoroutine(runner.CallBack(onDone));
    }
}

/// <summary>
/// Runs the load callback one frame later, then removes itself.
/// </summary>
public class ConfigControlRunner : MonoBehaviour
{
    public IEnumerator CallBack(Action onDone)
    {
        yield return null;
        UnityEngine.Object.Destroy(gameObject);
        if (onDone != null)
        {
            onDone();
        }
    }
}
