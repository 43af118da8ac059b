/*
 * Describes camera setups from the camera table and keeps a static index of them by id. Load calls
 * Init on each row before Add stores it, so rows reached through Get or Loop already have pos_v3s
 * and lookat_v3s filled; rows handed to Add directly are stored as they are. Each of pos and
 * lookat is either one point or, when its bit in motion is set, four Bezier control points.
 * Get(string) finds a setup by name through Loop.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 相机数据
/// </summary>
public class ConfigCameraData:ConfigBase
{
    /// <summary>
    /// Bits of motion: pos or lookat holds four Bezier points.
    /// </summary>
    public static class Motion
    {
        /// <summary>
        /// ParsePos and ParseLookat test motion with the literals 1 and 2, not with these names, so
        /// these values must stay 1 and 2.
        /// </summary>
        public const int Position = 1;
        public const int Lookat = 2;
    }

    //字段定义
    public int id;
    public string name;
    public int type;
    public float transition;
    public int fov;
    public int motion;
    public float duration;
    public string pos;
    public string lookat;
    /// <summary>
    /// Always four entries, one per Bezier point; when only a single point is given, only index 0
    /// is used and the rest are zero.
    /// </summary>
    public Vector3[] pos_v3s = new Vector3[4];
    public Vector3[] lookat_v3s = new Vector3[4];

    public void Init()
    {
        ParsePos();
        ParseLookat();
    }

    /// <summary>
    /// Expects "x,y,z", e.g. "1,2.5,-3" gives (1, 2.5, -3); parts after the third are ignored, and
    /// fewer than three parts or a non-numeric part throws.
    /// </summary>
    private Vector3 ParseVector(string str)
    {
        Vector3 vec3;
        string[] split = str.Split(',');

        vec3.x = float.Parse(split[0]);
        vec3.y = float.Parse(split[1]);
        vec3.z = float.Parse(split[2]);

        return vec3;
    }

    /// <summary>
    /// Points are separated by ';', as in "0,0,0;1,2,0;3,2,0;4,0,0". When the count differs from
    /// the array length it logs the field and the row id and leaves the array as it was.
    /// </summary>
    private void ParseBezier(string str, Vector3[] vectors)
    {
        string[] split = str.Split(';');

        if (split.Length != vectors.Length)
        {
            Logger.Error("Invalid field '{0}', id is {1}", str, id);
            return;
        }

        for (int i = 0; i < split.Length; ++i)
        {
            vectors[i] = ParseVector(split[i]);
        }
    }

    private void ParsePos()
    {
        // An empty field zeroes every point.
        if (string.IsNullOrEmpty(pos))
        {
            for (int i = 0; i < pos_v3s.Length; ++i)
            {
                pos_v3s[i] = Vector3.zero;
            }

            return;
        }

        // Example: motion 3 sets both bits, so pos and lookat are each read as four points; motion
        // 2 makes pos a single point and lookat a curve.
        if ((motion & 1) != 0)
        {
            ParseBezier(pos, pos_v3s);
        }
        else
        {
            pos_v3s[0] = ParseVector(pos);

            // Zeroing the unused slots keeps values from an earlier parse from lingering.
            for (int i = 1; i < pos_v3s.Length; ++i)
            {
                pos_v3s[i] = Vector3.zero;
            }
        }
    }

    private void ParseLookat()
    {
        if (string.IsNullOrEmpty(lookat))
        {
            for (int i = 0; i < lookat_v3s.Length; ++i)
            {
                lookat_v3s[i] = Vector3.zero;
            }

            return;
        }

        if ((motion & 2) != 0)
        {
            ParseBezier(lookat, lookat_v3s);
        }
        else
        {
            lookat_v3s[0] = ParseVector(lookat);

            for (int i = 1; i < lookat_v3s.Length; ++i)
            {
                lookat_v3s[i] = Vector3.zero;
            }
        }
    }
}

/// <summary>
/// 相机数据
/// </summary>
public class ConfigCameraDataMgr
{
    /// <summary>
    /// Null until the first Add or Load.
    /// </summary>
    private static Dictionary<int, ConfigCameraData> _cameraDataDict;

    public static void Add(ConfigCameraData data)
    {
        if (_cameraDataDict == null)
        {
            _cameraDataDict = new Dictionary<int, ConfigCameraData>();
        }
        if (_cameraDataDict.ContainsKey(data.id))
        {
            _cameraDataDict[data.id] = data;
        }
        else
        {
            _cameraDataDict.Add(data.id, data);
        }
    }

    public static ConfigCameraData Get(int id)
    {
        if (_cameraDataDict == null)
        {
            Load();
        }
        if (_cameraDataDict.ContainsKey(id))
        {
            return _cameraDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the first setup whose name matches, or null; each call walks the rows. The lambda
    /// stores the match in cameraData and returns true so Loop stops there.
    /// </summary>
    public static ConfigCameraData Get(string name)
    {
        ConfigCameraData cameraData = null;
        Loop((ConfigCameraData ccd) =>
        {
            if (ccd.name == name)
            {
                cameraData = ccd;
                return true;
            }
            return false;
        });
        return cameraData;
    }

    /// <summary>
    /// Stops at the first row for which the predicate returns true.
    /// </summary>
    public static void Loop(Predicate<ConfigCameraData> func)
    {
        if (_cameraDataDict == null)
        {
            Load();
        }
        foreach (KeyValuePair<int, ConfigCameraData> kvp in _cameraDataDict)
        {
            if (func(kvp.Value))
            {
                break;
            }
        }
    }

    public static void Load()
    {
        if (_cameraDataDict == null)
        {
            ConfigCameraData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigCameraData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    // Init runs before Add so every row Load stores has parsed vectors.
                    allData[i].Init();
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("相机数据为null");
            }
        }
    }
}
