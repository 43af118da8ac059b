/// <summary>
/// 天赋表: a player's bonus that applies above a level.
/// </summary>
public class ConfigTalentData : ConfigBase
{
    public int id;
    /// <summary>The player id.</summary>
    public int job;
    /// <summary>1: gold bonus; 2: score bonus.</summary>
    public int type;
    /// <summary>Applies when the player's level is above it.</summary>
    public int open_lv;
    public float values;
    public string icon;
    public string desc;
}
