/*
 * Holds the player's saved progress in static fields: Init loads the records and lists from
 * DataMgr under fixed keys, then InitData sets up a first-run player, a default name and a
 * starting dungeon. Most mutators change an in-memory list and then write the whole list back
 * through DataMgr.SetDatas under the key it was loaded from. Several of them also raise a
 * GameAction callback so listeners can refresh. Most collections work as keyed tables: they are
 * searched linearly, and upsert helpers either update the first match or append a new record. Init
 * must run before the other members, because itemDatas stays null until then and first-run setup
 * reads the loaded globalData and playerDatas.
 */
using UnityEngine;
using System.Collections.Generic;
public class GameData
{	
#region 税务离线数据文件
    public static ResultData resultData;	//返回结果
    public static SignData signData;		//签到数据
    
    public static DungeonData dungeonData;  //关卡数据
    public static GlobalData globalData;	//人物数据
    public static TaskData taskData;		//任务数据
    public static ShopData shopData;
    public static GuideData guideData;      //新手引导数据
    public static WheelData wheelData;      //幸运转盘数据
    public static ExchangeData exchangeData; //兑换码数据

    /// <summary>
    /// Has no initializer, so it stays null until Init assigns the loaded list; item accessors such
    /// as gold, diamond and FindItem need Init to have run first.
    /// </summary>
    static List<ItemData> itemDatas;
    /// <summary>
    /// The empty lists give these fields a non-null value before Init runs; Init replaces each of
    /// them with the list DataMgr returns.
    /// </summary>
    static List<PropStrengthenData> propStrengthenDatas = new List<PropStrengthenData>();
    static List<PlayerData> playerDatas = new List<PlayerData>();
    static List<TaskItemData> taskSubItemDatas = new List<TaskItemData>();
    static List<DungeonSubData> dungeonSubDatas = new List<DungeonSubData>();
    static List<PurchaseData> purchaseDatas = new List<PurchaseData>();
    /// <summary>
    /// Init does not load this list from DataMgr; it only changes through SetRankDatas, which also
    /// saves it under Player_RankDataFlag.
    /// </summary>
    static List<RankInfo> rankDatas = new List<RankInfo>();
    static List<GiftBagData> giftBagDatas = new List<GiftBagData>();
    static List<ClothesData> clothesDatas = new List<ClothesData>();
    static List<DungeonRewardData> dungeonRewardDatas = new List<DungeonRewardData>();
    static List<ExchangeCodeListData> exchangeCodeListDatas = new List<ExchangeCodeListData>();

#endregion

