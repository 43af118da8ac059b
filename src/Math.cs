using UnityEngine;

/// <summary>
/// Game math helpers. The name hides System.Math in the global namespace, so Max/Min live here too.
/// </summary>
public static class Math
{
    public static float V3Distance(Vector3 a, Vector3 b)
    {
        return (a - b).magnitude;
    }

    public static float Max(float a, float b)
    {
        return a > b ? a : b;
    }

    public static float Min(float a, float b)
    {
        return a < b ? a : b;
    }
}
