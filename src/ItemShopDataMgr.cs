using System.Collections.Generic;

/// <summary>
/// Which start props the player switched on for the next endless run.
/// </summary>
public static class ItemShopDataMgr
{
    /// <summary>
    /// Keyed by item id: every shop row's item and every start prop (ItemDef.Types.InitProp), since
    /// the callers index it directly.
    /// </summary>
    public static Dictionary<int, bool> InfiniteStartUsingItemDict = new Dictionary<int, bool>();

    static ItemShopDataMgr()
    {
        InitInfiniteStartUsingItemDict();
    }

    /// <summary>
    /// Switches every start prop off.
    /// </summary>
    public static void InitInfiniteStartUsingItemDict()
    {
        InfiniteStartUsingItemDict.Clear();
        ConfigItemShopDataMgr.Loop(delegate(ConfigItemShopData cisd)
        {
            InfiniteStartUsingItemDict[cisd.GetItemId()] = false;
            return false;
        });
        ConfigItemDataMgr.Loop(delegate(ConfigItemData cid)
        {
            if (cid.type == (int)ItemDef.Types.InitProp)
            {
                InfiniteStartUsingItemDict[cid.id] = false;
            }
            return false;
        });
    }
}
