// Stand-in for Unity's small services: attributes, ScriptableObject, Debug (stderr), Application, Screen, SystemInfo, Handheld, Gizmos, LayerMask.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_type;

        public RequireComponent(Type requiredComponent)
        {
            m_type = requiredComponent;
        }
    }

    // Unity's data asset base; only derived from.
    public class ScriptableObject : Object
    {
    }

    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; }

        // GAME_DATA_PATH, else <base>/save.
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "save") : env;
            }
        }

        // The scene is loaded at the end of the current frame.
        public static void LoadLevel(string name)
        {
            Engine.LoadSceneAsync(name, 1);
        }

        // The scene is loaded at the end of the third frame; progress moves up until then.
        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.LoadSceneAsync(name, 3);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public enum ScreenOrientation
    {
        LandscapeLeft = 3
    }

    public class Screen
    {
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static ScreenOrientation orientation { get; set; }

        // A landscape phone screen in pixels.
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }

    public class SystemInfo
    {
        // A fixed id for this machine and user (the real one is the device's).
        public static string deviceUniqueIdentifier
        {
            get
            {
                string seed = Environment.MachineName + "/" + Environment.UserName;
                byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(seed));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public class Handheld
    {
        public static void Vibrate()
        {
        }
    }

    // Nothing is drawn: the gizmo state is only kept.
    public class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        // Built-in layers keep Unity's numbers; the project's own layers get 8, 9, ... in order of first use.
        public static int NameToLayer(string layerName)
        {
            lock (s_layers)
            {
                if (!s_layers.TryGetValue(layerName, out int layer))
                {
                    layer = 8;
                    while (s_layers.ContainsValue(layer))
                    {
                        layer++;
                    }
                    if (layer > 31)
                    {
                        return -1;
                    }
                    s_layers[layerName] = layer;
                }
                return layer;
            }
        }
    }
}
