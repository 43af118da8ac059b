/*
 * Holds one dungeon star-reward row. Each GetRewardList call parses the reward JSON array of
 * {base_id, num} objects into a new list of ItemData.
 */
using System.Collections.Generic;
using CodeTitans.JSon;

public class ConfigDungeonStarRewardData : ConfigBase
{
    public int id;
    public int star;
    public string reward;

    /// <summary>
    /// For example, [{"base_id":4,"num":2}] yields one ItemData with id 4 and num 2.
    /// </summary>
    public List<ItemData> GetRewardList()
    {
        List<ItemData> rewardList = new List<ItemData>();
        IJSonObject rewardJson = new JSonReader().ReadAsJSonObject(reward);
        for (int i = 0; i < rewardJson.Count; i++)
        {
            ItemData item = new ItemData();
            item.id = rewardJson[i]["base_id"].Int32Value;
            item.num = rewardJson[i]["num"].Int32Value;
            rewardList.Add(item);
        }
        return rewardList;
    }
}
