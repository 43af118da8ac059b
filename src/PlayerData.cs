/*
 * Four plain records, each with public fields and a parameterless constructor: a player's id,
 * level and chosen clothes; a prop's strengthen level for one player; a dungeon's id with three
 * star values; and a player's clothes choice.
 */
using UnityEngine;

public class PlayerData 
{
    public int id;
    public int level;
    public int which_clothes;

    public PlayerData() 
    {}

    public PlayerData(int _id, int _level, int _which_clothes)
    {
        id = _id;
        level = _level;
        which_clothes = _which_clothes;
    }
}
                            
public class PropStrengthenData 
{
    public int prop_id;
    public int prop_lv;
    public int player_id;

    public PropStrengthenData() 
    {}

    /// <summary>
    /// The _id and _level parameters fill prop_id and prop_lv.
    /// </summary>
    public PropStrengthenData(int _id, int _level, int _playerId)
    {
        prop_id = _id;
        prop_lv = _level;
        player_id = _playerId;
    }
}

public class DungeonSubData
{
    public enum Dung_State { NotPassed, Passed }

    public int dung_id;
    public int dung_st1;
    public int dung_st2;
    public int dung_st3;

    public DungeonSubData() 
    {}

    /// <summary>
    /// star1 through star3 fill dung_st1 through dung_st3 in order.
    /// </summary>
    public DungeonSubData(int id, int star1, int star2, int star3)
    {
        dung_id = id;
        dung_st1 = star1;
        dung_st2 = star2;
        dung_st3 = star3;
    }
}

public class ClothesData
{
    public int player_id;
    public int which_chothes;

    public ClothesData() 
    {}

    public ClothesData(int id, int chothes)
    {
        player_id = id;
        which_chothes = chothes;
    }
}
