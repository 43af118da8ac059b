using System.Collections.Generic;

/// <summary>
/// One reward: an item (or character) id and its count.
/// </summary>
public class pbRewardItem
{
    public int base_id;
    public int num;
}

public class pbRewardItemList
{
    public List<pbRewardItem> reward_list = new List<pbRewardItem>();
}
