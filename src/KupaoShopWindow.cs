/*
 * Shows the pre-run shop for the endless mode. On activation it hides the main window's panels and
 * builds one ShopItem row per configured item. It also shows the stored high score, how old it is
 * and any active bless. Rows share ItemShopDataMgr.InfiniteStartUsingItemDict with the window; it
 * marks the items a player wants to start a run with. The start button checks stamina, can
 * auto-buy marked items the player holds none of, then switches the game state. Buying records
 * CurItemIndex and buyResultAction on this singleton so RewardForPurchase can finish an external
 * purchase later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KupaoShopWindow : SingletonWindow<KupaoShopWindow> 
{
	// ScrollView
	private UIScrollView m_scroll_view;
	private UIPanel m_scroll_panel;
	private GameObject m_ItemPrefab;
	private GameObject m_ItemList;
	
	private UISprite icon;
	private UILabel score;
	private UILabel lb_tips;

	private UILabel LabBless;
	private GameObject descPanel;
	private UILabel instrucDesc;

	//Item List
	private List<ShopItem> m_ShopItemList = new List<ShopItem>();
	
	/// <summary>
	/// Row layout: the first row sits at local y 200 and each later row 115 lower.
	/// </summary>
	private float startPositionY = 200f;
	private float interval = 115f;

	public bool canClickGo = true;
	
	/// <summary>
	/// Index into m_ShopItemList of the row whose purchase is pending; written by
	/// ShopItem._OnClickBuy and read by RewardForPurchase.
	/// </summary>
	private int curItemIndex;
	public int CurItemIndex { get { return curItemIndex; } set { curItemIndex = value; } }

	/// <summary>
	/// Callback of the pending purchase, replaced on every _OnClickBuy call (a manual click sets it
	/// to null) and invoked with Success by RewardForPurchase.
	/// </summary>
	public System.Action<BuyResult> buyResultAction;

	/// <summary>
	/// The window is placed on the Panel2 layer.
	/// </summary>
	public KupaoShopWindow() : base(WindowDef.LayerType.Panel2){}

	public override string Bundle{ get{ return "KupaoShopWindow";} }

	public override void Open()
	{
		base.Open();
	}
		
	/// <summary>
	/// Caches the scroll view, the row template, the row container and the labels by path, and
	/// wires the return, start and instruction-mask buttons.
	/// </summary>
	protected override void OnStart()
	{
		base.OnStart ();
		m_scroll_view = Find("AnchorL/SCV_Items").GetComponent<UIScrollView>();
		m_scroll_panel = Find("AnchorL/SCV_Items").GetComponent<UIPanel>();
		m_ItemPrefab = Find("AnchorL/ShopItem");
		m_ItemList = Find("AnchorL/SCV_Items/Item");
		icon = Find("AnchorTR/Top/icon").GetComponent<UISprite>();
		score = Find("AnchorTR/Top/score").GetComponent<UILabel>();
		lb_tips = Find("AnchorTR/Top/lb_tips").GetComponent<UILabel>();
		LabBless = Find("AnchorBR/lb_bless").GetComponent<UILabel>();
		descPanel = Find("AnchorC/instruc");
		instrucDesc = Find<UILabel>("AnchorC/instruc/desc");
		mask_panel = Find ("AnchorC/Panel");
		Register("AnchorTL/Btn_return").onClick = OnClickClose;
		Register("AnchorBR/btn_start").onClick = OnClickStartGame;
		Register ("AnchorC/instruc/mask").onClick = OnClickInstrucMask;
	}
	private void OnClickInstrucMask(GameObject go)
	{
		SoundManager.PlayBtnClickSnd ();
		descPanel.SetActive (false);
	}
	/// <summary>
	/// The start-item dictionary is initialised before Init because each ShopItem reads its entry
	/// by indexer while it is built; the model-camera effects follow the active flag in both
	/// directions.
	/// </summary>
	protected override void OnActive (bool active)
	{
		base.OnActive (active);
		if (active)
		{
			ItemShopDataMgr.InitInfiniteStartUsingItemDict ();
			mask_panel.SetActive (false);
            SingletonWindow<MainWindow>.Instance.info.Close();
            SingletonWindow<MainWindow>.Instance.btns_tl.Close();
            SingletonWindow<MainWindow>.Instance.btns_br.Close();
            SingletonWindow<MainWindow>.Instance.btns_tr.Close();
            SingletonWindow<MainWindow>.Instance.player.Close();
            SingletonWindow<MainWindow>.Instance.MainCameraFocusAtKupao(true);
            Init();
		}
		SetEffActive (active);
	}
    protected override void OnDestroy()
    {
        base.OnDestroy();
		SetEffActive (false);
    }

	/// <summary>
	/// Builds rows from the endless-mode item list. m_ShopItemList must be empty on entry
	/// (RemoveAll on close clears it), since a row's index must equal its list position for
	/// RewardForPurchase.
	/// </summary>
	public void Init()
	{
		m_scroll_view.ResetPosition ();
		// Resets the clip region to a 640 by 580 area centred on the panel and clears the offset
		// so the list starts at the top.
		m_scroll_panel.baseClipRegion = new Vector4 (0, 0, 640, 580);
		m_scroll_panel.clipOffset = new Vector2 (0, 0);
		List<ConfigItemShopData> vitems = ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Infinite);
		for (int i = 0; i < vitems.Count; i++) {
			GameObject item = Utils.Instantiate(m_ItemPrefab, m_ItemList.transform);
			// For example the fourth row (i = 3) lands at 200 - 115 * 3 = -145.
			item.transform.localPosition = new Vector3(0f, startPositionY - interval * i, 0f);
			m_ShopItemList.Add(new ShopItem(item, vitems[i], i));
			item.SetActive(true);
		}
		// The template is hidden after cloning so only the clones are visible.
		m_ItemPrefab.SetActive(false);
		score.text = string.Format("{0}", GameData.resultData.LastKuapoHighScore);
		// A zero timestamp means no high score is recorded, so the tip is hidden. Otherwise the
		// text depends on whole days since the record: 0 days, 1 to 30 days with the count shown,
		// or anything older shown as the fixed 30-day text.
		if (GameData.resultData.KuapoHighScoreTimestamp == 0)
		{
			lb_tips.gameObject.SetActive (false);
		}
		else if (GameMgr.DiffDay (GameData.resultData.KuapoHighScoreTimestamp) == 0)
		{
			lb_tips.text = "刚刚创建";
		}
		else if(GameMgr.DiffDay (GameData.resultData.KuapoHighScoreTimestamp) >= 1 && GameMgr.DiffDay (GameData.resultData.KuapoHighScoreTimestamp) <= 30)
		{
			lb_tips.text = string.Format ("{0}天前创建", GameMgr.DiffDay (GameData.resultData.KuapoHighScoreTimestamp));
		}
		else
		{
			lb_tips.text = "30天前创建";
		}
		RefleshBless ();

		// With four rows or fewer the list is not scrollable.
		if (vitems.Count <= 4)
		{
			m_scroll_view.enabled = false;
		}
		else
		{
			m_scroll_panel.enabled = true;
		}
		descPanel.SetActive (false);

		// 人物状态
		SingletonWindow<MainWindow>.Instance.player.ChangeState (CityPlayer.State.Wujing);
	}

	/// <summary>
	/// Reverses OnActive: closes the window, destroys the rows, reopens the main window panels,
	/// releases the camera focus and returns the player to Idle.
	/// </summary>
	private void OnClickClose(GameObject go)
	{
		SoundManager.PlayBtnClickSnd ();
		Close ();
		RemoveAll ();
        SingletonWindow<MainWindow>.Instance.btns_br.Open();
        SingletonWindow<MainWindow>.Instance.info.Open();
        SingletonWindow<MainWindow>.Instance.btns_tl.Open();
        SingletonWindow<MainWindow>.Instance.btns_tr.Open();
        SingletonWindow<MainWindow>.Instance.player.Open();
        SingletonWindow<MainWindow>.Instance.MainCameraFocusAtKupao (false);

		SingletonWindow<MainWindow>.Instance.player.ChangeState (CityPlayer.State.Idle);
	}

	/// <summary>
	/// Overlay shown while the start effect plays; hidden again on every activation.
	/// </summary>
	private GameObject mask_panel;

	/// <summary>
	/// When tili_infinite is zero the run costs tili_wujing_cost stamina. If the player holds less,
	/// tip 10026 offers to open the stamina shop and the run does not start.
	/// </summary>
	private void OnClickStartGame(GameObject go)
	{
		SoundManager.PlayBtnClickSnd ();
		if (GameData.globalData.tili_infinite == 0)
		{
			int cost = ConfigConstantDataMgr.GetInt("tili_wujing_cost");
			if (cost > GameData.globalData.tili)
			{
				ConfigTipsData data = ConfigTipsDataMgr.Get(10026);
				MessageBox.Open(data.caption, data.content, "去购买", null, MessageBox.Mode.Ok, delegate (System.Array args) 
				{
					SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili); 
				});
				return;
			}
		}
		_OnClickPlay ();
	}
	/// <summary>
	/// With auto_buy_itemshop enabled, each marked item the player holds none of is bought first.
	/// An affordable item is bought on the spot and the loop moves on. An unaffordable one hands
	/// control to _OnClickBuy and returns, and its callback decides what follows.
	/// </summary>
	private void _OnClickPlay()
	{
		if(ConfigConstantDataMgr.GetInt("auto_buy_itemshop") != 0)
		{
			// Keys are copied to a list so the loop indexes a fixed sequence while purchases write
			// to the dictionary.
			List<int> vKeydictList = new List<int> (ItemShopDataMgr.InfiniteStartUsingItemDict.Keys);
			for(int i = 0; i < vKeydictList.Count; i++)
			{
				if(ItemShopDataMgr.InfiniteStartUsingItemDict[vKeydictList[i]] && GameData.GetItemNum(vKeydictList[i]) <= 0)
				{
					for(int j = 0;j < m_ShopItemList.Count; j++)
					{
						if(m_ShopItemList[j].m_data.GetItemId() == vKeydictList[i])
						{
							int soul = GameData.GetItemNum(m_ShopItemList[j].m_data.price_type);
							int price = m_ShopItemList[j].m_data.price;
							if(soul < price)
							{
								m_ShopItemList[j]._OnClickBuy(null,delegate(BuyResult result) {
									if(result == BuyResult.Success)
									{
										// After a successful external purchase the whole check
										// reruns once the reward window closes; the bought item
										// now has a count above zero and is skipped.
										SingletonWindow<RewardWindow>.Instance.AddCloseHandle(delegate {
											_OnClickPlay();
										});
									}
									else if(result == BuyResult.Fail)
									{
										// A declined purchase starts the run without the item;
										// Interrupt (a gold shortfall) leaves the player in this
										// window.
										OnPlay();
									}
									else if(result == BuyResult.Interrupt)
									{
									}
								});
								return;
							}
							else
							{
								m_ShopItemList[j]._OnClickBuy(null,null);
							}
							// Only the first row whose item id matches is handled.
							break;
						}
					}
				}
			}
		}
		OnPlay ();
	}
	/// <summary>
	/// When the configured cost is exactly 1, stamina is deducted unless tili_infinite is set, the
	/// overlay and start effect show, and ChangeState makes the switch after a delay. Any other
	/// cost switches state at once with no deduction.
	/// </summary>
	private void OnPlay()
	{
		int cost = ConfigConstantDataMgr.GetInt("tili_wujing_cost");
        if (cost == 1)
        {
            if (GameData.globalData.tili_infinite == 0)
            {
                GameData.globalData.tili -= cost;

                PluginRequest.Instance.ConsumeItem("3", "仙桃", cost, "无尽消耗");
            }
            mask_panel.SetActive(true);
            Singleton<AssetMgr>.Instance.LoadEffect("ui_jiayou_effect02", delegate (GameObject prefab)
            {
                // The effect loads asynchronously, so the window may be gone by the time the
                // prefab arrives.
                if (SingletonWindow<KupaoShopWindow>.Instance != null)
                {
                    Utils.Instantiate(prefab, SingletonWindow<KupaoShopWindow>.Instance.m_wnd.transform);
                }
            });
            SoundManager.PlayAudio("sys_energy");
            StartCoroutine(ChangeState());
        }
        else
        {
            PluginRequest.Instance.OnEvent("无尽模式开始");
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
        }
	}
	/// <summary>
	/// Delays the switch to GameState_Kupao by 1.6 seconds so the start effect and sound can play.
	/// </summary>
	private IEnumerator ChangeState()
	{
		yield return new WaitForSeconds (1.6f);
		SoundManager.PlayAudio ("sys_start");
		PluginRequest.Instance.OnEvent("无尽模式开始");
		Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
	}

	/// <summary>
	/// Destroys every row object and empties the list; unused assets are unloaded only when rows
	/// existed.
	/// </summary>
	public void RemoveAll()
	{
		if (m_ShopItemList.Count > 0)
		{
			for (int i = 0;i < m_ShopItemList.Count;i++)
				m_ShopItemList[i].Destroy ();
			m_ShopItemList.Clear();
			Resources.UnloadUnusedAssets ();
		}
	}

	/// <summary>
	/// The bless label shows only while bless_infinite holds a nonzero buff id, and then displays
	/// that buff's description and icon.
	/// </summary>
	public void RefleshBless()
	{
		LabBless.gameObject.SetActive (GameData.globalData.bless_infinite != 0);
		if (LabBless.gameObject.activeSelf)
		{
			ConfigBuffData data = ConfigBuffDataMgr.Get(GameData.globalData.bless_infinite);
			LabBless.text = data.desc;
			LabBless.transform.Find ("icon").gameObject.GetComponent<UISprite>().spriteName = data.icon;
		}
	}

	/// <summary>
	/// Completes an external purchase: shows the reward window, credits the row at CurItemIndex
	/// through BuySuc and reports Success to the pending callback. The data argument is not read.
	/// </summary>
	public void RewardForPurchase(ConfigPurchaseData data)
	{
		SingletonWindow<RewardWindow>.Instance.Open(3);
		m_ShopItemList [CurItemIndex].BuySuc ();
		if (buyResultAction != null)
			buyResultAction (BuyResult.Success);
	}

	public void ShowDescPanel()
	{
		descPanel.SetActive (true);
		// Config text stores line breaks as a literal backslash-n, which is turned into real
		// newlines here.
		instrucDesc.text = ConfigMultilingualDataMgr.Get (50).value.Replace("\\n","\n");
	}

	/// <summary>
	/// One shop row, bound to an instantiated copy of the template and one ConfigItemShopData
	/// entry; m_index is its position in the window's list.
	/// </summary>
	private class ShopItem
	{
		private UILabel name; 
		private UILabel desc;
		private UISprite icon;
		private UISprite buy_icon;
		private GameObject buy;
		private GameObject use;
		private GameObject use_flag;
		private UILabel lb_count;
		private UILabel lb_price;
		private GameObject m_panel;
		private GameObject LabBless;
		private GameObject sp_des;
		public ConfigItemShopData m_data;
		private int m_index;
	
		public ShopItem(GameObject panel, ConfigItemShopData data, int index)
		{
			m_panel = panel;
			m_data = data;
			m_index = index;
			name = Utils.Find(m_panel,"name").GetComponent<UILabel>();
			desc = Utils.Find(m_panel,"desc").GetComponent<UILabel>();
			lb_count = Utils.Find(m_panel,"count").GetComponent<UILabel>();
			lb_price = Utils.Find(m_panel,"btn_buy/Label").GetComponent<UILabel>();
			icon = Utils.Find(m_panel,"Icon").GetComponent<UISprite>();
			buy_icon = Utils.Find(m_panel,"btn_buy/Icon").GetComponent<UISprite>();
			buy = Utils.Find(m_panel,"btn_buy");
			use = Utils.Find(m_panel,"BTN_Open");
			use_flag = Utils.Find(m_panel,"BTN_Open/BG");
			sp_des = Utils.Find(m_panel,"sp_des");
			UIEventListener.Get(buy).onClick = OnClickBuy;
			UIEventListener.Get(use).onClick = _OnUserFlagClick;
			UIEventListener.Get (sp_des).onClick = _OnClickDesc;
			Init();
		}

		/// <summary>
		/// Fills the row from config. The count label shows only for non-bless items the player
		/// holds, and the use toggle only when use_flag is nonzero. Its check mark mirrors the
		/// dictionary entry, which must exist for this item id.
		/// </summary>
		private void Init()
		{
			name.text = m_data.name;
			desc.text = m_data.desc;
			lb_price.text = string.Format("{0}",m_data.price);
			lb_count.gameObject.SetActive((m_data.bless == 0) && GameData.GetItemNum(m_data.GetItemId()) != 0);
			lb_count.text = string.Format("{0}",GameData.GetItemNum(m_data.GetItemId()));
			icon.spriteName = m_data.icon;
			use.gameObject.SetActive(m_data.use_flag != 0);
			buy_icon.spriteName = ConfigItemDataMgr.Get(m_data.price_type).icon;
			use_flag.gameObject.SetActive (ItemShopDataMgr.InfiniteStartUsingItemDict [m_data.GetItemId ()]);
			sp_des.SetActive (m_data.bless != 0);
		}
		public void OnClickBuy(GameObject go)
		{
			SoundManager.PlayBtnClickSnd ();
			_OnClickBuy (go,null);
		}
		/// <summary>
		/// Only Diamond and Gold prices are handled; any other price type returns without calling
		/// cb. The row is recorded as the pending purchase first so that a later RewardForPurchase
		/// finds it.
		/// </summary>
		public void _OnClickBuy(GameObject go,System.Action<BuyResult> cb)
		{
			SoundManager.PlayBtnClickSnd ();
			if(m_data.price_type != (int)(ConfigPurchaseDataMgr.PurchaseType.Diamond) 
				&& m_data.price_type != (int)(ConfigPurchaseDataMgr.PurchaseType.Gold))
				return;
			SingletonWindow<KupaoShopWindow>.Instance.CurItemIndex = m_index;
			SingletonWindow<KupaoShopWindow>.Instance.buyResultAction = cb;
			int soul = GameData.GetItemNum(m_data.price_type);
			if(soul < m_data.price)
			{
				// A gold shortfall points the player to the gold tab of the shop and reports
				// Interrupt at once, without waiting for the message box.
				if(m_data.price_type == (int)(ConfigPurchaseDataMgr.PurchaseType.Gold))
				{
					ConfigTipsData temp = ConfigTipsDataMgr.Get(10003);
					MessageBox.Open(temp.caption,temp.content.Replace("\\n", "\n"),MessageBox.Mode.OkCancel,(System.Array arr) =>
					{
						if(SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
							SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
						else if(SingletonWindow<ShopWindow>.Instance != null)
						{
							SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
						}
					});
					if (cb != null)
						cb (BuyResult.Interrupt);
				}
				else
				{
					// A diamond shortfall looks up a bundle for the missing amount: a price of 50
					// with 30 held asks for 20.
					int purId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(m_data.price_type,m_data.price - soul);
					ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purId);
					// The bundle offer appears only inside the configured bind time and when a
					// bundle exists. Tip 10036 is used for the auto-buy flow (cb set) and 10029
					// for a manual click. The button shows the price divided by 100 with integer
					// division, so 600 shows 6.
					if (ConfigConstantDataMgr.IsInPurchaseBindTime ((int)Singleton<Clock>.Instance.seconds) && purId != 0 && data != null)
					{
						ConfigTipsData temp;
						if(cb != null)
							temp = ConfigTipsDataMgr.Get(10036);
						else
							temp = ConfigTipsDataMgr.Get(10029);
						MessageBox.Open(temp.caption,string.Format(temp.content,data.name,data.name,data.GetFirstItemNum()).Replace("\\n", "\n"),string.Format("￥ {0}元",data.price/100),null,MessageBox.Mode.Ok, delegate (System.Array arr)
						{
							// Confirming stores the bundle as CurPurchaseData, which ClickBuyProp
							// reuses, and starts the platform purchase.
							ConfigPurchaseDataMgr.CurPurchaseData = data;
							PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
							PluginRequest.Instance.Purchase(data, string.Empty);
						}, null, delegate {
							// Any other way out of the box reports Fail.
							if (cb != null)
								cb (BuyResult.Fail);
						});
					}
					else
					{
						// Without a bundle offer the player is sent to the diamond tab, and
						// leaving the box any other way reports Fail.
						ConfigTipsData temp = ConfigTipsDataMgr.Get(10004);
						MessageBox.Open(temp.caption,temp.content.Replace("\\n", "\n"),MessageBox.Mode.Ok,(System.Array arr) =>
							{
								if(SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
									SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
								else if(SingletonWindow<ShopWindow>.Instance != null)
								{
									SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
								}
							}, null,delegate {
								if (cb != null)
									cb (BuyResult.Fail);
							});
					}
				}
			}
			else
			{
				// With enough currency the price is paid locally and Success is reported
				// synchronously.
				BuySuc();
				if (cb != null)
					cb (BuyResult.Success);
			}
		}

		/// <summary>
		/// Toggles whether this item is marked for use at the start of a run and updates its check
		/// mark.
		/// </summary>
		private void _OnUserFlagClick(GameObject go)
		{
			SoundManager.PlayBtnClickSnd ();
			ItemShopDataMgr.InfiniteStartUsingItemDict [m_data.GetItemId ()] = !ItemShopDataMgr.InfiniteStartUsingItemDict [m_data.GetItemId ()];
			use_flag.gameObject.SetActive (ItemShopDataMgr.InfiniteStartUsingItemDict [m_data.GetItemId ()]);
		}

		private void _OnClickDesc(GameObject go)
		{
			SoundManager.PlayBtnClickSnd ();
			SingletonWindow<KupaoShopWindow>.Instance.ShowDescPanel ();
		}

		/// <summary>
		/// Deducts the price from the held currency. A normal item is marked for use, with the row
		/// rebuilt if it was unmarked; its count rises by GetItemNum and the purchase goes to
		/// analytics. A bless item instead rolls a random buff id into bless_infinite and refreshes
		/// the window's bless label.
		/// </summary>
		public void BuySuc()
		{
			GameData.SetItemNum(m_data.price_type,GameData.GetItemNum(m_data.price_type) - m_data.price);
			if (m_data.bless == 0)
			{
				if (!ItemShopDataMgr.InfiniteStartUsingItemDict [m_data.GetItemId ()])
				{
					ItemShopDataMgr.InfiniteStartUsingItemDict [m_data.GetItemId ()] = true;
					Init ();
				}
				GameData.AddItem(m_data.GetItemId(),m_data.GetItemNum());
				lb_count.gameObject.SetActive((m_data.bless == 0) && GameData.GetItemNum(m_data.GetItemId()) != 0);
				lb_count.text = string.Format("{0}",GameData.GetItemNum(m_data.GetItemId()));
				ConfigItemData itemData = ConfigItemDataMgr.Get(m_data.GetItemId());
				PluginRequest.Instance.ConsumeItem(m_data.price_type.ToString(), ConfigItemDataMgr.Get(m_data.price_type).name, m_data.price, "无尽_购买" + itemData.name);
				PluginRequest.Instance.BuyItem(m_data.id.ToString(),"无尽_"+itemData.name,1,m_data.price, ConfigItemDataMgr.Get(m_data.price_type).name, "无尽开局道具");
			}
			else
			{
				GameData.globalData.bless_infinite = ConfigBlessDataMgr.GetRandomBuffIdByItemId (m_data.GetItemId ());
				SingletonWindow<KupaoShopWindow>.Instance.RefleshBless();

				ConfigItemData itemData = ConfigItemDataMgr.Get(m_data.price_type);
				PluginRequest.Instance.ConsumeItem(m_data.price_type.ToString(), ConfigItemDataMgr.Get(m_data.price_type).name, m_data.price, "购买祝福");
				PluginRequest.Instance.BuyItem(m_data.id.ToString(),"无尽_购买祝福",1,m_data.price, ConfigItemDataMgr.Get(m_data.price_type).name, "无尽祝福");
			}
		}
		public void Destroy()
		{
			Utils.SafeDestroy(ref m_panel);
		}
	}

	/// <summary>
	/// Retries the stored purchase after 1.6 seconds, but only if a message box is still open by
	/// then.
	/// </summary>
	public void DelayClickBuy()
	{
		StartCoroutine (ClickBuyProp ());
	}

	private IEnumerator ClickBuyProp()
	{
		yield return new WaitForSeconds (1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
	}

	/// <summary>
	/// Shows or hides every child of the model camera, so effects parented there follow this
	/// window's visibility.
	/// </summary>
	private void SetEffActive(bool active)
	{
		// 特效显示
		if (SingletonMonoBehaviour<CameraMgr>.Instance.ModelCamera.transform.childCount > 0)
		{
			Transform parentTrans = SingletonMonoBehaviour<CameraMgr>.Instance.ModelCamera.transform;
			for (int i = 0; i < parentTrans.childCount; i++)
			{
				parentTrans.GetChild (i).gameObject.SetActive (active);
			}
		}
	}

}