    /// <summary>
    /// 加载数据
    /// </summary>
    public static void Init()
    {
        // Each key here must match the key used by the corresponding Save method, or progress
        // written in one session will not be found in the next.
        signData = DataMgr.GetData<SignData>("Player_SignDayFlag");		
        propStrengthenDatas = DataMgr.GetDatas<PropStrengthenData>("Player_PropStrengthenDatasFlag");
        dungeonData = DataMgr.GetData<DungeonData>("Player_DungeonDataFlag");
        globalData = DataMgr.GetData<GlobalData>("Player_MainDataFlag");
        taskData = DataMgr.GetData<TaskData>("Player_TaskDataFlag");
        itemDatas = DataMgr.GetDatas<ItemData>("Player_ItemDatasFlag");
        resultData = DataMgr.GetData<ResultData>("Player_ResultDataFlag");
        playerDatas = DataMgr.GetDatas<PlayerData>("Player_PlayerDatasFlag");
        taskSubItemDatas = DataMgr.GetDatas<TaskItemData>("Player_TaskSubDatasFlag");
        dungeonSubDatas = DataMgr.GetDatas<DungeonSubData>("Player_DungeonSubDatasFlag");
        purchaseDatas = DataMgr.GetDatas<PurchaseData>("Player_PurchaseDataFlag");
        shopData = DataMgr.GetData<ShopData>("Player_ShopDataFlag");
        giftBagDatas = DataMgr.GetDatas<GiftBagData>("Player_GiftBagDataFlag");
        guideData = DataMgr.GetData<GuideData>("Player_GuideDataFlag");
        clothesDatas = DataMgr.GetDatas<ClothesData>("Player_ClothesDataFlag");
        wheelData = DataMgr.GetData<WheelData>("Player_WheelDataFlag");
        dungeonRewardDatas = DataMgr.GetDatas<DungeonRewardData>("Player_DungeonRewardDataFlag");
        exchangeData = DataMgr.GetData<ExchangeData>("Player_ExchangeDataFlag");
        exchangeCodeListDatas = DataMgr.GetDatas<ExchangeCodeListData>("Player_ExchangeCodeListDataFlag");
        // Runs last because first-run detection and the default name check read playerDatas and
        // globalData, which are assigned above.
        InitData();
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    static void InitData()
    {
        GuideWindow.Init();     //新手引导数据。放在这里是为了让金币bar不遮挡引导部分
        #region 新手数据

        if (playerDatas.Count <= 0)	//只有第一次进游戏走这里 主角等级一级
        {
			// The constant is read by position: [0] is the starting player id, [1] its level and
			// [2] its starting clothes index.
			List<int> newbie_player_msg = ConfigConstantDataMgr.GetInts("newbieplayermsg");
			// SetPlayerLevel creates the player record and grants its default clothes. AddClothes
			// then makes sure the configured starting outfit is owned, because SetPlayerClothes
			// does nothing for clothes the player does not own.
			SetPlayerLevel(newbie_player_msg[0],newbie_player_msg[1]);
			AddClothes(newbie_player_msg[0],newbie_player_msg[2]);
    		SetPlayerClothes(newbie_player_msg[0],newbie_player_msg[2]);
    		globalData.curPlayerId = newbie_player_msg[0];
       		globalData.tili = ConfigConstantDataMgr.GetInt("tili_max");
        	List<int> default_resource = ConfigConstantDataMgr.GetInts("default_resource");
        	// These property setters go through SetItemNum, so each starting amount is saved and
        	// raises itemChangeAction.
        	gold = default_resource[0];
        	diamond = default_resource[1];
        }

        // A null or empty name is replaced with multilingual text 1. This runs on every load, not
        // only on the first run.
        if (globalData.name == null || globalData.name.Equals(string.Empty))
            globalData.name = ConfigMultilingualDataMgr.Get(1).value;


        #endregion

        // Runs after first-run setup so a new profile, or one with no dungeon records, gets its
        // current dungeon and first record set up.
        CheckDungeon();		//校正关卡解锁情况
    }

    /// <summary>
    /// Gold is stored as the item with id 2 in itemDatas. If that id is missing from the item
    /// config, reads return 0 and writes are ignored.
    /// </summary>
    public static int gold
    {
        get { return GetItemNum(2); }
        set { SetItemNum(2, value); }
    }

    /// <summary>
    /// Diamonds are stored as the item with id 1, with the same rules as gold.
    /// </summary>
    public static int diamond
    {
        get { return GetItemNum(1); }
        set { SetItemNum(1, value); }
    }

    /// <summary>
    /// 查询指定id物品
    /// </summary>
    /// <returns></returns>
    public static ItemData FindItem(int itemId)
    {
        // Returns the first entry with this id, or null if the player has none.
        return itemDatas.Find(id => id.id == itemId);
    }

    /// <summary>
    /// 增加物品
    /// </summary>
    public static void AddItem(int itemId, int num)
    {
        // Ids that are missing from the item config are ignored without saving or notifying.
        if (ConfigItemDataMgr.Get(itemId) == null) return;
        bool has = false;
        for (int index = 0; index < itemDatas.Count; index++)
        {
            if (itemDatas[index].id == itemId)
            {
                // A removal may not take the count below zero. With 5 held, adding -7 logs an
                // error and returns before anything is saved; adding -5 leaves an entry with 0.
                if (num < 0 && itemDatas[index].num < -num)
                {
                    Logger.Error(string.Format("addItem {0} 增加 {1} 失败！", itemId, num));
                    return;
                }
                itemDatas[index].num += num;
                // Listeners receive the new total, not the delta.
                if (GameAction.itemChangeAction != null) GameAction.itemChangeAction(itemId, itemDatas[index].num);
                has = true;
                break;
            }
        }
        if (!has)
        {
            // A zero or negative amount for an item the player does not have creates no entry and
            // saves nothing.
            if (num <= 0)
                return;
            itemDatas.Add(new ItemData(itemId, num));
            if (GameAction.itemChangeAction != null) GameAction.itemChangeAction(itemId, num);
        }
        CheckFragmentExchange(itemId);
        // The whole item list is written on every successful change.
        SaveItemDatas();
    }

    /// <summary>
    /// 获取指定物品id的数量
    /// </summary>
    public static int GetItemNum(int itemId)
    {
        ItemData item = FindItem(itemId);
        if (item != null) return item.num;
        return 0;
    }

    /// <summary>
    /// Overwrites the count with the given value instead of adding to it. The value is stored as
    /// given, without a lower bound, and a new entry is created even for zero.
    /// </summary>
    public static void SetItemNum(int itemId, int num)
    {
        if (ConfigItemDataMgr.Get(itemId) == null) return;
        bool has = false;
        for (int index = 0; index < itemDatas.Count; index++)
        {
            if (itemDatas[index].id == itemId)
            {
                itemDatas[index].num = num;
                has = true;
                break;
            }
        }
        if (!has)
        {   
            itemDatas.Add(new ItemData(itemId, num));
        }
        // Fires even when the count did not change, passing the stored value.
        if (GameAction.itemChangeAction != null)
            GameAction.itemChangeAction(itemId, num);
        CheckFragmentExchange(itemId);
        SaveItemDatas();
    }

    /// <summary>
    /// 增加物品
    /// </summary>
    public static void AddItem(List<ItemData> lists)
    {
        // Handles a batch of items: entries with unconfigured ids are skipped, a failed removal
        // skips only that entry, and the list is saved once after the loop.
        for (int index = 0; index < lists.Count; index++)
        {
            if (ConfigItemDataMgr.Get(lists[index].id) == null) continue;
            bool has = false;
            for (int i = 0; i < itemDatas.Count; i++)
            {
                if (itemDatas[i].id == lists[index].id)
                {
                    if (lists[index].num < 0 && itemDatas[i].num < -lists[index].num)
                    {
                        Logger.Error(string.Format("addItem {0} 增加 {1} 失败！", itemDatas[i].id, lists[index].num));
                        // Marking the entry as handled stops the not-found branch below from
                        // appending the failed amount as a new item.
                        has = true;
                        break;
                    }
                    itemDatas[i].num += lists[index].num;
                    if (GameAction.itemChangeAction != null) GameAction.itemChangeAction(lists[index].id, itemDatas[i].num);
                    has = true;
                    break;
                }
            }
            if (!has)
            {
                itemDatas.Add(new ItemData(lists[index].id, lists[index].num));
                if (GameAction.itemChangeAction != null)
                    GameAction.itemChangeAction(lists[index].id, lists[index].num);
            }
            CheckFragmentExchange(lists[index].id);
        }
        // One save covers the whole batch, unlike the single-item AddItem, which saves on each
        // call.
        SaveItemDatas();
    }

    /// <summary>
    /// 检测物品碎片兑换
    /// </summary>
    /// <param name="fragmentId"></param>
    public static void CheckFragmentExchange(int fragmentId)
    {
    }

    public static void SaveItemDatas()
    {
        DataMgr.SetDatas<ItemData>("Player_ItemDatasFlag", itemDatas);
    }


    /// <summary>
    /// Upserts strengthen levels. A record matches on prop_id plus player_id; a match gets the new
    /// prop_lv, and otherwise a record is appended under the player_id argument.
    /// </summary>
    public static void SetPropStrengthenData(List<PropStrengthenData> lists, int player_id)
    {
        for (int i = 0; i < lists.Count; i++)
        {
            bool has = false;
            for (int j = 0; j < propStrengthenDatas.Count; j++)//依照player_id+prop_id唯一性排查
            {
                if (propStrengthenDatas[j].prop_id == lists[i].prop_id && propStrengthenDatas[j].player_id == lists[i].player_id)
                {
                    propStrengthenDatas[j].prop_lv = lists[i].prop_lv;
                    has = true;
                    break;
                }
            }
            if (!has)
            {
                propStrengthenDatas.Add(new PropStrengthenData(lists[i].prop_id, lists[i].prop_lv, player_id));
            }
        }
        SavePropStrengthenDatas();
    }

    /// <summary>
    /// Single-record form of the upsert above, keyed on prop_id plus player_id.
    /// </summary>
    public static void SetPropStrengthenData(int prop_id, int prop_lv, int player_id)
    {
        bool has = false;
        for (int j = 0; j < propStrengthenDatas.Count; j++)//依照player_id+prop_id唯一性排查
        {
            if (propStrengthenDatas[j].prop_id == prop_id && propStrengthenDatas[j].player_id == player_id)
            {
                propStrengthenDatas[j].prop_lv = prop_lv;
                has = true;
                break;
            }
        }
        if (!has)
        {
            propStrengthenDatas.Add(new PropStrengthenData(prop_id, prop_lv, player_id));
        }
        SavePropStrengthenDatas();
    }

    /// <summary>
    /// 获取指定道具强化情况
    /// </summary>
    public static int GetPropStrengthenLv(int prop_id, int playerId)
    {

        // A prop with no record for this player counts as strengthen level 0.
        PropStrengthenData propStrengthenData = propStrengthenDatas.Find(prop => prop.prop_id == prop_id && prop.player_id == playerId);
        if (propStrengthenData != null) return propStrengthenData.prop_lv;
        return 0;
    }


    public static void ClearStrengthenData(int propId)
    {
        // Matches on prop id only, so only the first record for that prop, whichever player it
        // belongs to, is reset. The list is saved even when nothing matched.
        PropStrengthenData propStrengthenData = propStrengthenDatas.Find(prop => prop.prop_id == propId);
        if (propStrengthenData != null)
            propStrengthenData.prop_lv = 0;
        SavePropStrengthenDatas();
    }
    public static void ClearAllStrengthenDatas()
    {
        // Keeps every record but sets each level back to 0, so later upserts update these entries
        // instead of appending.
        for (int index = 0; index < propStrengthenDatas.Count; index++)
        {
            propStrengthenDatas[index].prop_lv = 0;
        }
        SavePropStrengthenDatas();
    }
    public static void SavePropStrengthenDatas()
    {
        DataMgr.SetDatas<PropStrengthenData>("Player_PropStrengthenDatasFlag", propStrengthenDatas);
    }

    /// <summary>
    /// 得到玩家数据数量
    /// </summary>
    public static int playerCount
    {
        // Counts every stored record, including any with level 0.
        get { return playerDatas.Count; }
    }


    /// <summary>
    /// 得到指定索引玩家数据
    /// </summary>
    public static PlayerData GetPlayer(int index)
    {
        // Indexes by position in playerDatas; any index at or beyond the count returns null.
        if (index >= playerDatas.Count) return null;
        return playerDatas[index];
    }


    /// <summary>
    /// 得到指定id玩家数据
    /// </summary>
    public static PlayerData FindPlayer(int playerId)
    {
        return playerDatas.Find(player => player.id == playerId);
    }

    /// <summary>
    /// 检测是否有此玩家
    /// </summary>
    public static bool HasPlayer(int playerId)
    {
        PlayerData player = FindPlayer(playerId);
        // A player counts as owned only if a record exists and its level is above 0.
        return player != null && player.level > 0;
    }

    /// <summary>
    /// 得到指定玩家等级
    /// </summary>
    public static int GetPlayerLevel(int playerId)
    {
        PlayerData player = FindPlayer(playerId);
        if (player != null) return player.level;
        return 0;
    }


    /// <summary>
    /// 得到指定玩家换装
    /// </summary>
    public static int GetPlayerClothes(int playerId)
    {
        PlayerData player = FindPlayer(playerId);
        if (player != null)
        {
            // The stored clothes index is reported as at least 1, so a stored 0 reads as 1.
            int returnDressing = Mathf.Clamp(player.which_clothes, 1, int.MaxValue);
            return returnDressing;
        }

        // 如果没人物，取第一件默认服装
        List<int> prob = ConfigChangeClothesDataMgr.GetAllClothes(playerId, ConfigChangeClothesData.BuyWay.Default);
        // With no player record, falls back to the first clothes that the config lists as default
        // for this player id.
        return prob[0];
    }


    public static void SetPlayerClothes(int playerId, int whichClothes)
    {
        // Only clothes the player owns, and that exist in the clothes config, can be worn;
        // otherwise the call does nothing.
        ClothesData clothes = GetClothes(playerId, whichClothes);
        if (clothes == null) return;

        for (int index = 0; index < playerDatas.Count; index++)
        {
            if (playerDatas[index].id == playerId)
            {
                // Stored as at least 1. The list is saved and clothesAction raised only when the
                // player record exists.
                playerDatas[index].which_clothes = Mathf.Clamp(whichClothes, 1, int.MaxValue);
                SavePlayerDatas();
                if (GameAction.clothesAction != null) GameAction.clothesAction(playerId);
                return;
            }
        }
    }

    /// <summary>
    /// 设置指定玩家等级
    /// </summary>
    public static void SetPlayerLevel(int playerId, int level)
    {
        // Player ids missing from the player config are ignored.
        if (ConfigPlayerDataMgr.Get(playerId) == null)
        {
            return;
        }
        PlayerData player = null;
        bool has = false;
        for (int index = 0; index < playerDatas.Count; index++)
        {
            if (playerDatas[index].id == playerId)
            {
                // An existing player's level is clamped between 1 and the config maximum. With a
                // maximum of 30, a request for 50 stores 30 and a request for 0 stores 1.
                playerDatas[index].level = Mathf.Clamp(level, 1, ConfigPlayerLvDataMgr.GetMaxLv(playerId));
                player = playerDatas[index];
                has = true;
                SavePlayerDatas();
                if (GameAction.playerChangeAction != null) GameAction.playerChangeAction(playerId, player.level);
                return;
            }
        }
        // A new record is created only for a level above 0. It starts wearing the first default
        // clothes and is then given every default outfit for that player.
        if (!has && level > 0 && ConfigPlayerDataMgr.Get(playerId) != null)
        {
            // 自动加上默认换装
            List<int> allPlayerClothes = ConfigChangeClothesDataMgr.GetAllClothes(playerId, ConfigChangeClothesData.BuyWay.Default);
            
            if (allPlayerClothes.Count <= 0)
            {
                Logger.Debug("{0}没有默认换装", playerId);
            }
            player = new PlayerData(playerId, Mathf.Clamp(level, 1, ConfigPlayerLvDataMgr.GetMaxLv(playerId)), allPlayerClothes[0]);
            playerDatas.Add(player);

            AddPlayer(true, playerId);
            
            // 服装
            for (int clothesIndex = 0; clothesIndex < allPlayerClothes.Count; clothesIndex++)
            {
                AddClothes(playerId, allPlayerClothes[clothesIndex]);
            }
            
            // Saved after the clothes loop. AddClothes saves the clothes list separately on each
            // new item.
            SavePlayerDatas();
            if (GameAction.playerChangeAction != null) GameAction.playerChangeAction(playerId, player.level);
        }
    }

    /// <summary>
    /// 删除玩家
    /// </summary>
    public static void RemovePlayer(int playerId)
    {
        // Removes the first record with this id, together with every clothes record for the
        // player's configured outfits.
        for (int index = 0; index < playerDatas.Count; index++)
        {
            if (playerDatas[index].id == playerId)
            {
                playerDatas.RemoveAt(index);
                // 移除换装
                List<int> allPlayerClothes = ConfigChangeClothesDataMgr.GetAllClothes(playerId);
                
                for (int clothesIndex = 0; clothesIndex < allPlayerClothes.Count; clothesIndex++)
                {
                    RemoveClothes(playerId, allPlayerClothes[clothesIndex]);
                }
                break;
            }
        }
        // Saves and calls AddPlayer(false, ...) even when no record matched.
        SavePlayerDatas();
        AddPlayer(false, playerId);
    }

    public static int GetHighestLvByPlayers()
    {
        // Sorts a copy so the stored order, which GetPlayer(index) relies on, stays unchanged. The
        // sort puts the highest level first, and it needs at least one player record.
        List<PlayerData> temp = new List<PlayerData>();
        for (int i = 0; i < playerDatas.Count; i++)
        {
            temp.Add(playerDatas[i]);
        }
        temp.Sort((a, b) => (b.level - a.level));
        return temp[0].level;
    }


    /// <summary>
    /// 成功创建一个玩家
    /// </summary>
    public static void SucceedCreatePlayer(int playerId)
    {
        // Players already at level 1 or above are left as they are, so repeated success callbacks
        // do not reset the level.
        if (GameData.GetPlayerLevel(playerId) > 0) return;
        //开启新手上一次登陆领取礼物条件
        SetPlayerLevel(playerId, 1);
        ConfigPlayerData player = ConfigPlayerDataMgr.Get(playerId);
        // Reports a purchase event to the plugin, using the configured player name.
        PluginRequest.Instance.OnEvent("角色购买", "购买" + player.name + "成功");

        // If any player-type login reward names this player, signData.Buy_Player_Flag is set to
        // CanGet. Only the first such reward matters.
        List<ConfigLoginRewardData> lists = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
        for (int index = 0; index < lists.Count; index++)
        {
            if (lists[index].type == (int)ConfigLoginRewardData.RewardType.Player && lists[index].item_id == playerId)
            {
                signData.Buy_Player_Flag = (int)SignData.Buy_Player_State.CanGet;
                break;
            }
        }
    }

    /// <summary>
    /// 成功升级
    /// </summary>
    public static void SucceedLevelup(int playerId)
    {
        int level = GameData.GetPlayerLevel(playerId);
        int maxLevel = ConfigPlayerLvDataMgr.GetMaxLv(playerId);
        // Raises the level by one step only while it is below the config maximum. The level-up
        // effect plays only if the window exists and is open.
        if (level < maxLevel)
        {
            SetPlayerLevel(playerId, level + 1);

            // 升级特效
            if (SingletonWindow<LevelupWindow>.Instance != null && SingletonWindow<LevelupWindow>.Instance.IsOpened)
                SingletonWindow<LevelupWindow>.Instance.PlayEffect();
        }
    }

    /// <summary>
    /// 成功升到头
    /// </summary>
    public static void SucceedLevelupMax(int playerId)
    {
        int level = GameData.GetPlayerLevel(playerId);
        int maxLevel = ConfigPlayerLvDataMgr.GetMaxLv(playerId);
        // Jumps straight to the maximum level; nothing happens if the player is already there.
        if (level < maxLevel)
        {
            SetPlayerLevel(playerId, maxLevel);

            // 升级特效
            if (SingletonWindow<LevelupWindow>.Instance != null && SingletonWindow<LevelupWindow>.Instance.IsOpened)
                SingletonWindow<LevelupWindow>.Instance.PlayEffect();
        }
    }

    static void AddPlayer(bool add, int playerId)
    {
    }

    public static void SavePlayerDatas()
    {
        DataMgr.SetDatas<PlayerData>("Player_PlayerDatasFlag", playerDatas);
    }

    public static void RefleshInfiniteScore(int score)
    {
        // 更新无尽模式分数，会增结任务完成数据
        bool need_change = false;
        // Checks every task; only tasks whose quest config trigger is infinite_score react to the
        // score.
        for (int i = 0; i < taskSubItemDatas.Count; i++)
        {
            int task_id = taskSubItemDatas[i].id;
            ConfigDailyQuestData questData = ConfigDailyQuestDataMgr.Get(task_id);
            // Keeps the best score. With max 1000 and progress 600, a score of 1200 stores 1000
            // and reports completion once; a score of 500 changes nothing.
            if (questData.trigger.Equals("infinite_score") && taskSubItemDatas[i].num < score)
            {
                // 如果完成条件为无尽分数，则判断现在这一次成绩
                int old = taskSubItemDatas[i].num;
                taskSubItemDatas[i].num = Mathf.Clamp(score, 0, taskSubItemDatas[i].max);
                need_change = true;
                // Completion is reported only when progress crosses from below max to at or above
                // it, so tasks that are already complete never report again.
                if (old < taskSubItemDatas[i].max && taskSubItemDatas[i].num >= taskSubItemDatas[i].max)
                {
                    //任务事件上报
                    PluginRequest.Instance.CompleteTask(questData.desc);
                    Logger.Debug("CompleteTask " + questData.desc);
                }
            }
        }
        // Writes only when a task matched. Saving also raises taskChangeAction.
        if (need_change)
        {
            SaveTaskSubDatas();
        }
    }

    public static void RefleshTaskScore(int score)
    {
        // 更新分数，会增结任务完成数据
        bool need_change = false;
        for (int i = 0; i < taskSubItemDatas.Count; i++)
        {
            int task_id = taskSubItemDatas[i].id;
            ConfigDailyQuestData questData = ConfigDailyQuestDataMgr.Get(task_id);
            // Same best-score rule as RefleshInfiniteScore, but for tasks triggered by task_score.
            if (questData.trigger.Equals("task_score") && taskSubItemDatas[i].num < score)
            {
                // 如果完成条件为得分，则判断现在这一次成绩
                int old = taskSubItemDatas[i].num;
                taskSubItemDatas[i].num = Mathf.Clamp(score, 0, taskSubItemDatas[i].max);
                need_change = true;
                if (old < taskSubItemDatas[i].max && taskSubItemDatas[i].num >= taskSubItemDatas[i].max)
                {
                    //任务事件上报
                    PluginRequest.Instance.CompleteTask(questData.desc);
                    Logger.Debug("CompleteTask " + questData.desc);
                }
            }
        }
        if (need_change)
        {
            SaveTaskSubDatas();
        }
    }

    /// <summary>
    /// 刷新超车次数
    /// </summary>
    /// <param name="times"></param>
    public static void RefleshOvertakeTimes(int times)
    {

        // 更新超车，会增结任务完成数据
        bool need_change = false;
        for (int i = 0; i < taskSubItemDatas.Count; i++)
        {
            int task_id = taskSubItemDatas[i].id;
            ConfigDailyQuestData questData = ConfigDailyQuestDataMgr.Get(task_id);
            // Overtakes are counted across runs: every overtake_times task adds times to its
            // stored progress.
            if (questData.trigger.Equals("overtake_times"))
            {
                int old = taskSubItemDatas[i].num;
                // Progress is clamped between 0 and max. With max 10 and progress 8, adding 5
                // stores 10 and reports completion; a negative times can lower progress, but not
                // below 0.
                taskSubItemDatas[i].num = Mathf.Clamp(taskSubItemDatas[i].num + times, 0, taskSubItemDatas[i].max);
                need_change = true;
                if (old < taskSubItemDatas[i].max && taskSubItemDatas[i].num >= taskSubItemDatas[i].max)
                {
                    //任务事件上报
                    PluginRequest.Instance.CompleteTask(questData.desc);
                    Logger.Debug("CompleteTask " + questData.desc);
                }
            }
        }
        if (need_change)
        {
            SaveTaskSubDatas();
        }
    }

    public static void RefleshPerfectstartTimes(int times)
    {

        // 更新完美起跳，会增结任务完成数据
        bool need_change = false;
        for (int i = 0; i < taskSubItemDatas.Count; i++)
        {
            int task_id = taskSubItemDatas[i].id;
            ConfigDailyQuestData questData = ConfigDailyQuestDataMgr.Get(task_id);
            // Adds times to every perfectstart_times task, with the same clamp and completion rule
            // as overtakes.
            if (questData.trigger.Equals("perfectstart_times"))
            {
                int old = taskSubItemDatas[i].num;
                taskSubItemDatas[i].num = Mathf.Clamp(taskSubItemDatas[i].num + times, 0, taskSubItemDatas[i].max);
                need_change = true;
                if (old < taskSubItemDatas[i].max && taskSubItemDatas[i].num >= taskSubItemDatas[i].max)
                {
                    //任务事件上报
                    PluginRequest.Instance.CompleteTask(questData.desc);
                    Logger.Debug("CompleteTask " + questData.desc);
                }
            }
        }
        if (need_change)
        {
            SaveTaskSubDatas();
        }
    }

    public static void PickUpItem(List<ItemData> items)
    {
        // 更新拾取物品，会增结任务完成数据
        bool need_change = false;
        for (int j = 0; j < items.Count; j++)
        {
            for (int i = 0; i < taskSubItemDatas.Count; i++)
            {
                int task_id = taskSubItemDatas[i].id;
                ConfigDailyQuestData questData = ConfigDailyQuestDataMgr.Get(task_id);
                // For pick_up_item tasks, trigger_args_list[0] is the item id, and picked-up
                // amounts add up across calls.
                if (questData.trigger.Equals("pick_up_item") && items[j].id == questData.trigger_args_list[0])
                {
                    int old = taskSubItemDatas[i].num;
                    taskSubItemDatas[i].num = Mathf.Clamp(taskSubItemDatas[i].num + items[j].num, 0, taskSubItemDatas[i].max);
                    need_change = true;
                    if (old < taskSubItemDatas[i].max && taskSubItemDatas[i].num >= taskSubItemDatas[i].max)
                    {
                        //任务事件上报
                        PluginRequest.Instance.CompleteTask(questData.desc);
                        Logger.Debug("CompleteTask " + questData.desc);
                    }
                }
                // For pick_up_item_per_games tasks, only a single batch amount larger than the
                // stored progress replaces it, so the best single game counts instead of a running
                // total.
                if (questData.trigger.Equals("pick_up_item_per_games") && items[j].id == questData.trigger_args_list[0] && items[j].num > taskSubItemDatas[i].num)
                {
                    int old = taskSubItemDatas[i].num;
                    taskSubItemDatas[i].num = Mathf.Clamp(items[j].num, 0, taskSubItemDatas[i].max);
                    need_change = true;
                    if (old < taskSubItemDatas[i].max && taskSubItemDatas[i].num >= taskSubItemDatas[i].max)
                    {
                        //任务事件上报
                        PluginRequest.Instance.CompleteTask(questData.desc);
                        Logger.Debug("CompleteTask " + questData.desc);
                    }
                }
            }
        }
        if (need_change)
        {
            SaveTaskSubDatas();
        }
    }

    /// <summary>
    /// QTE次数
    /// </summary>
    public static void RefleshQteTimes(int times)
    {
        // 更新QTE，会增结任务完成数据
        bool need_change = false;
        for (int i = 0; i < taskSubItemDatas.Count; i++)
        {
            int task_id = taskSubItemDatas[i].id;
            ConfigDailyQuestData questData = ConfigDailyQuestDataMgr.Get(task_id);
            // Every qte_times task adds times to its progress, with the same clamp and completion
            // rule.
            if (questData.trigger.Equals("qte_times"))
            {
                int old = taskSubItemDatas[i].num;
                taskSubItemDatas[i].num = Mathf.Clamp(taskSubItemDatas[i].num + times, 0, taskSubItemDatas[i].max);
                need_change = true;
                if (old < taskSubItemDatas[i].max && taskSubItemDatas[i].num >= taskSubItemDatas[i].max)
                {
                    //任务事件上报
                    PluginRequest.Instance.CompleteTask(questData.desc);
                    Logger.Debug("CompleteTask " + questData.desc);
                }
            }
        }
        if (need_change)
        {
            SaveTaskSubDatas();
        }
    }

    public static void RefleshRunXHasNotKnock(float firstKnockMeter, float totalDistance)
    {

        // 连续跑X个路程内无碰撞网障，会增结任务完成数据
        bool need_change = false;
        for (int i = 0; i < taskSubItemDatas.Count; i++)
        {
            int task_id = taskSubItemDatas[i].id;
            ConfigDailyQuestData questData = ConfigDailyQuestDataMgr.Get(task_id);
            if (questData.trigger.Equals("run_x_has_not_knock"))
            {
                // trigger_args_list[0] is the required distance X, and a value of 0 or less for
                // firstKnockMeter means there was no collision. With X 500: a first collision at
                // 620 counts, no collision over 480 does not, and no collision over 510 counts.
                // Each qualifying run adds 1.
                if (firstKnockMeter >= questData.trigger_args_list[0] || (firstKnockMeter <= 0 && totalDistance >= questData.trigger_args_list[0]))
                {
                    int old = taskSubItemDatas[i].num;
                    taskSubItemDatas[i].num = Mathf.Clamp(taskSubItemDatas[i].num + 1, 0, taskSubItemDatas[i].max);
                    need_change = true;
                    if (old < taskSubItemDatas[i].max && taskSubItemDatas[i].num >= taskSubItemDatas[i].max)
                    {
                        //任务事件上报
                        PluginRequest.Instance.CompleteTask(questData.desc);
                        Logger.Debug("CompleteTask " + questData.desc);
                    }
                }
            }
        }
        if (need_change)
        {
            SaveTaskSubDatas();
        }
    }

    /// <summary>
    /// Sets one task's progress directly, clamped between 0 and max, and reports completion if it
    /// crossed max. An id with no task record changes and saves nothing.
    /// </summary>
    public static void SetTaskNum(int taskId, int num)
    {
        for (int i = 0; i < taskSubItemDatas.Count; i++)
        {
            if (taskSubItemDatas[i].id == taskId)
            {
                int old = taskSubItemDatas[i].num;
                ConfigDailyQuestData questData = ConfigDailyQuestDataMgr.Get(taskId);

                taskSubItemDatas[i].num = Mathf.Clamp(num, 0, taskSubItemDatas[i].max);
                if (old < taskSubItemDatas[i].max && taskSubItemDatas[i].num >= taskSubItemDatas[i].max)
                {
                    //任务事件上报
                    PluginRequest.Instance.CompleteTask(questData.desc);
                    Logger.Debug("CompleteTask " + questData.desc);
                }
                SaveTaskSubDatas();
                break;
            }
        }
    }

    public static void ClearAllTasks()
    {
        // Removes every task record; the save raises taskChangeAction.
        taskSubItemDatas.Clear();
        SaveTaskSubDatas();
    }
    public static void AddTask(int taskId, int cur, int max, int getmask)
    {
        // Appends without checking for duplicates, so adding the same task id twice gives two
        // records.
        taskSubItemDatas.Add(new TaskItemData(taskId, cur, max, getmask));
        SaveTaskSubDatas();
    }
    public static int GetFinishTaskNum()
    {
        int num = 0;
        for (int index = 0; index < taskSubItemDatas.Count; index++)
        {
            TaskItemData data = taskSubItemDatas[index];
            // A task counts as finished once its progress reaches max, whether or not its reward
            // has been taken.
            if (data.num >= data.max) num++;
        }
        return num;
    }
    public static bool IsTaskRewardHasGot(int index)
    {
        // These index helpers address tasks by position in the list, in the order they were added,
        // and not by task id.
        TaskItemData data = taskSubItemDatas[index];
        return data.getTask != 0;
    }
    public static bool CanGetTaskReward(int index)
    {
        TaskItemData data = taskSubItemDatas[index];
        // A reward can be taken only once progress has reached max and getTask is still 0.
        return data.num >= data.max && data.getTask == 0;
    }
    public static void SetTaskRewardHasGot(int index)
    {
        taskSubItemDatas[index].getTask = (int)TaskItemData.Get_Task_State.HaveGot;
        SaveTaskSubDatas();
    }
    public static int GetTaskNum()
    {
        return taskSubItemDatas.Count;
    }

    public static TaskItemData GetTask(int index)
    {
        return taskSubItemDatas[index];
    }

    public static bool CanGetTaskReward()
    {
        // Returns true as soon as any task has an untaken reward that is ready.
        for (int index = GetTaskNum() - 1; index >= 0; index--)
        {
            if (CanGetTaskReward(index)) return true;
        }
        return false;
    }
    public static void SaveTaskSubDatas()
    {
        DataMgr.SetDatas<TaskItemData>("Player_TaskSubDatasFlag", taskSubItemDatas);
        // Every task write goes through here, so taskChangeAction fires after each saved change.
        if (GameAction.taskChangeAction != null) GameAction.taskChangeAction();
    }


    public static void CheckDungeon()
    {
        int dungzone_min = 0;
        int dungzone_max = 0;
        GetDungeonMinMax(ref dungzone_min, ref dungzone_max);
        // A current dungeon of 0, or no dungeon records at all (GetDungeonMinMax then gives max
        // below min), resets dungeon progress.
        if (GameData.dungeonData.cur == 0 || dungzone_max < dungzone_min)
        {
            // Uses the first dungeon in list 1 from the dungeon config as the current dungeon.
            dungeonData.cur = ConfigDungeonDataMgr.GetPTDugeonList(1)[0].id;
            ClearDungeon();
            // ClearDungeon runs first, so this call takes the empty-records path of SetDungeonStar
            // and creates the first record with star arguments 0.
            SetDungeonStar(GameData.dungeonData.cur, 0, 0, 0);
        }

    }


    #region dungeon

    public static void SetDungeonStar(int dungeon, int star1, int star2, int star3)
    {
        if (ConfigDungeonDataMgr.Get(dungeon) == null) return;
        int min = 0, max = 0;
        GetDungeonMinMax(ref min, ref max);
        // When records exist, only dungeons between the lowest recorded id and the unlocked
        // frontier are accepted. Example: records 101 to 103, with 103 starred and its next id 104
        // configured, give a range of 101 to 104; writing 105 is ignored.
        if (min <= max)
        {
            if (dungeon <= max && dungeon >= min)
            {
                _SetDungeonStar(dungeon, star1, star2, star3, max);
            }
        }
        else
        {
            // With no records, max is int.MinValue, so any configured dungeon id can be written.
            _SetDungeonStar(dungeon, star1, star2, star3, max);
        }
    }

    static void _SetDungeonStar(int dungeon, int star1, int star2, int star3, int max)
    {
        // Repeats the upper-bound check, which is skipped when there are no records (max is
        // int.MinValue).
        if (max != int.MinValue &&  dungeon > max) return;
        // Stars two and three are forced to NotPassed whenever star one is NotPassed.
        star2 = star1 != (int)DungeonSubData.Dung_State.NotPassed ? star2 : (int)DungeonSubData.Dung_State.NotPassed;
        star3 = star1 != (int)DungeonSubData.Dung_State.NotPassed ? star3 : (int)DungeonSubData.Dung_State.NotPassed;
        bool has = false;
        for (int index = 0; index < dungeonSubDatas.Count; index++)
        {
            if (dungeonSubDatas[index].dung_id == dungeon)
            {
                // For an existing record, stars three and two are clamped between NotPassed and
                // Passed.
                dungeonSubDatas[index].dung_st3 = dungeon != max ? Mathf.Clamp(star3, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed) : Mathf.Clamp(star3, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed);
                dungeonSubDatas[index].dung_st2 = dungeon != max ? Mathf.Clamp(star2, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed) : Mathf.Clamp(star2, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed);
                // For an existing record below the frontier, star one is always set to Passed;
                // only the frontier dungeon keeps a clamped star one.
                dungeonSubDatas[index].dung_st1 = dungeon != max ? Mathf.Clamp(star1, (int)DungeonSubData.Dung_State.Passed, (int)DungeonSubData.Dung_State.Passed) : Mathf.Clamp(star1, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed);
                has = true;
                break;
            }
        }
        if (!has)
        {
            // A new record below the frontier, with records present, gets star one set to Passed.
            // The frontier dungeon, or any dungeon when there are no records, gets star one
            // clamped between NotPassed and Passed. Stars two and three are clamped in every case.
            dungeonSubDatas.Add(new DungeonSubData(dungeon, dungeon != max && max != int.MinValue ? Mathf.Clamp(star1, (int)DungeonSubData.Dung_State.Passed, (int)DungeonSubData.Dung_State.Passed) : Mathf.Clamp(star1, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed), dungeon != max && max != int.MinValue ? Mathf.Clamp(star2, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed) : Mathf.Clamp(star2, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed), dungeon != max && max != int.MinValue ? Mathf.Clamp(star3, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed) : Mathf.Clamp(star3, (int)DungeonSubData.Dung_State.NotPassed, (int)DungeonSubData.Dung_State.Passed)));
        }
        // Saving also raises dungeonChangeAction.
        SaveDungeonSubDatas();
    }

    public static void GetDungeonMinMax(ref int min, ref int max)
    {
        // Starts from the extreme values so any record replaces them. With no records the result
        // is min int.MaxValue and max int.MinValue, which callers read as an empty list.
        min = int.MaxValue;
        max = int.MinValue;
        int star_total = 0;
        for (int index = 0; index < dungeonSubDatas.Count; index++)
        {
            if (dungeonSubDatas[index].dung_id < min) min = dungeonSubDatas[index].dung_id;
            if (dungeonSubDatas[index].dung_id > max)
            {
                max = dungeonSubDatas[index].dung_id;
                // Keeps the star total of the record with the highest id, used below to decide
                // whether the next dungeon is unlocked.
                star_total = GetDungeonTotalStar(dungeonSubDatas[index].dung_id);
            }
        }
        int next = 0;
        if (max > 0)
            next = ConfigDungeonDataMgr.Get(max).next_id;
        // When the highest recorded dungeon has at least one star and a configured next dungeon,
        // max moves on to that next id, so max is the furthest dungeon that can be played.
        if(max != int.MinValue && star_total > 0 &&  next > 0 && ConfigDungeonDataMgr.Get(next) != null)
            max = ConfigDungeonDataMgr.Get(max).next_id;
    }

    /// <summary>
    /// 得到某关卡的总星数（0-3）
    /// </summary>
    /// <param name="dungeonId"></param>
    /// <returns></returns>
    public static int GetDungeonTotalStar(int dungeonId)
    {
        for (int index = 0; index < dungeonSubDatas.Count; index++)
        {
            // Returns the sum of the three stored star values for the first record with this id,
            // or 0 if there is no record.
            if (dungeonSubDatas[index].dung_id == dungeonId) return dungeonSubDatas[index].dung_st1 + dungeonSubDatas[index].dung_st2 + dungeonSubDatas[index].dung_st3;
        }
        return 0;
    }

    /// <summary>
    /// 得到指定关卡的数据
    /// </summary>
    public static DungeonSubData GetDungeonData(int dungeonId)
    {
        DungeonSubData data = dungeonSubDatas.Find(subData => subData.dung_id == dungeonId);
        return data;
    }

    /// <summary>
    /// 检测指定关卡指定星级是否通关
    /// </summary>
    public static bool IsPassStarForDungeon(int dungeonId, int starIndex)
    {
        DungeonSubData data = GetDungeonData(dungeonId);
        bool pass = false;
        if (data != null)
        {
            if (starIndex == 1)
            {
                // starIndex 1 to 3 picks a star; any other index, or a missing record, gives
                // false.
                pass = data.dung_st1 != (int)DungeonSubData.Dung_State.NotPassed;
            }
            else if (starIndex == 2)
            {
                pass = data.dung_st2 != (int)DungeonSubData.Dung_State.NotPassed;
            }
            else if (starIndex == 3)
            {
                pass = data.dung_st3 != (int)DungeonSubData.Dung_State.NotPassed;
            }
        }
        return pass;

    }

    /// <summary>
    /// 清除关卡通关信息
    /// </summary>
    public static void ClearDungeon()
    {
        dungeonSubDatas.Clear();
        SaveDungeonSubDatas();
    }

    /// <summary>
    /// 得到所有关卡的星星数
    /// </summary>
    /// <returns></returns>
    public static int GetAllDungeonStar()
    {
        int num = 0;
        for (int index = 0; index < dungeonSubDatas.Count; index++)
        {
            // Adds up the star values of every recorded dungeon.
            num += dungeonSubDatas[index].dung_st1 + dungeonSubDatas[index].dung_st2 + dungeonSubDatas[index].dung_st3;
        }
        return num;
    }

    public static void SaveDungeonSubDatas()
    {
        DataMgr.SetDatas<DungeonSubData>("Player_DungeonSubDatasFlag", dungeonSubDatas);
        // Dungeon record writes go through here, so dungeonChangeAction fires after each one.
        if (GameAction.dungeonChangeAction != null) GameAction.dungeonChangeAction();
    }
    #endregion


    #region 购买，商店

    /// <summary>
    /// Upserts purchases keyed on purchase_id, copying both timestamp and count from each incoming
    /// record.
    /// </summary>
    public static void SetPurchaseData(List<PurchaseData> lists)
    {
        for (int i = 0; i < lists.Count; i++)
        {
            bool has = false;
            for (int j = 0; j < purchaseDatas.Count; j++)
            {
                if (purchaseDatas[j].purchase_id == lists[i].purchase_id)
                {
                    purchaseDatas[j].buy_timestamp = lists[i].buy_timestamp;
                    purchaseDatas[j].buy_num = lists[i].buy_num;
                    has = true;
                    break;
                }
            }
            if (!has)
            {
                purchaseDatas.Add(new PurchaseData(lists[i].purchase_id, lists[i].buy_timestamp, lists[i].buy_num));
            }
        }
        SavePurchaseDatas();
    }

    public static void SetPurchaseData(int id, int num)
    {
        bool has = false;
        for (int j = 0; j < purchaseDatas.Count; j++)
        {
            if (purchaseDatas[j].purchase_id == id)
            {
                purchaseDatas[j].buy_num = num;
                has = true;
                break;
            }
        }
        if (!has)
        {
            // A new record is timestamped with the current clock seconds cast to int; an existing
            // record keeps its timestamp and only its count changes.
            purchaseDatas.Add(new PurchaseData(id, (int)Clock.Instance.seconds, num));
        }
        SavePurchaseDatas();
    }

    public static void SetPurchaseData(int id, int timestamp, int num)
    {
        bool has = false;
        for (int j = 0; j < purchaseDatas.Count; j++)
        {
            if (purchaseDatas[j].purchase_id == id)
            {
                purchaseDatas[j].buy_num = num;
                purchaseDatas[j].buy_timestamp = timestamp;
                has = true;
                break;
            }
        }
        if (!has)
        {
            purchaseDatas.Add(new PurchaseData(id, timestamp, num));
        }
        SavePurchaseDatas();
    }

    /// <summary>
    /// 得到指定购买数据
    /// </summary>
    public static PurchaseData GetPurchaseDataById(int id)
    {
        // Returns the match, or null when there is none.
        PurchaseData purchaseData = purchaseDatas.Find(purchase => purchase.purchase_id == id);
        if (purchaseData != null) return purchaseData;
        return null;
    }

    public static void ClearAllPurchaseDatas()
    {
        // Keeps every purchase record but sets its count and timestamp to 0.
        for (int index = 0; index < purchaseDatas.Count; index++)
        {
            purchaseDatas[index].buy_num = 0;
            purchaseDatas[index].buy_timestamp = 0;
        }
        SavePurchaseDatas();
    }

    public static void SavePurchaseDatas()
    {
        DataMgr.SetDatas<PurchaseData>("Player_PurchaseDataFlag", purchaseDatas);
    }
    #endregion

    #region 排行榜 begin
    public static void SetRankDatas(List<RankInfo> datas)
    {
        // Keeps the caller's list as it is, so later changes to that list are also seen here, then
        // saves it.
        rankDatas = datas;
        DataMgr.SetDatas<RankInfo>("Player_RankDataFlag", rankDatas);
    }

    public static List<RankInfo> GetRankDatas()
    {
        return rankDatas;
    }

    /// <summary>
    /// 返回排行榜数据中的5个数据
    /// </summary>
    public static List<RankInfo> GetFiveRankDatas(int rank, List<RankInfo> datas)
    {
        List<RankInfo> rankList = new List<RankInfo>();
        int index = 0;
        for (int i = 0; i < datas.Count; i++)
        {
            // index stays 0 when the rank is not found, so a missing rank is handled the same way
            // as the top entry.
            if (rank == datas[i].rank)
            {
                index = i;
                break;
            }
        }
        // With a top or missing rank, the result is the first three entries plus the last two.
        // Like every branch, it needs at least five entries.
        if (index == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                rankList.Add(datas[i]);
            }

            for (int i = (datas.Count - 2); i < datas.Count; i++)
            {
                rankList.Add(datas[i]);
            }
        }
        else if (index <= 3 && index > 0)
        {
            for (int i = 0; i < 5; i++)
            {
                rankList.Add(datas[i]);
            }
        }
        else if (index >= (datas.Count - 2) && index <= datas.Count)
        {
            // For an index within two of the end, the last five entries are returned.
            for (int i = (datas.Count - 5); i < datas.Count; i++)
            {
                rankList.Add(datas[i]);
            }
        }
        else
        {
            // Otherwise returns a window of five centred on the player. With 20 entries and index
            // 10, this gives entries 8 to 12.
            for (int i = (index - 2); i < (index + 3); i++)
            {
                rankList.Add(datas[i]);
            }
        }
        return rankList;
    }

