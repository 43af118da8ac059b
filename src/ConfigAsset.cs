/*
 * Keeps a ConfigData object inside a Unity asset as BinaryFormatter bytes in a serialized field.
 * Deserialize reads back what Serialize last stored.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class ConfigAsset : ScriptableObject
{
    [SerializeField]
    byte[] stream;

    public void Serialize(ConfigData data)
    {
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();
        bf.Serialize(ms, data);

        stream = ms.ToArray();
    }

    public ConfigData Deserialize()
    {
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream(stream);

        // The as cast yields null if the stored object is not a ConfigData.
        var data = bf.Deserialize(ms) as ConfigData;

        return data;
    }
}
