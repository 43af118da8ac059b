/*
 * Shows a popup that lists reward items. Open(int, ...) fills pbriServerData in one of two ways.
 * For types 0, 1 and 6 it filters the caller's list. For types 2, 3, 4, 5 and 7 it builds entries
 * from config or current purchase state, and those builders also grant the items through
 * GameData.AddItem and report them through PluginRequest. An entry is kept only if its item config
 * has a non-empty icon or it is a player config. When nothing remains the window is not opened.
 * Otherwise OnActive lays out pooled slots in a grid. A request that arrives while the window is
 * open is queued in closeHandle, and Close replays one queued action each time it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardWindow : SingletonWindow<RewardWindow>
{
	/// <summary>
	/// Value 7 matches the month card case in Open.
	/// </summary>
	public enum Type
	{
		MonthToken = 7,
	}

	/// <summary>
	/// StarReward matches case 5 in Open.
	/// </summary>
	public static class DungeonTypes
	{
		public const int StarReward = 5;
	}

	private GameObject itemTemplate;
	/// <summary>
	/// Pool of cloned slots reused across openings; it grows when more rewards are shown and never
	/// shrinks, and surplus slots are hidden.
	/// </summary>
	private List<GameObject> itemList = new List<GameObject>();
	/// <summary>
	/// Rewards for the current opening; cleared at the start of every Open(int, ...).
	/// </summary>
	private List<pbRewardItem> pbriServerData = new List<pbRewardItem>();
	/// <summary>
	/// First-in first-out list of actions, one taken per Close; Open queues itself here when
	/// already open, and AddCloseHandle replaces the whole list.
	/// </summary>
	private List<Utils.VoidHandle> closeHandle = new List<Utils.VoidHandle>();

    /// <summary>
    /// initPos and interval are indexed by the layout l chosen in OnActive: index 0 to 3 for 1, 2,
    /// 3 and 4 or more items. Slot i sits at initPos[l] plus interval[l] scaled by column i%3 and
    /// row i/3.
    /// </summary>
    private Vector3[] initPos = new Vector3[]{
        new Vector3(0, -30, 0),
        new Vector3(-60, -30, 0),
        new Vector3(-140, -30, 0),
        new Vector3(-140, 40, 0)};

    /// <summary>
    /// The fourth entry is a Vector3 converted implicitly to Vector2, so only its x and y (140,
    /// -140) are kept.
    /// </summary>
    private Vector2[] interval = new Vector2[]{
        new Vector2(0, 0),
        new Vector2(140, 0),
        new Vector2(140, 0),
        new Vector3(140, -140, 0)};

	//奖励类型
	private int m_type;
    /// <summary>
    /// Cached by Open and copied to the labels in OnActive, because the labels are only resolved in
    /// OnStart.
    /// </summary>
    string _tip = string.Empty;
    string _title = string.Empty;
    UILabel _tipLabel;
    UILabel _titleLabel;

    //是否显示具体奖励
    private bool isShowReward = true;
    GameObject btn_ok;

	public RewardWindow()
		: base(WindowDef.LayerType.Panel5)
	{
	}

	public override string Bundle{
		get { return "RewardWindow"; }
	}

	/// <summary>
	/// Resolves child widgets by path and hides the template so that only clones appear.
	/// </summary>
	protected override void OnStart()
	{
		base.OnStart();
        _tipLabel = Find<UILabel>("AnchorC/Center/Panel/Tip");
        _titleLabel = Find<UILabel>("AnchorC/Center/Panel/Sprite/lab_title");
		itemTemplate = Find("AnchorC/Center/Panel/Item");
		itemTemplate.SetActive(false);

        btn_ok = Find("AnchorC/Center/Panel/BtnOk");
        // The OK button closes the window through OnClickBg.
        Register(btn_ok).onClick = OnClickBg;
	}
	/// <summary>
	/// 打开UI
	/// </summary>
	/// <param name="type">0.关卡的常规奖励.1.怪物掉落。2.每日登录奖励，3 充值奖励， 4 购买道具奖励 5 关卡累计获得星星数量奖励</param>
	/// <param name="rewardList">Reward list.奖励物品列表（包含星星奖励可以当做物品看待）</param>
	/// <param name="tip">Tip.显示提示</param>
	public void Open(int type, pbRewardItemList rewardList = null, string tip = "")
	{
		// Queues a replay with the same type and list, so it runs after the current popup is
		// closed.
		if (IsOpened)
		{
			closeHandle.Add(delegate() {
				Open(type, rewardList);
			});
            return;
		}

        m_type = type;
        // Cleared so that rewards from a previous opening are not shown again.
        pbriServerData.Clear();

        _tip = tip;
        _title = ConfigMultilingualDataMgr.Get(49).value;

        switch (type)
        {
            case 0:
                {
                    // Types 0, 1 and 6 use the same filter. An entry is kept when its item config
                    // has a non-empty icon, or else when its id is a player config, and is dropped
                    // otherwise. rewardList is dereferenced, so these types need a non-null list.
                    for (int i = 0; i < rewardList.reward_list.Count; i++)
                    {
                        pbRewardItem reward = rewardList.reward_list[i];
                        ConfigItemData item = ConfigItemDataMgr.Get(reward.base_id);
                        if (item != null && !item.icon.Equals(string.Empty))
                        {
                            pbriServerData.Add(reward);
                        }
                        else
                        {
                            ConfigPlayerData itemPlayer = ConfigPlayerDataMgr.Get(reward.base_id);

                            if (itemPlayer != null)
                            {
                                pbriServerData.Add(reward);
                            }
                        }
                    }
                }
                break;

            case 1:
                {
                    // Same filter as case 0.
                    for (int i = 0; i < rewardList.reward_list.Count; i++)
                    {
                        pbRewardItem reward = rewardList.reward_list[i];
                        ConfigItemData item = ConfigItemDataMgr.Get(reward.base_id);
                        if (item != null && !item.icon.Equals(string.Empty))
                        {
                            pbriServerData.Add(reward);
                        }
                        else
                        {
                            ConfigPlayerData itemPlayer = ConfigPlayerDataMgr.Get(reward.base_id);
                            if (itemPlayer != null)
                            {
                                pbriServerData.Add(reward);
                            }
                        }
                    }
                }
                break;

            case 2:
                {
                    // Cases 2, 3, 4, 5 and 7 ignore rewardList; each builder grants its rewards
                    // itself before they are shown.
                    GetLoginRewardList();
                }
                break;

            case 3:
                {
                    GetPurchaseRewardList();
                }
                break;

            case 4:
                {
                    GetPurchaseShopRewardList();
                }
                break;
            case 5:
                {
                    GetDungeonStarRewardList();
                }
                break;
            case 6:
                {
                    // Same filter as case 0.
                    for (int i = 0; i < rewardList.reward_list.Count; i++)
                    {
                        pbRewardItem reward = rewardList.reward_list[i];
                        ConfigItemData item = ConfigItemDataMgr.Get(reward.base_id);
                        if (item != null && !item.icon.Equals(string.Empty))
                        {
                            pbriServerData.Add(reward);
                        }
                        else
                        {
                            ConfigPlayerData itemPlayer = ConfigPlayerDataMgr.Get(reward.base_id);
                            if (itemPlayer != null)
                            {
                                pbriServerData.Add(reward);
                            }
                        }
                    }
                }
                break;
            case 7:
                {
                    GetMonthCardRewardList();
                }
                break;
        }

        // Returning here leaves the window closed; any rewards granted by the builders above stay
        // granted.
        if (pbriServerData == null || pbriServerData.Count < 1)
        {
            return;
        }
		Open();
	}

	/// <summary>
	/// Converts each ItemData id and count into a pbRewardItem and opens the result as type 1 with
	/// no tip.
	/// </summary>
	public void Open(List<ItemData> rewardList){
		pbRewardItemList rivri = new pbRewardItemList();
		for (int i = 0; i < rewardList.Count; i++) {
			pbRewardItem pbri = new pbRewardItem();
			pbri.base_id = rewardList[i].id;
			pbri.num = rewardList[i].num;
			
			rivri.reward_list.Add (pbri);
		}
		Open (1, rivri);
	}

	/// <summary>
	/// Same conversion as Open(List&lt;ItemData&gt;), opened under the caller's type.
	/// </summary>
	public void OpenByType(int type, List<ItemData> rewardList){
		pbRewardItemList rivri = new pbRewardItemList();
		for (int i = 0; i < rewardList.Count; i++) {
			pbRewardItem pbri = new pbRewardItem();
			pbri.base_id = rewardList[i].id;
			pbri.num = rewardList[i].num;
			
			rivri.reward_list.Add (pbri);
		}
		Open (type, rivri);
	}

	public void OpenByType(int type, List<ItemData> rewardList, string tips)
	{

	}

	protected override void OnActive(bool active)
	{
		base.OnActive(active);
		if (active)
		{
			SoundManager.PlayAudio("sys_reword");
			int itemcount = pbriServerData.Count;
			//根据实际个数确定布局
			int l = itemcount >= 4 ? 3 : itemcount - 1;

			int i = 0;
			for (i = 0; i < itemcount; i++)
			{
				GameObject go;
				if (i >= itemList.Count)
				{
					// Clones the template under the same parent only when the pool is too small.
					go = Utils.Instantiate(itemTemplate, itemTemplate.transform.parent);
					go.name = string.Format("Item{0}", i);
					itemList.Add(go);
				}
				itemList[i].SetActive(true);

				// The constructor fills the slot's visuals; the wrapper is not kept afterwards.
				RewardItem rewardItem = new RewardItem(itemList[i], pbriServerData[i]);
				// Example with 5 items, l = 3: slots 0 to 2 sit at x -140, 0 and 140 with y 40.
				// Slot 4 has column 1 and row 1, so x = -140 + 140 = 0 and y = 40 - 140 = -100.
				// With 2 items, l = 1 places them at x -60 and 80 with y -30.
				itemList[i].transform.localPosition = new Vector3(initPos[l].x + interval[l].x * (i % 3), initPos[l].y + interval[l].y * (i / 3), initPos[l].z);
			}
			// Hides pooled slots beyond the current reward count.
			for (; i < itemList.Count; i++)
			{
				itemList[i].SetActive(false);
			}



            _tipLabel.text = _tip;
            _titleLabel.text = _title;
            Find<UILabel>("AnchorC/Center/Panel/BtnOk/Label").text = ConfigMultilingualDataMgr.Get(19).value ;
		}
	}

	public override void Close()
	{
		// The base window closes first, then one queued action is removed and run, and that action
		// may reopen this window.
		base.Close();
		if (closeHandle != null && closeHandle.Count > 0)
		{
			Utils.VoidHandle h = closeHandle[0];
			closeHandle.RemoveAt(0);
			h();
		}
	}

    //parm handle 确定事件
	public void AddCloseHandle(Utils.VoidHandle handle)
	{
		Logger.Debug("handle == " + handle + " closeHandle = " + closeHandle);
        // A null handle is ignored. Otherwise the queue is cleared so this handle is the only
        // pending action, and any queued reopen requests are discarded.
        if (handle == null || closeHandle == null)
		{
			return;
		}
		
		if (closeHandle != null)
		{
			closeHandle.Clear();	
		}
		
		closeHandle.Add(handle);
	}

	private void OnClickClose(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Close();		
	}

	private void OnClickBg(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Close();
	}

    //打开登录奖励获取 进行数据获取与转变
    void GetLoginRewardList()
	{
        // Picks the config for the current login day. A type 1 day gives new_id/new_num when
        // Buy_Player_Flag is 1, or when that day's reward flag and Login_Interrupt are both 1.
        // Every other case gives item_id/item_num. The chosen item is always added to GameData and
        // is reported only when its item config exists.
        ConfigLoginRewardData data = ConfigLoginRewardDataMgr.Get(GameData.signData.Login_Reward_Day);
        pbRewardItem pri = new pbRewardItem();
        if (data != null)
        {
			if(data.type == 1 && GameData.signData.Buy_Player_Flag == 1){
				pri.base_id = data.new_id;
				pri.num = data.new_num;
				GameData.AddItem (data.new_id, data.new_num);	
				ConfigItemData itemNew = ConfigItemDataMgr.Get(data.new_id);
				if (itemNew != null) {
					PluginRequest.Instance.GetItem(data.new_id.ToString(), itemNew.name, data.new_num, "签到获得");
				}
			}
            else if (data.type == 1 && GameData.signData.GetDayRewardFlag(GameData.signData.Login_Reward_Day) == 1 && GameData.signData.Login_Interrupt == 1)
            {
                pri.base_id = data.new_id;
                pri.num = data.new_num;
                GameData.AddItem (data.new_id, data.new_num);
                ConfigItemData item = ConfigItemDataMgr.Get(data.new_id);
                if (item != null) {
                    PluginRequest.Instance.GetItem(data.new_id.ToString(), item.name, data.new_num, "签到获得");
                }
            }
            else
            {
                pri.base_id = data.item_id;
                pri.num = data.item_num;
                GameData.AddItem (data.item_id, data.item_num);
                ConfigItemData item = ConfigItemDataMgr.Get(data.item_id);
                if (item != null) {
                    PluginRequest.Instance.GetItem(data.item_id.ToString(), item.name, data.item_num, "签到获得");
                }
            }
        }
        else
        {
            Logger.Error("the login reward of the " + GameData.signData.Login_Reward_Day + " day is null!");
        }

        // A granted id that is a player rather than an iconed item sets that player's level to 1
        // and closes the window instead of being listed. pbriServerData then stays empty, so Open
        // returns without showing anything.
        ConfigItemData itemData = ConfigItemDataMgr.Get(pri.base_id);
        if (itemData != null && !itemData.icon.Equals(string.Empty))
        {
            pbriServerData.Add(pri);
        }
        else
        {
            ConfigPlayerData player = ConfigPlayerDataMgr.Get(pri.base_id);
            if(player != null)
            {
                GameData.SetPlayerLevel(player.id, 1);
                Close();
            }
        }

        // The top bar refresh and the task change notification run whether or not anything is
        // listed.
        SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();
        if (GameAction.taskChangeAction != null) {
			GameAction.taskChangeAction();
		}
    }
    /// <summary>
    /// 获得购买道具的礼品信息
    /// </summary>
    void GetPurchaseRewardList()
    {
        // Uses the gifts of the current purchase; a null list closes the window and adds nothing.
        // Every gift is added to GameData. A player gift is listed and set to level 1 only when
        // its level is 0 or less. The report's source text depends on price_type being 1 or 2, and
        // other price types are not reported.
        List<ConfigPurchaseData.GiftData> giftDatas = ConfigPurchaseDataMgr.CurPurchaseData.GetGiftItems();
        if (giftDatas == null)
        {
            Close();
        }
        else
        {
            for(int i = 0;i < giftDatas.Count; i++)
            {
                pbRewardItem pri = new pbRewardItem();
                pri.base_id = giftDatas[i].base_id;
                pri.num = giftDatas[i].num;
                ConfigItemData item = ConfigItemDataMgr.Get(pri.base_id);

                if (item != null && !item.icon.Equals(string.Empty))
                {
                    pbriServerData.Add(pri);
                }
                else
                {
                    ConfigPlayerData player = ConfigPlayerDataMgr.Get(pri.base_id);
                    
                    if(player != null)
                    {
                        if(GameData.GetPlayerLevel(pri.base_id) <= 0)
                        {
                            pbriServerData.Add(pri);
                            GameData.SetPlayerLevel(player.id,1);
                            GameData.AddItem(player.cost[0], 0);
                        }
                    }
                }

                GameData.AddItem(giftDatas[i].base_id, giftDatas[i].num);

                Logger.Debug ("giftDatas[i].base_id = " + giftDatas[i].base_id);

				ConfigItemData itemb = ConfigItemDataMgr.Get(giftDatas[i].base_id);
				if (itemb != null && ConfigPurchaseDataMgr.CurPurchaseData.price_type == 1) {
					PluginRequest.Instance.GetItem(giftDatas[i].base_id.ToString(), itemb.name, giftDatas[i].num, "充值获得");
				}else if (itemb != null && ConfigPurchaseDataMgr.CurPurchaseData.price_type == 2) {
					PluginRequest.Instance.GetItem(giftDatas[i].base_id.ToString(), itemb.name, giftDatas[i].num, "钻石购买");
				}
            }

            // Other windows are refreshed only if they exist and are open, so their shown counts
            // match the new totals.
            if (SingletonWindow<MainFrameTopWindow>.Instance != null && SingletonWindow<MainFrameTopWindow>.Instance.IsOpened)
            {
                SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();
            }
            if (SingletonWindow<PurchaseWindow>.Instance != null && SingletonWindow<PurchaseWindow>.Instance.IsOpened)
            {
                SingletonWindow<PurchaseWindow>.Instance.RefleshNum();
            }
            if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.RefleshNum();
            }
        }           
    }

    /// <summary>
    /// 获得购买道具中的礼品信息
    /// </summary>
    void GetPurchaseShopRewardList()
    {
        // Uses the single item of the current shop entry; a null entry closes the window and adds
        // nothing.
        ConfigItemShopData giftData = ConfigItemShopDataMgr.CurShopItemData;
        if (giftData == null)
        {
            Close();
        }
        else
        {
            pbRewardItem pri = new pbRewardItem();
            pri.base_id = giftData.GetItemId();
            pri.num = giftData.GetItemNum();

            ConfigItemData item = ConfigItemDataMgr.Get(pri.base_id);
            if (item != null && !item.icon.Equals(string.Empty))
            {
                pbriServerData.Add(pri);
            }
            else
            {
                ConfigPlayerData player = ConfigPlayerDataMgr.Get(pri.base_id);
                if (player != null)
                {
                    pbriServerData.Add(pri);
                }
            }

            Logger.Debug("giftData.GetItemId() == " + giftData.GetItemId() + " giftData.GetItemNum() = " + giftData.GetItemNum());
            // The item is added whether or not it passed the display filter above.
            GameData.AddItem(giftData.GetItemId(), giftData.GetItemNum());

            ConfigItemData itemData = ConfigItemDataMgr.Get(giftData.GetItemId());
            if (itemData != null) {
                PluginRequest.Instance.GetItem(giftData.GetItemId().ToString(), itemData.name, giftData.GetItemNum(), "购买道具奖励获得");
            }

            if (SingletonWindow<MainFrameTopWindow>.Instance != null && SingletonWindow<MainFrameTopWindow>.Instance.IsOpened)
            {
                SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();
            }
        }
    }
    /// <summary>
    /// 关卡星级奖励
    /// </summary>
    public void GetDungeonStarRewardList() {
        // Reads the star reward list from StarRewardWindow's data; a null list closes the window.
        // Each entry is filtered for display, added to GameData and reported when its item config
        // exists.
        List<ItemData> itemData = SingletonWindow<StarRewardWindow> .Instance.data.GetRewardList ();
        if (itemData == null)
        {
            Close();
        }
        else
        {
            for (int i = 0; i < itemData.Count; i++)
            {
                pbRewardItem pri = new pbRewardItem();
                pri.base_id = itemData[i].id;
                pri.num = itemData[i].num;

                ConfigItemData item = ConfigItemDataMgr.Get(pri.base_id);
                if (item != null && !item.icon.Equals(string.Empty))
                {
                    pbriServerData.Add(pri);
                }
                else
                {
                    ConfigPlayerData player = ConfigPlayerDataMgr.Get(pri.base_id);
                    if (player != null)
                    {
                        pbriServerData.Add(pri);
                    }
                }

                GameData.AddItem(itemData[i].id, itemData[i].num);

                ConfigItemData itemm = ConfigItemDataMgr.Get(itemData[i].id);
                if (itemm != null) {
                    PluginRequest.Instance.GetItem(itemData[i].id.ToString(), itemm.name , itemData[i].num, "关卡星星奖励");
                }
            }

            if (SingletonWindow<MainFrameTopWindow>.Instance != null && SingletonWindow<MainFrameTopWindow>.Instance.IsOpened)
            {
                SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();
            }
        }
    }

    /// <summary>
    /// 获得福利卡的礼品信息
    /// </summary>
    public void GetMonthCardRewardList()
    {
        // Works like GetPurchaseRewardList, except that a player gift is always listed. Its level
        // is set to 1 only when currently 0 or less, and every report uses one fixed source text.
        List<ConfigPurchaseData.GiftData> giftDatas = ConfigPurchaseDataMgr.CurPurchaseData.GetGiftItems();
        if (giftDatas == null)
        {
            Close();
        }
        else
        {
            for(int i = 0;i < giftDatas.Count; i++)
            {
                pbRewardItem pri = new pbRewardItem();
                pri.base_id = giftDatas[i].base_id;
                pri.num = giftDatas[i].num;
                ConfigItemData item = ConfigItemDataMgr.Get(pri.base_id);

                if (item != null && !item.icon.Equals(string.Empty))
                {
                    pbriServerData.Add(pri);
                }
                else
                {
                    ConfigPlayerData player = ConfigPlayerDataMgr.Get(pri.base_id);
                    
                    if(player != null)
                    {
                        pbriServerData.Add(pri);
                        if(GameData.GetPlayerLevel(pri.base_id) <= 0)
                        {
                            GameData.SetPlayerLevel(player.id,1);
                            GameData.AddItem(player.cost[0], 0);
                        }
                    }
                }

                GameData.AddItem(giftDatas[i].base_id, giftDatas[i].num);

                Logger.Debug ("giftDatas[i].base_id = " + giftDatas[i].base_id);

                ConfigItemData itemb = ConfigItemDataMgr.Get(giftDatas[i].base_id);
                if (itemb != null) {
                    PluginRequest.Instance.GetItem(giftDatas[i].base_id.ToString(), itemb.name , giftDatas[i].num, "福利卡奖励获得");
                }
            }

            if (SingletonWindow<MainFrameTopWindow>.Instance != null && SingletonWindow<MainFrameTopWindow>.Instance.IsOpened)
            {
                SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();
            }
            if (SingletonWindow<PurchaseWindow>.Instance != null && SingletonWindow<PurchaseWindow>.Instance.IsOpened)
            {
                SingletonWindow<PurchaseWindow>.Instance.RefleshNum();
            }
            if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.RefleshNum();
            }
        }           
    }

    //内部item类
    public class RewardItem
    {
        /// <summary>
        /// Binds one pooled slot GameObject to one reward and fills its sprite and labels.
        /// </summary>
        public GameObject mGO;

        private UISprite icon;
        private UILabel lbName;
        private UILabel lbNum;
        private pbRewardItem pbri;
        private UISprite itemBG;
        private UISprite petInfor;

        private UILabel labName;

        /// <summary>
        /// The slot must have children named icon, name, num, ItemBG and lab_name, because each
        /// found child is dereferenced immediately.
        /// </summary>
        public RewardItem(GameObject go, pbRewardItem pbri)
        {
            mGO = go;
            this.pbri = pbri;
            icon = mGO.transform.Find("icon").GetComponent<UISprite>();
            lbName = mGO.transform.Find("name").GetComponent<UILabel>();
            lbNum = mGO.transform.Find("num").GetComponent<UILabel>();
            itemBG = mGO.transform.Find("ItemBG").GetComponent<UISprite>();
            labName = mGO.transform.Find("lab_name").GetComponent<UILabel>();
            Init();
        }
        private void Init()
        {
            // Item config takes precedence. A player id instead puts the player's name in all
            // three labels. A zero count shows the item name in the count label.
            ConfigItemData item = ConfigItemDataMgr.Get(pbri.base_id);
            if (item != null)
            {
                icon.spriteName = item.icon;
                lbName.text = item.name;
                labName.text = item.name;
                if (pbri.num != 0)
                {
                    lbNum.text = pbri.num.ToString();
                }
                else
                {
                    lbNum.text = item.name;
                }

            }
            else if (ConfigPlayerDataMgr.IsPlayer(pbri.base_id))
            {
                ConfigPlayerData player = ConfigPlayerDataMgr.Get(pbri.base_id);
                icon.spriteName = player.icon;
                lbName.text = player.name;
                labName.text = player.name;
                lbNum.text = player.name;
            }

            // These two ids show the name label instead of the count and are scaled to 1.2. Every
            // other id resets the scale to one, which matters because slots are reused.
            if(pbri.base_id == 11 || pbri.base_id == 12)
            {
                this.lbNum.gameObject.SetActive(false);
                this.labName.gameObject.SetActive(true);
                this.mGO.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
            }
            else
            {
                this.lbNum.gameObject.SetActive(true);
                this.labName.gameObject.SetActive(false);
                this.mGO.transform.localScale = Vector3.one;
            }
        }
        /// <summary>
        /// Destroys the slot through Utils.SafeDestroy, which receives mGO by reference.
        /// </summary>
        public void Destroy()
        {
            Utils.SafeDestroy(ref mGO);
        }
    }

}