    /// <summary>
    /// 返回排行榜数据中的10个数据
    /// </summary>
    public static List<RankInfo> GetTenRankDatas(int rank, List<RankInfo> datas)
    {
        List<RankInfo> rankList = new List<RankInfo>();
        int index = 0;
        for (int i = 0; i < datas.Count; i++)
        {
            if (rank == datas[i].rank)
            {
                index = i;
                break;
            }
        }
        // Uses the same lookup as GetFiveRankDatas. A top or missing rank returns the first five
        // entries plus the last five.
        if (index == 0)
        {
            for (int i = 0; i < 5; i++)
            {
                rankList.Add(datas[i]);
            }

            for (int i = (datas.Count - 5); i < datas.Count; i++)
            {
                rankList.Add(datas[i]);
            }
        }
        else if (index <= 10 && index > 0)
        {
            // An index from 1 to 10 returns the first ten entries.
            for (int i = 0; i < 10; i++)
            {
                rankList.Add(datas[i]);
            }
        }
        else if (index >= (datas.Count - 2) && index <= datas.Count)
        {
            // An index near the end is treated like the top case: the first five entries plus the
            // last five.
            for (int i = 0; i < 5; i++)
            {
                rankList.Add(datas[i]);
            }
            for (int i = (datas.Count - 5); i < datas.Count; i++)
            {
                rankList.Add(datas[i]);
            }
        }
        else
        {
            // Otherwise returns the first five entries, then the five centred on the player. With
            // index 30, this gives entries 0 to 4 and 28 to 32.
            for (int i = 0; i < 5; i++)
            {
                rankList.Add(datas[i]);
            }

            for (int i = (index - 2); i < (index + 3); i++)
            {
                rankList.Add(datas[i]);
            }
        }
        return rankList;
    }

