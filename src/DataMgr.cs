using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

/// <summary>
/// Player records kept in PlayerPrefs as JSON, one entry per key. A record is written and read
/// field by field, private fields included, never through its properties: their setters save.
/// </summary>
public static class DataMgr
{
    private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
    {
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseFields } },
    };

    private static void UseFields(JsonTypeInfo info)
    {
        if (info.Kind != JsonTypeInfoKind.Object)
        {
            return;
        }
        info.Properties.Clear();
        for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                JsonPropertyInfo property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                property.Get = field.GetValue;
                property.Set = field.SetValue;
                info.Properties.Add(property);
            }
        }
    }

    /// <summary>
    /// The engine reads PlayerPrefs from disk when it starts; records are taken from there when
    /// asked for, so there is nothing more to read here.
    /// </summary>
    public static void Load()
    {
        Logger.Debug("DataMgr.Load");
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The stored record, or a new one (its constructor defaults) when none is stored.
    /// </summary>
    public static T GetData<T>(string key) where T : DataClassBase.Data, new()
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return new T();
        }
        return JsonSerializer.Deserialize<T>(PlayerPrefs.GetString(key), s_options) ?? new T();
    }

    /// <summary>
    /// The stored list, or an empty one.
    /// </summary>
    public static List<T> GetDatas<T>(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return new List<T>();
        }
        return JsonSerializer.Deserialize<List<T>>(PlayerPrefs.GetString(key), s_options) ?? new List<T>();
    }

    public static void SetData<T>(T data) where T : DataClassBase.Data
    {
        PlayerPrefs.SetString(data.Key(), JsonSerializer.Serialize(data, data.GetType(), s_options));
    }

    public static void SetDatas<T>(string key, List<T> datas)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(datas, s_options));
    }
}
