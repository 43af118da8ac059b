/*
 * Plain record of a dungeon id with a star count and a reward count; the three-argument
 * constructor takes star before num.
 */
using UnityEngine;

public class DungeonRewardData
{
    public int dungeon_id;
    public int reward_num;
    public int dungeon_star;

    public DungeonRewardData() {}

    public DungeonRewardData(int id, int star, int num)
    {
        dungeon_id = id;
        dungeon_star = star;
        reward_num = num;
    }
}
