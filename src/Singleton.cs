using UnityEngine;

/// <summary>
/// Plain-class singleton created on first use. Destroy and DontDestroyOnLoad hand objects to the
/// engine for subclasses that own GameObjects without being components themselves.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new T();
            }
            return s_instance;
        }
    }

    protected static void Destroy(Object obj)
    {
        Object.Destroy(obj);
    }

    protected static void DontDestroyOnLoad(Object target)
    {
        Object.DontDestroyOnLoad(target);
    }
}
