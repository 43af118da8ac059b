/*
 * Shows the shop window as a looping scroll list of purchase ads, with two tabs (gold and props)
 * that switch which ad list is loaded. Each activation resets a one-second blink cycle for the
 * border lights and calls Init, which rebuilds the list for the current type. RewardForPurchase
 * applies a completed purchase: it swaps this window for the reward window, updates item counts
 * and the daily quota record, then refreshes the visible items. DelayClickPurchase starts a
 * purchase request for curPurchaseData after a delay, but only if a message box is open by then.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class PurchaseWindow : SingletonWindow<PurchaseWindow>
{
	private UIScrollView m_scroll_view;
	private UIPanel m_scroll_panel;
	private GameObject m_ItemPrefab;
	private GameObject m_ItemList;
	private GameObject m_ItemAdPrefab;
	private GameObject[] lights = new GameObject[17];
	private GameObject[] lightbgs = new GameObject[17];
	private UILabel lb_gold;
	private UILabel lb_resurrection;
	private GameObject sp_gold_bg;
	private GameObject sp_prop_bg;
	private UILabel lab_gold;
	private UILabel lab_prop;
	private UILabel lb_title;
	private UILabel lb_tili;
	private ScrollViewEx _loopScrollView;
	private ConfigPurchaseDataMgr.PurchaseType type = ConfigPurchaseDataMgr.PurchaseType.Gold;
	public ConfigPurchaseData  curPurchaseData;
	private float startPositionY = 276f;
	private float interval1 = 170f;
	private float interval2 = 160f;
	private float m_lastTime;
	private float m_advanceTime;
	private int light_index = 0;
	private float m_tick = 1f;

	public PurchaseWindow()
		: base(WindowDef.LayerType.Panel2)
	{
	}

	public override string Bundle
	{
		get
		{
			return "PurchaseWindow";
		}
	}

	/// <summary>
	/// type is stored before Open because Init, which runs when the window activates, reads it to
	/// choose which ad list to load.
	/// </summary>
	public void OpenByType(ConfigPurchaseDataMgr.PurchaseType m_type = ConfigPurchaseDataMgr.PurchaseType.Gold)
	{
		type = m_type;

		Open ();
	}

	public override void Open ()
	{
		base.Open ();
	}

	protected override void OnStart()
	{
		base.OnStart();
		m_scroll_panel = Find("AnchorCenter/SCV_Items").GetComponent<UIPanel>();
		m_ItemPrefab = Find("AnchorCenter/PurchaseItem");
		m_ItemAdPrefab = Find("AnchorCenter/PurchaseAdItem");
		m_ItemList = Find("AnchorCenter/SCV_Items");
		sp_gold_bg = Find("AnchorBottom/btn_gold/BG");
		sp_prop_bg = Find("AnchorBottom/btn_prop/BG");
		lab_gold = Find("AnchorBottom/btn_gold/Label").GetComponent<UILabel>();
		lab_prop = Find("AnchorBottom/btn_prop/Label").GetComponent<UILabel>();
		lb_title = Find("AnchorCenter/BG/title").GetComponent<UILabel>();
		for (int idx = 0; idx < lights.Length; ++idx)
		{
			lights[idx] = Find(string.Format("AnchorCenter/BG/Light/Light/Light_{0}", idx));
			lightbgs[idx] = Find(string.Format("AnchorCenter/BG/Light/LightBg/Light_{0}", idx));
		}
		_loopScrollView = this.Find<ScrollViewEx>("AnchorCenter/SCV_Items");

        Register("AnchorCenter/BG/btn_back").onClick = OnClickClose;
        Register("AnchorBottom/btn_gold").onClick = OnClickGold;
        Register("AnchorBottom/btn_prop").onClick = OnClickProp;

	}

	/// <summary>
	/// Activation restarts the light animation from step zero, rebuilds the list and sets the title
	/// from multilingual entry 43.
	/// </summary>
	protected override void OnActive(bool active)
	{
		base.OnActive(active);
		if (active)
		{
			Logger.Debug("OnActive ======");
			SoundManager.PlayAudio("sys_winfly");
			m_lastTime = Time.time;
			m_advanceTime = 0;
			Init ();

			#region 多语言
			ConfigMultilingualData data_mul = ConfigMultilingualDataMgr.Get(43);
			lb_title.text = data_mul.value;
			#endregion
		}
	}

	/// <summary>
	/// Fires when Time.time passes m_lastTime + m_advanceTime * m_tick, so with m_tick at 1 the
	/// step advances about once a second, and by at most one step per frame. The parity of i +
	/// m_advanceTime alternates neighbouring lights. For example, at step 1 light 1 (1+1=2, even)
	/// is lit with its background at full scale, while light 0 is dark and its background shrinks
	/// to 0.6.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (Time.time > m_lastTime + m_advanceTime * m_tick)
		{
			m_advanceTime += 1;

			for (int i=0;i<lights.Length; i++)
			{
				lights [i].SetActive ((i + m_advanceTime) % 2 == 0);
				lightbgs [i].SetActive (!((i + m_advanceTime) % 2 == 0));
				if ((i + m_advanceTime) % 2 != 0)
				{
					lightbgs [i].transform.localScale = new Vector3 (0.6f,0.6f,1f);
				}
				else
				{
					lightbgs [i].transform.localScale = new Vector3 (1f,1f,1f);
				}
			}
		}
	}

	public override void Close ()
	{
		base.Close ();
	}

	/// <summary>
	/// The panel position and clip offset are reset before the list is rebuilt, so every tab switch
	/// or reopen starts the list from the same place. Each PurchaseAdData for the current type is
	/// wrapped in a PurchaseAdItemData, and OnInitItem binds it to a row.
	/// </summary>
	public void Init()
	{
		_loopScrollView.scrollView.DisableSpring() ;
		m_scroll_panel.transform.localPosition = new Vector3(0f,-37f,0f);
		m_scroll_panel.clipOffset = new Vector2(0f,0f);
		List<PurchaseAdData> list_ads = ConfigPurchaseDataMgr.GetPurchaseAdData(type,ConfigPurchaseDataMgr.ShopType.Purchase);
		List<ScrollItemDataEx> data = new List<ScrollItemDataEx>();
		for(int i=0 ; i < list_ads.Count ; i++)
		{
			data.Add(new PurchaseAdItemData(list_ads[i]));
		}
		_loopScrollView.Init(data, OnInitItem);
		RefleshNum();
		UpdateBtnState(type == ConfigPurchaseDataMgr.PurchaseType.Gold ? true : false);
	}

	/// <summary>
	/// Besides binding data, this destroys any SpringPanel on the scroll view each time a row is
	/// bound, in addition to the DisableSpring call in Init.
	/// </summary>
	private void OnInitItem(ScrollItemEx item, ScrollItemDataEx itemData)
	{
		PurchaseAdItemData data = itemData as PurchaseAdItemData;
		item.widget.GetComponent<PurchaseAdItem>().SetData(data);
		SpringPanel spring_panel = _loopScrollView.GetComponent<SpringPanel>();
		if(spring_panel != null)
		{
			UnityEngine.Object.Destroy(spring_panel);
		}
	}

	void OnClickClose(GameObject go)
	{
		SoundManager.PlayBtnClickSnd ();
		Close ();
	}

	/// <summary>
	/// Returns early when the gold tab is already selected, so neither the page sound nor a reload
	/// happens. OnClickProp does the same for Prop1.
	/// </summary>
	void OnClickGold(GameObject go)
	{
		if (type == ConfigPurchaseDataMgr.PurchaseType.Gold)
		{
			return ;
		}
		SoundManager.PlayAudio("sys_page");
		type = ConfigPurchaseDataMgr.PurchaseType.Gold;
		UpdateBtnState(true);
		Init();
	}

	void OnClickProp(GameObject go)
	{
		if (type == ConfigPurchaseDataMgr.PurchaseType.Prop1)
		{
			return ;
		}
		SoundManager.PlayAudio("sys_page");
		type = ConfigPurchaseDataMgr.PurchaseType.Prop1;
		UpdateBtnState(false);
		Init();
	}

	/// <summary>
	/// isShow true means the gold tab is selected: its background shows, and its label gets the
	/// first outline colour and moves to x = -17. The other tab's label gets the second colour and
	/// sits at x = -2.5. false mirrors this.
	/// </summary>
	void UpdateBtnState(bool isShow)
	{
		sp_gold_bg.SetActive(isShow);
		sp_prop_bg.SetActive(!isShow);
		if (isShow)
		{
			lab_gold.effectColor = new Color(200f/255,96f/255,31f/255,1f);
			lab_prop.effectColor = new Color(68f/255,107f/255,18f/255,1f);
			lab_gold.transform.localPosition = new Vector3(-17f,0f,0f);
			lab_prop.transform.localPosition = new Vector3(-2.5f,0f,0f);
		}
		else
		{
			lab_prop.effectColor = new Color(200f/255,96f/255,31f/255,1f);
			lab_gold.effectColor = new Color(68f/255,107f/255,18f/255,1f);
			lab_prop.transform.localPosition = new Vector3(-17f,0f,0f);
			lab_gold.transform.localPosition = new Vector3(-2.5f,0f,0f);
		}
	}

	public void RefleshNum()
	{

	}
	
	/// <summary>
	/// Price, quota and id come from ConfigPurchaseDataMgr.CurPurchaseData, while the gift list in
	/// the price_type 2 branch comes from m_cpd. When the reward window is closed, its close
	/// handler reopens this window.
	/// </summary>
	public void RewardForPurchase(ConfigPurchaseData m_cpd)
	{
		SingletonWindow<PurchaseWindow>.Instance.Close();
		SingletonWindow<RewardWindow>.Instance.Open(3, null, string.Empty);
		SingletonWindow<RewardWindow>.Instance.AddCloseHandle(
			delegate {					
				SingletonWindow<PurchaseWindow>.Instance.Open();
			}
			);

		ConfigPurchaseData curData = ConfigPurchaseDataMgr.CurPurchaseData;
		
		Logger.Debug("curData = "+curData.name+" m_spc = "+m_cpd.name);

		// For price_type 2, each gift item is added and reported, then item 1 is reduced by price
		// / 100. For example, a price of 600 deducts 6.
		if (curData.price_type == 2)
		{
			List<ConfigPurchaseData.GiftData> giftList = m_cpd.GetGiftItems ();
			if (giftList != null)
			{
				for (int i = 0; i < giftList.Count; i++)
				{
					ConfigPurchaseData.GiftData gfi = giftList[i];
					GameData.AddItem(gfi.base_id, giftList[i].num);
					ConfigItemData d = ConfigItemDataMgr.Get(giftList[i].base_id);
					PluginRequest.Instance.GetItem(giftList[i].base_id.ToString(), d.name, giftList[i].num, "商城购买获得");
				}
			}
			
			GameData.SetItemNum(1, GameData.GetItemNum(1) - curData.price / 100);
			ConfigItemData cid = ConfigItemDataMgr.Get(curData.GetFirstItemId());
			PluginRequest.Instance.ConsumeItem("1","钻石", curData.price / 100, "购买" + cid.name);
		}
		// Only the first gift entry is checked; if its base_id is 12, doublegold_infinite is set
		// to 2.
		if (curData.GetGiftItems() != null)
		{
			if (curData.GetGiftItems()[0].base_id == 12)
			{
				GameData.globalData.doublegold_infinite = 2;
			}
		}
		
		if (curData.id == 40060303 ||
			curData.id == 40060801)
		{
			GameData.globalData.tili_infinite = 1;
		}
		
		// For quota-limited entries, a purchase on the same day as the stored buy_timestamp
		// increments buy_num. Otherwise the record is reset with the current clock time and a
		// count of 1, and a first purchase creates the record the same way.
		if (curData.quota != 0)
		{
			PurchaseData pd = GameData.GetPurchaseDataById(curData.id);
			if (pd != null)
			{
				if(GameMgr.DiffDay(pd.buy_timestamp) == 0)
				{
					pd.buy_num++;
					GameData.SetPurchaseData(pd.purchase_id, pd.buy_num);
				}
				else
				{
					GameData.SetPurchaseData(pd.purchase_id, (int)Clock.Instance.seconds, 1);
				}
			}
			else
			{
				GameData.SetPurchaseData(curData.id, (int)Clock.Instance.seconds, 1);
			}
		}
		RefleshNum();
		// Every visible row is refreshed so that quota and price states reflect the purchase just
		// applied.
		if(_loopScrollView.itemsList != null)
		{
			for(int i=0 ; i < _loopScrollView.itemsList.Count ; i++)
			{
				_loopScrollView.itemsList[i].widget.GetComponent<PurchaseAdItem>().Refresh();
			}
		}
		if(SingletonWindow<MainWindow>.Instance!=null && SingletonWindow<MainWindow>.Instance.IsOpened)
			SingletonWindow<MainWindow>.ms_instance.btns_tl.Reflesh();
	}

	public void DelayClickPurchase()
	{
		StartCoroutine(ClickPurchase());
	}

	/// <summary>
	/// After 1.6 seconds the purchase goes ahead only if a MessageBox is still open. purchaseAction
	/// is set first so that the response side knows this is a purchase.
	/// </summary>
	IEnumerator ClickPurchase()
	{
		yield return new WaitForSeconds(1.6f);
		if (SingletonWindow<MessageBox>.Instance!=null && SingletonWindow<MessageBox>.Instance.IsOpened)
		{
			PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
			PluginRequest.Instance.Purchase(curPurchaseData, string.Empty);
		}
	}
}

public class PurchaseAdItemData : ScrollItemDataEx
{
	public PurchaseAdData config;
	
	public PurchaseAdItemData(PurchaseAdData _config)
	{
		config = _config;
	}
}
