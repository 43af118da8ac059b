/*
 * Keeps at most one live instance of T per type argument: Create disposes any existing instance
 * and builds a new one through T's parameterless constructor, public or not, while Destroy
 * disposes and clears it.
 */
using System;
using UnityEngine;

public static class Module<T> where T : class, IDisposable
{
#region Field
    private static T _instance;
#endregion
  
#region Public Method
    public static T Create()
    {
        if (_instance != null)
        {
            _instance.Dispose();
        }

        // If T has no parameterless instance constructor, GetConstructor returns null and this
        // call throws.
        _instance = (T)typeof(T).GetConstructor(System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance,
                null,
                new Type[0],
                new System.Reflection.ParameterModifier[] { }).Invoke(new Type[0]);

        return _instance;
    }

    public static void Destroy()
    {
        if (_instance != null)
        {
            _instance.Dispose();
            _instance = null;
        }
    }
#endregion

#region Property
    public static T Instance
    {
        get
        {
            return _instance;
        }
    }
#endregion
}