    /// <summary>
    /// 判断当前分数是否比上次最高排行分数高
    /// </summary>
    public static bool BiggerThanLastHighScore(int score, List<RankInfo> datas)
    {
        bool isBigger = true;

        for (int i = 0; i < datas.Count; i++)
        {
            // The score counts as higher unless an entry for this device already has a score at or
            // above it. An empty list, or no entry for this device, gives true.
            if (datas[i].device_id == SystemInfo.deviceUniqueIdentifier && score <= datas[i].score)
            {
                isBigger = false;
                break;
            }
        }

        return isBigger;
    }
    #endregion 排行榜 end

    public static bool CanGetRankReward()
    {
        int dungzone_min = 0;
        int dungzone_max = 0;
        GetDungeonMinMax(ref dungzone_min, ref dungzone_max);
        int open_play_level = ConfigConstantDataMgr.GetInt("wujing_can_play_level");
        // Needs at least one day since the last rank reward, a non-zero last rank, and an unlocked
        // frontier dungeon id above the configured wujing_can_play_level.
        return GameMgr.DiffDay(resultData.RankRewardTimestamp) > 0 && GameData.globalData.lastRank != 0 && dungzone_max > open_play_level;
    }
    #region 礼包购买

    public static void SetGiftBagData(List<GiftBagData> lists)
    {
        for (int i = 0; i < lists.Count; i++)
        {
            bool has = false;
            for (int j = 0; j < giftBagDatas.Count; j++)
            {
                // Gift bags are keyed on their string id, compared with Equals.
                if (giftBagDatas[j].giftBagId.Equals(lists[i].giftBagId))
                {
                    giftBagDatas[j].open_timestamp = lists[i].open_timestamp;
                    giftBagDatas[j].open_times = lists[i].open_times;
                    giftBagDatas[j].buy_num = lists[i].buy_num;
                    has = true;
                    break;
                }
            }
            if (!has)
            {
                giftBagDatas.Add(new GiftBagData(lists[i].giftBagId, lists[i].open_timestamp, lists[i].open_times, lists[i].buy_num));
            }
        }
        SaveGiftBagDatas();
    }
    public static void SetGiftBagDataBuyNum(string id, int buy_num)
    {
        bool has = false;
        for (int j = 0; j < giftBagDatas.Count; j++)
        {
            if (giftBagDatas[j].giftBagId.Equals(id))
            {
                giftBagDatas[j].buy_num = buy_num;
                has = true;
                break;
            }
        }
        if (!has)
        {
            // A new record gets the current clock seconds as its open timestamp and 0 open times.
            giftBagDatas.Add(new GiftBagData(id, (int)Clock.Instance.seconds, 0, buy_num));
        }
        SaveGiftBagDatas();
    }
    public static void SetGiftBagData(string id, int opentimes)
    {
        bool has = false;
        for (int j = 0; j < giftBagDatas.Count; j++)
        {
            if (giftBagDatas[j].giftBagId.Equals(id))
            {
                giftBagDatas[j].open_times = opentimes;
                has = true;
                break;
            }
        }
        if (!has)
        {
            // A new record gets the current clock seconds as its open timestamp and a buy count of
            // 0.
            giftBagDatas.Add(new GiftBagData(id, (int)Clock.Instance.seconds, opentimes, 0));
        }
        SaveGiftBagDatas();

    }
    public static void SetGiftBagData(string id, int timestamp, int opentimes)
    {
        bool has = false;
        for (int j = 0; j < giftBagDatas.Count; j++)
        {
            if (giftBagDatas[j].giftBagId.Equals(id))
            {
                giftBagDatas[j].open_times = opentimes;
                giftBagDatas[j].open_timestamp = timestamp;
                has = true;
                break;
            }
        }
        if (!has)
        {
            giftBagDatas.Add(new GiftBagData(id, timestamp, opentimes, 0));
        }
        SaveGiftBagDatas();

    }

