/*
 * Decides whether a configured gift bag may pop up, shows it, and carries out its purchase. A
 * caller passes a GiftDefaultData record to CheckOpen. CheckOpen stores that record in
 * _giftDefaultData and _currId, applies the popup-frequency limits, then runs the content checks
 * in CheckOpenContent. Once the window is active, _OpenByPurchaseData builds a GiftContent from
 * the gift-bag UI config and purchase config, then calls Refresh to fill the labels and reward
 * icons. The override Open() then records the popup count. Buying goes through the platform
 * purchase plugin or through diamonds, and BuyGiftBagSuc applies the rewards and records the
 * purchase. Close clears _giftDefaultData, so CheckOpen must run again before each showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiftBagWindow : SingletonWindow<GiftBagWindow>
{
	public enum GiftBagType {
		GiftBagType_DoubleGold = 1,
	}

	// location_id values of ConfigGiftDefaultData, 1 to 18; LevelBegin (5) is the one gated by LocationArgs dungeon ids.
	public enum GiftWindowId {
		CityPanel = 1,
		RolePanel,
		PetPanel,
		LevelResult,
		LevelBegin,
		MapPanel,
		PkMatch,
		ExchangeDiamond,
		ExchangeGold,
		ExchangeTili,
		LevelResultPanel,
		FlyAwayPanel,
		LevelPassPanel,
		PurchasePanel,
		ExchangeMaYaShi,
		CommonPanel,
		PassLevelPanel,
		GuideLevel,
	}

	// CheckOpen opens PopupFreq 1 (per login), 2 (per day) and 3 (content check only); PassLevel entries open on the content check.
	public enum PopupFreqType {
		PassLevel = 3,
	}
	
	/// <summary>
	/// Display-ready snapshot of one gift: prices formatted as text, up to three item names and
	/// counts, and the button caption, together with the UI config it came from.
	/// </summary>
	private class GiftContent {
		public int baseId;
		public int purchaseId;
		public int type;
		public int forceBuy;
		public int[] num;
		public string[] icon;
		public string lb_price;
		public string lb_init_price;
		public string lb_price_new;
		public string sp_btn;
		public string texture;
		public string tip_1;
		public string tip_2;
		public string tip_3;
		public string character_str;
		
		public int free_flag;
		public int anniu_flag;
		public int price_flag;
		public int btn_flag;
		
		public ConfigGiftBagUIData _uiData;
		
		/// <summary>
		/// Builds the label texts from the purchase config named by uiData.purchase_id. When that
		/// config is missing, it uses the price string stored on uiData instead. _id, _purchaseId,
		/// _type and _forceBuy are only stored, not used in any formatting.
		/// </summary>
		public GiftContent(int _id, int _purchaseId, int _type, int _forceBuy, ConfigGiftBagUIData uiData, int button_style, int price_style)
		{
			baseId = _id;
			purchaseId = _purchaseId;
			type = _type;
			forceBuy = _forceBuy;
			_uiData = uiData;
			
			ConfigMultilingualData lb_init_price_prefix = ConfigMultilingualDataMgr.Get(60);
			ConfigMultilingualData lb_price_suffix = ConfigMultilingualDataMgr.Get(38);
			ConfigMultilingualData lb_tip_prefix = ConfigMultilingualDataMgr.Get(59);

			// Prices are held as integers in hundredths, and integer division drops the remainder.
			// A price of 600 gives prefix+"6"+suffix, 50 gives "0.5", 5 gives "0.05", and 150
			// gives "1".
			ConfigPurchaseData purchase_data = ConfigPurchaseDataMgr.Get(uiData.purchase_id);			
			if(purchase_data != null)
			{
				// A zero price leaves the label empty. Refresh treats an empty string as "hide the
				// price label".
				if (purchase_data.price == 0)
				{
					lb_price = string.Empty;
				}
				else if (purchase_data.price >= 100)
				{
					lb_price = string.Format("{0}{1}{2}", lb_tip_prefix.value, purchase_data.price / 100, lb_price_suffix.value);
				}
				else if (purchase_data.price >= 10)
				{
					lb_price = string.Format("{0}0.{1}{2}", lb_tip_prefix.value, purchase_data.price / 10, lb_price_suffix.value);
				}
				else
				{
					lb_price = string.Format("{0}0.0{1}{2}", lb_tip_prefix.value, purchase_data.price, lb_price_suffix.value);
				}
				
				// Same hundredths formatting as lb_price, but with the lb_init_price_prefix text,
				// for the original price shown next to the sale price.
				if (purchase_data.init_price == 0)
				{
					lb_init_price = string.Empty;
				}
				else if (purchase_data.init_price >= 100)
				{
					lb_init_price = string.Format("{0}{1}{2}", lb_init_price_prefix.value, purchase_data.init_price / 100, lb_price_suffix.value);
				}
				else if (purchase_data.init_price >= 10)
				{
					lb_init_price = string.Format("{0}0.{1}{2}", lb_init_price_prefix.value, purchase_data.init_price / 10, lb_price_suffix.value);
				}
				else
				{
					lb_init_price = string.Format("{0}0.0{1}{2}", lb_init_price_prefix.value, purchase_data.init_price, lb_price_suffix.value);
				}
				
				lb_price_new = string.Empty;

				// icon and num are only allocated on this path, always with three slots, matching
				// the at-most-three items shown.
				icon = new string[3];
				num = new int[3];

				List<ConfigPurchaseData.GiftData> gift_items = purchase_data.GetGiftItems();
				int iMax = gift_items.Count;
				// The count is capped at 3. For example, five gift items fill slots 0 to 2, and
				// the loop below blanks nothing.
				if (iMax >= 3)
				{
					iMax = 3;
				}
				if( gift_items != null)
				{
					for(int i = 0; i < iMax; i++)
					{
						ConfigPurchaseData.GiftData gift = gift_items[i];
						ConfigItemData item_data = ConfigItemDataMgr.Get(gift.base_id);
						if(item_data != null)
						{
							icon[i] = item_data.name;
							num[i] = gift_items[i].num;
						}
					}
					
					// Blanks the unused trailing slots. With one gift item, slots 1 and 2 get an
					// empty name and a zero count.
					for(int i = iMax; i < 3; i++)
					{
						icon[i] = string.Empty;
						num[i] = 0;
					}
				}
				else
				{
					for(int i = 0; i < 3; i++)
					{
						icon[i] = string.Empty;
						num[i] = 0;
					}
				}
			}
			else
			{
				// Without purchase config, uiData.price is parsed as an integer in hundredths and
				// whole units go into lb_price_new. For example, "3000" gives "30". Both other
				// price labels stay empty.
				if (int.Parse(_uiData.price) == 0)
				{
					lb_price_new = string.Empty;
				}
				else
				{
					lb_price_new = string.Format("{0}", int.Parse(_uiData.price) / 100);
				}
				
				lb_price = string.Empty;
				lb_init_price = string.Empty;
			}

			Logger.Debug("button_style == " + button_style);
			btn_flag = button_style;

			// button_style 1 picks one multilingual caption for the confirm button, and any other
			// value picks another. btn_flag keeps the raw style.
			if (button_style == 1)
			{
				ConfigMultilingualData buy_tip = ConfigMultilingualDataMgr.Get(23);
				sp_btn = buy_tip.value;
			}
			else
			{			
				ConfigMultilingualData ok_tip = ConfigMultilingualDataMgr.Get(17);
				sp_btn = ok_tip.value;
			}
			
			free_flag = 0;
			price_flag = price_style;
		}
		
		/// <summary>
		/// Resets the gift to blank values. It indexes icon and num directly, so it relies on the
		/// three-slot arrays made in the constructor.
		/// </summary>
		public void Clear()
		{
			baseId = 0;
			purchaseId = 0;
			type = 0;
			forceBuy = 0;
			for(int i = 0; i < 3; i++)
			{
				icon[i] = string.Empty;
				num[i] = 0;
			}
			lb_price = string.Empty;
			lb_init_price = string.Empty;
			sp_btn = string.Empty;
			texture = string.Empty;
		}
		
	}

	/// <summary>
	/// Plain config record for one gift-bag popup slot, filled by ConfigGiftDefaultDataMgr.
	/// CheckOpen reads it for popup frequency, location and level gating, and GiftContent reads it
	/// for button and price styles.
	/// </summary>
	public class GiftDefaultData{
		private int id;
		private int bundle_id;
		private int valid;
		private int priority;
		private int location_id;
		private int[] location_args;
		private int popup_freq;
		private int button_style;
		private int open_lv;
		private int anniu_style;
		private int cost_type;
		private int price_style;
		private int times;
		
		public GiftDefaultData()
		{
			
		}
		public int Id
		{
			get{return id;}
			set{id = value;}
		}
		public int BundleId
		{
			get{return bundle_id;}
			set{bundle_id = value;}
		}
		public int Valid
		{
			get{return valid;}
			set{valid = value;}
		}
		public int Priority
		{
			get{return priority;}
			set{priority = value;}
		}
		public int LocationId
		{
			get{return location_id;}
			set{location_id = value;}
		}
		public int[] LocationArgs
		{
			get{return location_args;}
			set{location_args = value;}
		}
		public int PopupFreq
		{
			get{return popup_freq;}
			set{popup_freq = value;}
		}
		public int ButtonStyle
		{
			get{return button_style;}
			set{button_style = value;}
		}
		public int Open_lv
		{
			get{return open_lv;}
			set{open_lv = value;}
		}
		public int AnniuStyle
		{
			get{return anniu_style;}
			set{anniu_style = value;}
		}
		public int PriceStyle
		{
			get{return price_style;}
			set{price_style = value;}
		}
		public int Times
		{
			get{return times;}
			set{times = value;}
		}
	}

	/// <summary>
	/// Id of the record that passed CheckOpen. Together with the device identifier, it forms the
	/// key for popup counts.
	/// </summary>
	private int _currId;
	
	private System.Action _onClose;
	private System.Action _onSuc;
	
	/// <summary>
	/// Set by CheckOpen and nulled by Close. Open() and OnActive read it, so they need a successful
	/// CheckOpen first.
	/// </summary>
	private GiftDefaultData      _giftDefaultData;
	private List<GiftContent> _giftContentList = new List<GiftContent>();
	private GiftContent          _currGift;

	private ConfigPurchaseData _purchaseData;
	/// <summary>
	/// Set by BuyGiftBagSuc and reset on each activation. Close skips _onClose while it is true.
	/// </summary>
	private bool isPurchaseSuc;
	
	GameObject itemTemplate;
	UILabel lb_price;
	UILabel lb_init_price;
	UILabel lab_title;
	UILabel lb_ok;
	GameObject btn_ok;
	GameObject btn_close;
	GameObject m_effect;
	
	/// <summary>
	/// Reward icons cloned by Refresh. Close destroys them and empties the list, so repeated
	/// showings do not stack clones.
	/// </summary>
	List<RewardWindow.RewardItem> rewardItemList = new List<RewardWindow.RewardItem>();
	
	private Vector3[] initPos = { new Vector3(-80, 105, 0), new Vector3(-50, 180, 0), new Vector3(-50, 240, 0) };
	private Vector2[] interval = { new Vector2(0, 0), new Vector2(0, -135), new Vector2(0, -135) };

	public GiftBagWindow() : base(WindowDef.LayerType.Panel5){}
	public override string Bundle { get { return "GiftBagWindow"; } }

	/// <summary>
	/// Rebuilds the classified gift-bag config, then resets per-login popup counts through
	/// OnDestroy if the window instance already exists.
	/// </summary>
	public static void Init()
	{
		ConfigGiftDefaultDataMgr.ClassifyDefaultGiftBagData();
		if(Instance != null)
		{
			Instance.OnDestroy();
		}
	}
	
	/// <summary>
	/// Resets per-login popup counts without reloading config.
	/// </summary>
	public static void Free()
	{
		if(Instance != null)
		{
			Instance.OnDestroy();
		}
	}
	
	/*************************************************
	*@desc 打开窗口
	*@param onClose 关闭回调显示链
	*@param onSuc 购买成功函数
	*@return
	**************************************************/
	public void Open(System.Action onClose, System.Action onSuc)
	{
		_onSuc = onSuc;
		_onClose = onClose;
		
		Open(_onClose);
	}
	
	/*************************************************
	*@desc 打开窗口
	*@param onClose 关闭回调显示链
	*@return
	**************************************************/
	public void Open(System.Action onClose)
	{
		_onClose = onClose;
		base.Open();
	}

	/// <summary>
	/// Called from _OpenByPurchaseData after the content is built. It updates the stored popup
	/// record that CheckOpen compares against Times on later checks.
	/// </summary>
	public override void Open()
	{
		base.Open();

		// Per-login popups count every opening. A missing record is created with the current clock
		// seconds and a count of 1.
		if (_giftDefaultData.PopupFreq == 1)
		{
			string keyId = string.Format("{0}_{1}", _currId, SystemInfo.deviceUniqueIdentifier);
			Logger.Debug("Open giftbadid == " + keyId);
			GiftBagData giftData = GameData.GetGiftBagDataById(keyId);
			if (giftData != null) 
			{
				giftData.open_times += 1;
				Logger.Debug("data.open_times == " + giftData.open_times);
				GameData.SetGiftBagData(keyId, giftData.open_times);
			}
			else
			{
				GameData.SetGiftBagData(keyId, (int)Clock.Instance.seconds, 1);
			}
		}
		else if (_giftDefaultData.PopupFreq == 2)
		{
			string keyId = string.Format("{0}_{1}", _currId, SystemInfo.deviceUniqueIdentifier);
			Logger.Debug("Open giftbadid == " + keyId);
			GiftBagData giftData = GameData.GetGiftBagDataById(keyId);
			if (giftData != null) 
			{
				// Per-day popups keep counting only while the stored timestamp is from today. A
				// record from an earlier day is restarted at the current time with a count of 1.
				if(GameMgr.DiffDay(giftData.open_timestamp) == 0)
				{			
					giftData.open_times += 1;
					GameData.SetGiftBagData(keyId, giftData.open_times);
				}
				else
				{
					GameData.SetGiftBagData(keyId, (int)Clock.Instance.seconds, 1);
				}
			}
			else
			{
				GameData.SetGiftBagData(keyId, (int)Clock.Instance.seconds, 1);
			}
		}
		// Reports the popup to analytics using the gift name from the UI config held by _currGift.
		// This needs _OpenByPurchaseData to have set _currGift.
		PluginRequest.Instance.OnEvent("礼包_" + _currGift._uiData.gift_name + "弹出");
		SoundManager.PlayAudio("sys_winfly");
	}

	/// <summary>
	/// Looks up the widgets once and hides the item template, which Refresh clones per reward. It
	/// wires the buy and close buttons to OnBuy and OnClose.
	/// </summary>
	protected override void OnStart()
	{
		base.OnStart();

		Logger.Debug ("OnStart");
		itemTemplate = Find("AnchorCenter/Panel/Item");
		itemTemplate.SetActive(false);
		
		lb_price = Find<UILabel>("AnchorCenter/Panel/lb_price");
        lb_init_price = Find<UILabel>("AnchorCenter/Panel/lb_init_price");
		lab_title = Find<UILabel>("AnchorCenter/Panel/Sprite/lab_title");
		lb_ok = Find<UILabel>("AnchorCenter/Panel/BtnOk/Label");
		
		btn_ok = Find("AnchorCenter/Panel/BtnOk");
		btn_close = Find("AnchorCenter/Panel/btn_close");
		Register(btn_ok).onClick = OnBuy;
		Register("AnchorCenter/Panel/btn_close").onClick = OnClose;
	}

	/// <summary>
	/// Each activation clears the purchase flag, builds and shows the content, and starts the
	/// button pulse. Without a CheckOpen record, the window closes.
	/// </summary>
	protected override void OnActive(bool active)
	{
		base.OnActive(active);
		if (active)
		{
			isPurchaseSuc = false;
			ConfigGiftBagUIData gift_bag_data = ConfigGiftBagUIDataMgr.Get(_giftDefaultData.BundleId);
			
			if (_giftDefaultData != null)
			{
				_OpenByPurchaseData();

				StartCoroutine(PlayButtonEffect());
			}
			else
			{
				Close();
			}
		}
	}

	/// <summary>
	/// Picks the item the gift is about and builds _currGift. Any failed condition closes the
	/// window instead of showing it.
	/// </summary>
	private void _OpenByPurchaseData()
	{
		ConfigGiftBagUIData gift_bag_data = ConfigGiftBagUIDataMgr.Get(_giftDefaultData.BundleId);
		
		_purchaseData = ConfigPurchaseDataMgr.Get(gift_bag_data.purchase_id);
		// A real-money bag (cost_type 0) cannot be shown without its purchase config.
		if (_purchaseData == null && gift_bag_data.cost_type == 0)
		{
			Logger.Warning("purchaseData == null, ConfigGiftBagData id is {0}", _giftDefaultData.Id);
			Close();
			return;
		}

		bool isOwn = true;
		int baseId = 0;
		_currGift = null;
		// For a real-money bag, a non-list content type needs the purchase to be a "normal_gift".
		// That bag is refused if it is infinite stamina and the player already has it.
		if(_purchaseData != null && gift_bag_data.cost_type == 0)
		{
			if(gift_bag_data.content_type != 1)
			{
				string items = _purchaseData.GetItemIdToString();
				if(items == "normal_gift")
				{
					baseId = _purchaseData.GetFirstItemId();
					if (baseId == (int)eSpecialItemId.INFINITE_TILI && GameData.globalData.tili_infinite > 0)
					{
						Logger.Warning("已经拥有无限体力");
						Close();
						return;
					}
				}
				else
				{
					Logger.Warning("{0} 不是normal_gift ", _giftDefaultData.BundleId);
					Close();
					return;
				}
			}
			else if(gift_bag_data.content_type == 1)
			{
				// The loop keeps overwriting baseId, so the last unowned entry wins. With items
				// {A, B, C} and only B owned, baseId becomes C.
				for(int i = 0; i < gift_bag_data.item.Length; i++)
				{
					if (GameData.GetPlayerLevel(gift_bag_data.item[i]) <= 0)
					{
						baseId = gift_bag_data.item[i];
					}
				}
			}
		}
		else if (gift_bag_data.cost_type == 1)
		{
			if (gift_bag_data.content_type == 1)
			{
				baseId = gift_bag_data.item[0];
			}
		}
		else if(gift_bag_data.content_type == 1)
		{
			for(int i = 0; i < gift_bag_data.item.Length; i++)
			{
				if (GameData.GetPlayerLevel(gift_bag_data.item[i]) <= 0)
				{
					baseId = gift_bag_data.item[i];
				}
			}
		}
		
		// A list-type bag is only shown when the chosen baseId is unowned. Every other content
		// type is always built, with type 0.
		if(gift_bag_data.content_type == 1)
		{
			if (GameData.GetPlayerLevel(baseId) <= 0)
			{
				isOwn = false;
				_currGift = new GiftContent(baseId, gift_bag_data.purchase_id, 1, 0, gift_bag_data, _giftDefaultData.ButtonStyle, _giftDefaultData.PriceStyle);
			}
		}
		else
		{
			isOwn = false;
			_currGift = new GiftContent(baseId, gift_bag_data.purchase_id, 0, 0, gift_bag_data, _giftDefaultData.ButtonStyle, _giftDefaultData.PriceStyle);
		}
		
		// Refresh runs before Open so the labels are filled by the time the popup event fires.
		if (!isOwn)
		{
			Refresh();
			Open();
		}
		else 
		{
			Logger.Warning("已拥有:{0}", _giftDefaultData.Id);
			Close();
			return;
		}
	}

	/// <summary>
	/// Fills the title, price labels and reward icons from _purchaseData and _currGift. Without
	/// purchase data, only an error is logged and the labels keep their previous contents.
	/// </summary>
	public void Refresh()
	{		
		if(_purchaseData != null)
		{
			//礼包内容
			int totalCnt = _purchaseData.GetGiftItems().Count;
			int downNum = totalCnt >= 3 ? 2 : totalCnt - 1;
			// The two special purchase ids get no reward icons. All other purchases get one clone
			// per gift item.
			if(_purchaseData.id != (int)eSpecialPurchaseId.BUY_PLAYER_GODDESS_BAG && _purchaseData.id != (int)eSpecialPurchaseId.WEAPON_SP)
			{
				for (int i = 0; i < totalCnt; i++)
				{
					GameObject reward = Utils.Instantiate(itemTemplate, itemTemplate.transform.parent);
					reward.name = string.Format("Item{0}", i);
					// Icons run left to right from x = 132, 80 apart. Three items sit at 132, 212
					// and 292, all at y = 30.
					reward.transform.localPosition = new Vector3(132 + 80*i, 30f, 0);
					reward.SetActive(true);
					
					pbRewardItem rewardItem = new pbRewardItem();
					rewardItem.base_id = _purchaseData.GetGiftItems()[i].base_id;
					rewardItem.num = _purchaseData.GetGiftItems()[i].num;
					
					RewardWindow.RewardItem item = new RewardWindow.RewardItem(reward, rewardItem);
					rewardItemList.Add(item);
				}
			}
			
			lab_title.text = _currGift._uiData.gift_name;
			
			//礼包价格
			if (_currGift.lb_price == string.Empty)
			{
				lb_price.gameObject.SetActive(false);
			}
			else
			{
				lb_price.gameObject.SetActive(true);
				lb_price.text = _currGift.lb_price;

				// price_flag 0 shows the price fully opaque, 1 dims it to about 0.2 alpha, and 2
				// hides it even though text was set.
				if (_currGift.price_flag == 0)
				{
					lb_price.alpha = 1;
				}
				
				if(_currGift.price_flag == 1)
				{
					lb_price.alpha = 0.19607843f;
				}
				else if(_currGift.price_flag == 2)
				{
					lb_price.gameObject.SetActive(false);
				}
			}

			//原价
			if (_currGift.lb_init_price == string.Empty)
			{
				lb_init_price.gameObject.SetActive(false);
			}
			else
			{
				lb_init_price.text = _currGift.lb_init_price;
				lb_init_price.gameObject.SetActive(true);
				Logger.Debug("_currGift.price_flag = " + _currGift.price_flag);
				// Same price_flag rule as the sale price: 0 is opaque, 1 is dimmed, 2 is hidden.
				if (_currGift.price_flag == 0)
				{
					lb_init_price.alpha = 1;
				}
				
				if(_currGift.price_flag == 1)
				{
					lb_init_price.alpha = 0.19607843f;
				}
				else if(_currGift.price_flag == 2)
				{
					lb_init_price.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			Logger.Error ("_purchaseData is null!");
		}
	}

	/// <summary>
	/// Gate called before opening. It returns false for null or invalid records and for any
	/// PopupFreq other than 1, 2 or 3. Otherwise it applies the stored popup count limit and then
	/// CheckOpenContent.
	/// </summary>
	public bool CheckOpen(GiftDefaultData data)
	{
		if (data == null || data.Valid == 0)
		{
			return false;
		}
		
		// The record is stored even when the checks below fail, so a later Open uses the last
		// checked data.
		_giftDefaultData = data;
		_currId = data.Id;
		bool canOpen = false;
		// Popup counts are kept per gift id and per device. OnDestroy resets the per-login entries
		// under the same key format.
		string keyId = string.Format("{0}_{1}", _currId, SystemInfo.deviceUniqueIdentifier);
		Logger.Debug("CheckOpen giftBagId == " + keyId);
		GiftBagData giftData = GameData.GetGiftBagDataById(keyId);
		if (giftData != null) 
		{
			Logger.Debug("CheckOpen giftBagId == " + keyId + " giftData.open_times = " + giftData.open_times + " GameMgr.DiffDay(giftData.open_timestamp) = " + GameMgr.DiffDay(giftData.open_timestamp));
		}

		//每次登录都弹出
		if (data.PopupFreq == 1)
		{
			// With Times 2, the third check after two Open calls on this login returns false,
			// until OnDestroy resets the count to 0.
			if (giftData != null && giftData.open_times >= data.Times)
			{
				Logger.Debug("giftData.open_times = " + giftData.open_times + " " + data.BundleId + string.Format(" 每次登录弹{0}次 已弹过!", data.Times));	
				return false;
			}
			else
			{
				if (CheckOpenContent (data))
				{
					return true;
				}
				
				return false;
			}
		}
		//每天弹出
		else if (data.PopupFreq == 2)
		{
			if (giftData != null)
			{
				//已经弹过了
				if(GameMgr.DiffDay(giftData.open_timestamp) == 0 && giftData.open_times >= data.Times)
				{
					Logger.Debug(string.Format("每天登录弹{0}次 已弹过!", data.Times));	
					return false;
				}
				else
				{
					if (CheckOpenContent (data))
					{
						return true;
					}
					
					return false;
				}
			}
			else
			{
				if (CheckOpenContent (data))
				{
					return true;
				}
				
				return false;
			}
		}
		//只显示一次
		else if (data.PopupFreq == 3)
		{
			// Type 3 has no count limit, so only the content conditions decide.
			if (CheckOpenContent (data))
			{
				return true;
			}
			
			return false;
		}
		// Unknown frequency values never open.
		return false;
	}

	//检查是否满足购买资格(包括 是否拥有 /是否泥过关 /是否有计费Id /是否低于购买次数/是否拥有)
	public bool CheckOpenContent(GiftDefaultData data)
	{
		// Checks purchase config, purchase quotas, dungeon progress, ownership, location and
		// special purchase rules. Each failed condition returns false at once.
		bool canOpen = true;
		
		ConfigGiftBagUIData gift_bag_data = ConfigGiftBagUIDataMgr.Get(data.BundleId);
		ConfigPurchaseData purchase_data = ConfigPurchaseDataMgr.Get(gift_bag_data.purchase_id);
		List<ConfigPurchaseData> gift_list = new List<ConfigPurchaseData>();

		Logger.Debug("uiData.cost_type == " + gift_bag_data.cost_type);
		if (purchase_data == null && gift_bag_data.cost_type == 0)
		{
			Logger.Debug("没有该计费点!");
			return false;
		}
		else
		{			
			//查找GiftBag数据
			string gift_key_id = string.Format("{0}", data.BundleId);
			// Purchase counts set by BuyGiftBagSuc are stored under the bundle id alone, not the
			// popup key.
			GiftBagData gift_data = GameData.GetGiftBagDataById(gift_key_id);
			//GiftBag购买过,且GiftBag只能购买一次
			if(gift_data != null && gift_data.buy_num >= 1 && purchase_data.quota == 1)
			{
				Logger.Debug("已购买过限购类型为1的该礼包! " + gift_key_id);
				return false;
			}


			int baseId = 0;
			if (purchase_data != null)
			{
				// Quota 2 allows up to quota_num buys in the stored record, and quota 1 allows
				// one. For example, with quota 2 and quota_num 3, a buy_num of 3 blocks the bag.
				PurchaseData p_data = GameData.GetPurchaseDataById(purchase_data.id);
				if(p_data != null)
				{
					Logger.Debug("p_data.id == " + purchase_data.id + "p_data.buy_num = " + p_data.buy_num);
				}
				//已经购买此道具
				if(p_data != null && purchase_data.quota == 2 && p_data.buy_num >= purchase_data.quota_num)
				{
					Logger.Debug("已购买过限购类型为2的该礼包! " + gift_key_id);
					return false;
				}
				else if(p_data != null && purchase_data.quota == 1 && p_data.buy_num >= 1)
				{
					Logger.Debug("已购买过限购类型为1的该礼包! " + gift_key_id);
					return false;
				}

				int min_open_lv = 0;
				int max_lv = 0;
				// The highest reached dungeon must exceed Open_lv. With Open_lv 10, a max of 10
				// blocks the bag and 11 allows it.
				GameData.GetDungeonMinMax(ref min_open_lv, ref max_lv);
				if (max_lv <= data.Open_lv)
				{
					Logger.Debug("没通关对应关卡!");
					return false;
				}

				string items = purchase_data.GetItemIdToString();
				// Permanent unlocks already held hide their bag. doublegold_infinite is set to 2
				// by BuyGiftBagSuc when a double-gold gift is bought.
				if(items == "normal_gift")
				{
					baseId = purchase_data.GetFirstItemId();
					if (baseId == (int)eSpecialItemId.INFINITE_TILI)
					{
						if (GameData.globalData.tili_infinite > 0)
						{
							Logger.Debug("已购买过无限体力!");
							return false;
						}
					}
					else if (baseId == (int)eSpecialItemId.DOUBLE_GOLD)
					{
						if (GameData.globalData.doublegold_infinite == 2)
						{
							Logger.Debug("已购买过双倍金币!");
							return false;
						}
					}

				}
				else
				{
					Logger.Debug("{0} 不是normal_gift", data.BundleId);	
				}

				bool isOwn = true;;
				// A list-type bag stays openable while any listed item is unowned, that is, while
				// GetPlayerLevel is at most 0.
				if(gift_bag_data.content_type == 1)
				{
					for(int i = 0; i < gift_bag_data.item.Length; i++)
					{
						baseId = gift_bag_data.item[i];
						if (GameData.GetPlayerLevel(baseId) <= 0)
						{
							isOwn = false;
							gift_list.Add(purchase_data);
						}
					}
				}
				else
				{
					isOwn = false;
					gift_list.Add(purchase_data);
				}
				
				if (!isOwn)
				{
					if(gift_bag_data.content_type != 1 && gift_bag_data.content_type != 2)
					{
						canOpen = true;
					}
					else
					{
						canOpen = true;
					}
				}
				else 
				{
					Logger.Debug("isOwn is true!" + gift_bag_data.purchase_id);
					return false;
				}

				//弹出条件检查
				if (data.LocationArgs.Length > 0 && data.LocationId == (int)GiftWindowId.LevelBegin)
				{
					// A LevelBegin popup with location args only opens inside one of the listed
					// dungeons. This result replaces canOpen, so it can turn a passing bag off.
					bool isLevelId = false;
					for (int i = 0; i < data.LocationArgs.Length; i++)
					{
						if(MapWindow.curDungeonId == data.LocationArgs[i])
						{
							isLevelId = true;
							break;
						}
					}
					
					canOpen = isLevelId;
					Logger.Debug("isLevelId is " + isLevelId);
				} 

				//限制弹出条件
				if (purchase_data.id == (int)eSpecialPurchaseId.GOLD_VIP)
				{
					// The gold VIP bag is hidden once the current player is already at the maximum
					// level, the level its purchase grants.
					if(GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId))
					{
						return false;
					}
				}
			}
			else
			{
				// Non-purchase-config bags only go through the ownership check.
				bool isOwn = true;
				if(gift_bag_data.content_type == 1)
				{
					for(int i = 0; i < gift_bag_data.item.Length; i++)
					{
						baseId = gift_bag_data.item[i];
						if (GameData.GetPlayerLevel(baseId) <= 0)
						{
							isOwn = false;
						}
					}
				}
				else
				{
					isOwn = false;
				}

				if (!isOwn)
				{
					if(gift_bag_data.content_type != 1 && gift_bag_data.content_type != 2)
					{
						canOpen = true;
					}
				}
				else 
				{
					Logger.Debug("isOwn is true!");
					return false;
				}
			}
		}
		
		return canOpen;
	}

	/// <summary>
	/// Real-money bags (cost_type 0) go through the purchase plugin, and every other cost type goes
	/// through the diamond flow.
	/// </summary>
	private void OnBuy(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Logger.Debug ("onBuy");
		if(_currGift._uiData.cost_type == 0)
		{
			BuyGiftBag();
		}
		else
		{
			BuyGiftByDiamond();
		}
	}

	/// <summary>
	/// CurPurchaseData is what BuyGiftBagSuc reads, so it is set before either path.
	/// </summary>
	public void BuyGiftBag()
	{
		// This purchase id is granted at once, with no platform purchase, and the window closes.
		if(_purchaseData.id == (int)eSpecialPurchaseId.HELP_LOW_POWER)
		{
			ConfigPurchaseDataMgr.CurPurchaseData = _purchaseData;
			BuyGiftBagSuc();
			Close();
		}
		else
		{
			ConfigPurchaseDataMgr.CurPurchaseData = _purchaseData;
			// Tags the pending purchase so the plugin response can tell it came from a gift bag.
			PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyGiftBag;
			PluginRequest.Instance.Purchase(_purchaseData, string.Empty);
		}
	}

	/// <summary>
	/// Compares the diamond count with the bag's price in whole diamonds. When diamonds run short,
	/// it offers a diamond bundle covering the gap, or a trip to the diamond shop.
	/// </summary>
	public void BuyGiftByDiamond()
	{
		Logger.Debug ("_giftDefaultData.id == " + _giftDefaultData.Id + " price = " + _currGift._uiData.price);
		//钻石够 直接购买
		int diamond_num = GameData.GetItemNum((int)eSpecialItemId.DIAMOND);
		// The price string is in hundredths. For example, "3000" costs 30 diamonds, so holding 30
		// or more is enough.
		if (diamond_num >= int.Parse(_currGift._uiData.price) / 100)
		{
			Close();
		}
		else
		{
			ConfigTipsData _configTipsData = null;
			_configTipsData = ConfigTipsDataMgr.Get((int)ConfigTipsDataMgr.eTipType.TIP_PURCHASE_BIND);
			// The shortfall picks the bundle. For example, a cost of 30 with 12 held asks for a
			// bundle covering 18.
			int choosed_purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, int.Parse(_currGift._uiData.price) / 100 - diamond_num);
			ConfigPurchaseData choosed_purchase = ConfigPurchaseDataMgr.Get(choosed_purchaseId);
			// The bundle offer is only used inside the configured bind time window, and only when
			// a bundle id and its config both exist.
			if(ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds) && choosed_purchaseId!= 0 && choosed_purchase != null)
			{
				ConfigMultilingualData yuan = ConfigMultilingualDataMgr.Get(19);
				// sdk_logic 0 and 1 confirm through a message box, and the purchase starts from
				// its callback. Only mode 0 turns literal "\n" sequences in the tip text into line
				// breaks.
				if(ConfigGiftDefaultDataMgr.sdk_logic == 0)
				{
					MessageBox.Open (_configTipsData.caption,
						string.Format(_configTipsData.content, choosed_purchase.name, choosed_purchase.name, choosed_purchase.GetFirstItemNum()).Replace(@"\n", "\n"),
						string.Format("￥ {0}{1}", choosed_purchase.price/100, yuan.value), null, MessageBox.Mode.Ok,
					                 (arr)=>{
						ConfigPurchaseDataMgr.CurPurchaseData = choosed_purchase;
						PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;
						PluginRequest.Instance.Purchase(choosed_purchase, string.Empty);});
				}
				else if(ConfigGiftDefaultDataMgr.sdk_logic == 1)
				{
					MessageBox.Open (_configTipsData.caption,
						string.Format(_configTipsData.content, choosed_purchase.name, choosed_purchase.name, choosed_purchase.GetFirstItemNum()),
						string.Format("￥ {0}{1}", choosed_purchase.price/100, yuan.value), null, MessageBox.Mode.Ok,
					                 (arr)=>{
						ConfigPurchaseDataMgr.CurPurchaseData = choosed_purchase;
						PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;
						PluginRequest.Instance.Purchase(choosed_purchase, string.Empty);});
					
					// Mode 1 also sets the pending purchase before the player confirms.
					ConfigPurchaseDataMgr.CurPurchaseData = choosed_purchase;
				}
				else if(ConfigGiftDefaultDataMgr.sdk_logic == 2)
				{
					// Mode 2 starts the bundle purchase with no prompt.
					ConfigPurchaseDataMgr.CurPurchaseData = choosed_purchase;
					PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;
					PluginRequest.Instance.Purchase(choosed_purchase, string.Empty);
				}
				
			}
			else
			{
				// Outside the bind window, confirming switches an already-open shop to its diamond
				// tab, or otherwise opens the shop on that tab.
				MessageBox.Open(_configTipsData.caption, _configTipsData.content, MessageBox.Mode.OkCancel, (arr)=>{
					if(ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
					{
						ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
					}
					else if(ShopWindow.Instance != null)
					{
						ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
					}
				});
			}
		}
	}

	/// <summary>
	/// Applies a finished purchase. It reads ConfigPurchaseDataMgr.CurPurchaseData, so that must
	/// already hold the bought entry.
	/// </summary>
	public void BuyGiftBagSuc()
	{
		SoundManager.PlayAudio ("sys_success");
		// Marking success here stops Close from running the close callback chain.
		isPurchaseSuc = true;
		PluginRequest.Instance.OnEvent("礼包_" + _currGift._uiData.gift_name + "购买成功");
		
		// This bundle-keyed count is the one CheckOpenContent tests against quota 1.
		GameData.SetGiftBagDataBuyNum(string.Format("{0}", _giftDefaultData.BundleId), 1);

		ConfigPurchaseData purchase_data = ConfigPurchaseDataMgr.CurPurchaseData;
		// For this price type, the items are granted here and the price is taken from the diamond
		// count in whole units, for example 500 hundredths costs 5.
		if (purchase_data.price_type == (int)eCostItemId.CURRENCY)
		{
			List<ConfigPurchaseData.GiftData> gift_items = purchase_data.GetGiftItems();
			if(gift_items != null)
			{	
				for(int i = 0; i < gift_items.Count; i++)
				{	
					ConfigPurchaseData.GiftData gift = gift_items[i];
					GameData.AddItem(gift.base_id,gift_items[i].num);
				}
			}
			
			GameData.SetItemNum((int)eSpecialItemId.DIAMOND, GameData.GetItemNum((int)eSpecialItemId.DIAMOND) - purchase_data.price / 100);
			PluginRequest.Instance.ConsumeItem("1", "钻石", purchase_data.price / 100, purchase_data.name + "_购买");
		}
		
		if(purchase_data.GetGiftItems() != null)
		{		
			ConfigPurchaseData.GiftData gift = purchase_data.GetGiftItems()[0];
			
			// Only the first gift item is checked for double gold. The value 2 is what
			// CheckOpenContent looks for.
			if (gift.base_id == (int)eSpecialItemId.DOUBLE_GOLD)
			{
				GameData.globalData.doublegold_infinite = 2;
			}
		}
		
		//限时无限
		if(purchase_data.id == (int)eSpecialPurchaseId.TILI_INFINITE || purchase_data.id == (int)eSpecialPurchaseId.TILI_INFINITE_SP)
		{
			// Sets the stamina flag that CheckOpenContent and _OpenByPurchaseData test, and
			// refreshes an open shop so its entries reflect the change.
			GameData.globalData.tili_infinite = 1;
			if(ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
			{
				ShopWindow.Instance.RefreshAll();	
			}
		}
		else if(purchase_data.id == (int)eSpecialPurchaseId.WEAPON_SP)
		{
			PluginRequest.Instance.OnEvent("角色购买", "购买水娃成功");
		}
		
		if(purchase_data.id == (int)eSpecialPurchaseId.HELP_LOW_POWER)
		{
			List<ConfigPurchaseData.GiftData> gift_items = purchase_data.GetGiftItems();
			if(gift_items != null)
			{
				// The first gift item is not added as an item. Its id is unlocked at player level
				// 1, and the rest are added as items.
				for(int i = 1; i < gift_items.Count; i++)
				{			
					ConfigPurchaseData.GiftData gift = gift_items[i];
					GameData.AddItem(gift.base_id,gift_items[i].num);
				}
				
				GameData.SetPlayerLevel(purchase_data.GetFirstItemId(), 1);
			}
		}
		else if(purchase_data.id != (int)eSpecialPurchaseId.BUY_PLAYER_POSEIDON_BAG 
			&& purchase_data.id != (int)eSpecialPurchaseId.BUY_PLAYER_GODDESS_BAG)
		{	
			//记录购买
			if(purchase_data.quota != 0)
			{
				// Limited purchases keep a day-scoped count. A same-day record is incremented, and
				// an older or missing one restarts at 1 with the current time.
				PurchaseData p_data = GameData.GetPurchaseDataById(purchase_data.id);
				if(p_data != null)
				{
					if(GameMgr.DiffDay(p_data.buy_timestamp) == 0)
					{			
						p_data.buy_num += 1;
						GameData.SetPurchaseData(p_data.purchase_id, p_data.buy_num);
					}
					else
					{
						GameData.SetPurchaseData(p_data.purchase_id, (int)Clock.Instance.seconds, 1);
					}
				}
				else
				{
					GameData.SetPurchaseData(purchase_data.id, (int)Clock.Instance.seconds, 1);
				}
			}

			// Gold VIP raises the current player straight to that player's maximum level and shows
			// no reward window.
			if(purchase_data.id == (int)eSpecialPurchaseId.GOLD_VIP)
			{
				int curLv = GameData.GetPlayerLevel(GameData.globalData.curPlayerId);
				int maxLv = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
				GameData.SetPlayerLevel(GameData.globalData.curPlayerId, maxLv);
			}
			else
			{
				// Other purchases show the reward window, and _onSuc runs when that window closes.
				SingletonWindow<RewardWindow>.Instance.Open((int)eRewardType.PurchaseBag, null, string.Empty);
				SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() => {
					if(_onSuc != null){
						_onSuc();
					}
				});
			}
		}
		else if(purchase_data.id == (int)eSpecialPurchaseId.BUY_PLAYER_POSEIDON_BAG 
		        || purchase_data.id == (int)eSpecialPurchaseId.BUY_PLAYER_GODDESS_BAG)
		{	
			// Player bags unlock each player id not yet owned at level 1. Non-player entries are
			// added as items.
			List<ConfigPurchaseData.GiftData> gift_items = purchase_data.GetGiftItems();
			if(gift_items != null)
			{
				for(int i = 0; i < gift_items.Count; i++)
				{			
					ConfigPurchaseData.GiftData gift = gift_items[i];
					
					if(ConfigPlayerDataMgr.IsPlayer(gift.base_id))
					{
						if (GameData.GetPlayerLevel(gift_items[i].base_id) <= 0)
						{
							GameData.SetPlayerLevel(gift_items[i].base_id, 1);
						}
					}
					else
					{
						GameData.AddItem(gift.base_id,gift_items[i].num);
						ConfigItemData itemInfo = ConfigItemDataMgr.Get(gift_items[i].base_id);
					}
				}
			}
			
			// The flag is set if any player from the login-reward list is now owned.
			List<ConfigLoginRewardData> playerRewardList = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
			for(int i = 0; i < playerRewardList.Count; i++)
			{
				if(playerRewardList[i].type == (int)eItemType.PLAERR && GameData.GetPlayerLevel(playerRewardList[i].item_id) >= 1)
				{
					GameData.signData.Buy_Player_Flag = 1;
					break;
				}
			}
		}
	}

	private void OnClose(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Logger.Debug ("OnClose()");
		Close();
	}

	/// <summary>
	/// Hides the window and runs the close callback once, only when no purchase succeeded. It then
	/// frees the reward clones and drops the record, so the next showing needs CheckOpen.
	/// </summary>
	public override void Close()
	{
		base.Close();

		Logger.Debug ("Close()");
		if (_onClose != null && !isPurchaseSuc) {
			Logger.Debug("_onClose()");
			_onClose();
			_onClose = null;
		}

		// Unused assets are unloaded only when clones were actually destroyed.
		if (rewardItemList.Count > 0) {
			for (int i = 0; i < rewardItemList.Count; i++) {
				rewardItemList [i].Destroy ();
			}
			rewardItemList.Clear ();
			Resources.UnloadUnusedAssets ();
		}

		_giftDefaultData = null;
	}

	/// <summary>
	/// Sets the stored per-device open count of every per-login gift id from 0 up to
	/// giftDefaultLocalId to 0. This lets those bags pop up again.
	/// </summary>
	public void OnDestroy()
	{
		Logger.Debug ("OnDestroy");
		for(int i = 0; i < ConfigGiftDefaultDataMgr.giftDefaultLocalId; ++i)
		{
			GiftDefaultData node = ConfigGiftDefaultDataMgr.GetDefaultData(i);
			if(node != null && node.PopupFreq == 1)
			{
				Logger.Debug("giftbadid == " + string.Format("{0}_{1}", i, SystemInfo.deviceUniqueIdentifier));
				GameData.SetGiftBagData(string.Format("{0}_{1}", i, SystemInfo.deviceUniqueIdentifier), 0);
			}
		}
	}

	/// <summary>
	/// Plays the confirm button animation every 5 seconds for as long as the coroutine runs. A new
	/// loop starts on each activation.
	/// </summary>
	IEnumerator PlayButtonEffect()
	{
		while(true)
		{
			yield return new WaitForSeconds(5);
			PlayBtnEffect();
		}
	}

	public void PlayBtnEffect()
	{
		btn_ok.animation.Play();
	}
}
