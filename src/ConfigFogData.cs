/*
 * Holds one fog config row: colour arrays, fog mode, density, and start/end distances.
 */
using UnityEngine;

public class ConfigFogData: ConfigBase
{
    public int id;
    public int[] rgba;
    public int mode;
    public float density;
    public int start;
    public int end;
    public int[] cam_rgba;
}