    /// <summary>
    /// 得到指定购买数据
    /// </summary>
    public static GiftBagData GetGiftBagDataById(string id)
    {
        GiftBagData giftBagData = giftBagDatas.Find(giftBag => giftBag.giftBagId.Equals(id));
        if (giftBagData != null) return giftBagData;
        return null;
    }

    public static void ClearAllGiftBagDatas()
    {
        for (int i = 0; i < giftBagDatas.Count; i++)
        {
            giftBagDatas[i].open_timestamp = 0;
            giftBagDatas[i].open_times = 0;
            giftBagDatas[i].buy_num = 0;
        }
        SaveGiftBagDatas();
    }

    public static bool CanGetSignReward()
    {
        ConfigConstantData welfareOpen = ConfigConstantDataMgr.Get("signgift_open_limit");
        int dungzone_min = 0;
        int dungzone_max = 0;
        GetDungeonMinMax(ref dungzone_min, ref dungzone_max);
        // Sign rewards need at least one day since the last login reward and a frontier dungeon id
        // greater than signgift_open_limit, whose value is stored as a string and parsed here.
        bool can = GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) >= 1 && int.Parse(welfareOpen.value) < dungzone_max;
        return can;
    }
    public static void SaveGiftBagDatas()
    {
        DataMgr.SetDatas<GiftBagData>("Player_GiftBagDataFlag", giftBagDatas);

    }
    #endregion

    /// <summary>
    /// 增加服装
    /// </summary>
    public static void AddClothes(int playerId, int which)
    {
        // Clothes missing from the clothes config, or already owned, are ignored, so adding twice
        // keeps one record.
        ConfigChangeClothesData clothesData = ConfigChangeClothesDataMgr.Get(playerId, which);
        if (clothesData == null) return;

        ClothesData clothes = GetClothes(playerId, which);
        
        if (clothes == null)
        {
            clothesDatas.Add(new ClothesData(playerId, which));
            SaveClothesDatas();
            if (GameAction.clothesAction != null) GameAction.clothesAction(playerId);
        }
    }

    /// <summary>
    /// 查询指定服装
    /// </summary>
    public static ClothesData GetClothes(int playerId, int which)
    {
        ConfigChangeClothesData clothesData = ConfigChangeClothesDataMgr.Get(playerId, which);
        // Returns null for unconfigured clothes even if a stored record exists; SetPlayerClothes
        // and RemoveClothes depend on this check.
        if (clothesData == null) return null;
        return clothesDatas.Find(clothes => clothes.player_id == playerId && clothes.which_chothes == which);
    }


    /// <summary>
    /// 删除服装
    /// </summary>
    public static void RemoveClothes(int playerId, int which)
    {
        // Removes the first record matching player and clothes index, saves and raises
        // clothesAction; clothes that are not owned change nothing.
        ClothesData clothes = GetClothes(playerId, which);
        if (clothes != null)
        {
            for (int index = 0; index < clothesDatas.Count; index++)
            {
                if (clothesDatas[index].player_id == playerId && clothesDatas[index].which_chothes == which)
                {
                    clothesDatas.RemoveAt(index);
                    SaveClothesDatas();
                    if (GameAction.clothesAction != null) GameAction.clothesAction(playerId);
                    break;
                }
            }
            
        }
    }

    /// <summary>
    /// 查询所有拥有服装
    /// </summary>
    public static List<int> GetAllOwnClothes(int playerId)
    {
        // Collects the clothes indexes of every owned record for this player, in stored order.
        List<int> tempClothes = new List<int>();
        for (int i = 0; i < clothesDatas.Count; i++)
        {
            if (clothesDatas[i].player_id == playerId)
            {
                tempClothes.Add(clothesDatas[i].which_chothes);
            }
        }

        return tempClothes;
    }

    /// <summary>
    /// 成功购买一件服装，并换上
    /// </summary>
    public static void SucceedAddAndSetClothes(int playerId, int whichClothes)
    {
        ClothesData clothes = GetClothes(playerId, whichClothes);
        
        // Acts only when the clothes are not yet owned: it grants them and then wears them. For
        // clothes already owned, the current outfit is left unchanged.
        if (clothes == null)
        {
            AddClothes(playerId, whichClothes);
            SetPlayerClothes(playerId, whichClothes);
        }
    }
    public static void SaveClothesDatas()
    {
        DataMgr.SetDatas<ClothesData>("Player_ClothesDataFlag", clothesDatas);

    }
    #region  幸运转盘

    public static bool CanGetWheelFree()
    {
        int free_time = ConfigConstantDataMgr.GetInt("luckywheel_free_hour");
        // The free spin is available once more than the configured number of hours has passed
        // since the last spin. With 8 hours (28800 seconds), a last spin at 1000 and now at 30000,
        // the result is 28800 - 30000 + 1000 = -200, so the spin is available.
        int cy_time = free_time * 60 * 60 - (int)Clock.Instance.seconds + wheelData.Last_Wheel_TimeStamp;
        return cy_time < 0;
    }

    public static bool CanGetExchangeNum()
    {
        int quan_id = ConfigConstantDataMgr.GetInt("luckywheel_canexchange_usequan");

        // Checks whether the held count of the configured coupon item covers the configured number
        // needed; an exact match is enough.
        int can = GameData.GetItemNum(quan_id) - ConfigConstantDataMgr.GetInt("luckywheel_canexchange_usequan_num");
        return can >= 0;
    }

    #endregion


    #region 兑换码
    /// <summary>
    /// 领取兑换码，保存到最新
    /// </summary>
    /// <param name="code">Code.</param>
    public static void AddExchangeCode(string code)
    {
        // New codes go to the front, so the list runs from newest to oldest.
        exchangeCodeListDatas.Insert(0, new ExchangeCodeListData(code));
        SaveExchangeCodeListDatas();
    }

    public static void SetExchangeCodeList(List<string> codeList)
    {
        // Replaces the whole list with the given codes, keeping their order.
        exchangeCodeListDatas.Clear();
        for (int i = 0; i < codeList.Count; i++)
        {
            exchangeCodeListDatas.Add(new ExchangeCodeListData(codeList[i]));
        }
        SaveExchangeCodeListDatas();
    }


    /// <summary>
    /// 获得兑换码组
    /// </summary>
    /// <returns>The exchange code list.</returns>
    public static List<string> GetExchangeCodeList()
    {
        List<string> codeList = new List<string>();
        for (int i = 0; i < exchangeCodeListDatas.Count; i++)
        {
            codeList.Add(exchangeCodeListDatas[i].code);
        }
        return codeList;
    }

    /// <summary>
    /// 获得兑换码，拼字符串
    /// </summary>
    /// <returns>The exchange code list.</returns>
    public static string GetExchangeCodeStr()
    {
        string temp = string.Empty;
        List<string> codeList = GetExchangeCodeList();
        for (int i = 0; i < codeList.Count; i++)
        {
            // Every code is followed by a newline, including the last one.
            temp += codeList[i] + "\n";
        }
        // When there are no codes, the result is multilingual text 55.
        if (temp.Equals(string.Empty))
            temp = ConfigMultilingualDataMgr.Get(55).value;
        return temp;
    }

    /// <summary>
    /// 保存兑换码组
    /// </summary>
	public static void SaveExchangeCodeListDatas()
	{
    }
    #endregion

    #region 关卡奖励
    public static void SetDungeonRewardData(int id, int star, int num)
    {
        bool has = false;
        for (int j = 0; j < dungeonRewardDatas.Count; j++)
        {
            // Reward records are keyed on dungeon id plus star, so each star of a dungeon has its
            // own reward count.
            if (dungeonRewardDatas[j].dungeon_id == id && dungeonRewardDatas[j].dungeon_star == star)
            {
                dungeonRewardDatas[j].reward_num = num;
                has = true;
                break;
            }
        }
        if (!has)
        {
            dungeonRewardDatas.Add(new DungeonRewardData(id, star, num));
        }
        SaveDungeonRewardDatas();
    }

    public static DungeonRewardData GetDungeonRewardDataById(int id, int star)
    {
        DungeonRewardData dungeonRewardData = dungeonRewardDatas.Find(dungeonReward => dungeonReward.dungeon_id == id && dungeonReward.dungeon_star == star);
        if (dungeonRewardData != null) return dungeonRewardData;
        return null;
    }


    public static void SaveDungeonRewardDatas()
    {
        DataMgr.SetDatas<DungeonRewardData>("Player_DungeonRewardDataFlag", dungeonRewardDatas);
    }


    #endregion
}
