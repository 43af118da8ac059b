using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the materials drawn with the curved-world shader, keyed by instance id;
/// TerrainCurved pushes the curve offset into each of them.
/// </summary>
public class CurvedMaterial
{
    public static Dictionary<int, Material> materials = new Dictionary<int, Material>();
}
