/*
 * Shows a leaderboard as a looping scroll list of RankItem rows, plus the rank reward for the
 * player's last rank. Init builds the row data from the top-ten slice of GameData's rank list. It
 * may insert a blank "ghost" row before position 5 and scrolls so the player's own row is in view.
 * It then fills up to four reward slots and picks between the claim and claimed buttons from the
 * last claim day. Rows mark the local player by comparing device ids, and only that row offers the
 * rename button, which opens SetNameWindow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankItem : MonoBehaviour
{
	public GameObject container = null;

	public UISprite background = null;
	public UILabel white_point = null;
	public UISprite rank_icon = null;
	public UILabel rank_label = null;
	public UISprite player_icon = null;
	public UILabel player_name = null;
	public UILabel player_score = null;

	RankItemData data_ = null;

	public GameObject btn_changename;

	void Start()
	{
		UIEventListener.Get(btn_changename).onClick = OnModifyName;
	}

	public void SetData(RankItemData data)
	{
		data_ = data;
		Refresh();
	}

	/// <summary>
	/// Ghost rows show only white_point and hide the content and rename button. Otherwise the local
	/// player's row, matched by device id, gets the highlighted background and the locally stored
	/// name rather than the name from the server data.
	/// </summary>
	public void Refresh()
	{
		if (data_.ghost)
		{
			white_point.enabled = true;
			container.SetActive(false);
            btn_changename.SetActive(false);
        }
		else
		{
			white_point.enabled = false;
			container.SetActive(true);

			if (data_.data.device_id == SystemInfo.deviceUniqueIdentifier)
			{
				background.spriteName = "bg-phb002";
                player_name.text = GameData.globalData.name;
            }
			else
			{
				background.spriteName = "bg-phb003";
                player_name.text = data_.data.name;
            }

			// Ranks 1–3 use a medal sprite built from the rank, e.g. rank 2 gives "ico-paim002";
			// any higher rank shows as plain text.
			if (data_.data.rank > 3)
			{
				rank_icon.enabled = false;
				rank_label.enabled = true;
				rank_label.text = data_.data.rank.ToString();
			}
			else
			{
				rank_icon.enabled = true;
				rank_label.enabled = false;
				rank_icon.spriteName = "ico-paim00"+data_.data.rank.ToString();
			}

			player_icon.spriteName = "icon_bl_1000"+data_.data.image_id.ToString();
			player_score.text = data_.data.score.ToString();

            // The rename button appears only on the player's own row, and only while canModifyName
            // equals 1; SetNameWindow sets it to 0 after a rename.
            btn_changename.SetActive(data_.data.device_id == SystemInfo.deviceUniqueIdentifier && GameData.globalData.canModifyName ==1);

		}

	}

	void OnModifyName(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		SingletonWindow<SetNameWindow>.Instance.Open();
	}

}

/// <summary>
/// The parameterless constructor builds a ghost row with no RankInfo; Refresh checks ghost before
/// it reads data.
/// </summary>
public class RankItemData : ScrollItemDataEx
{
	public bool ghost;
	public RankInfo data;
    
    public RankItemData(RankInfo data)
	{
		this.data = data;
		this.ghost = false;
	}

	public RankItemData()
	{
		ghost = true;
	}
}

public class RankWindow : SingletonWindow<RankWindow>
{
	private UIScrollView scroll_view_;
	private UIPanel scroll_panel_;
	private ScrollViewEx loop_scroll_view_ = null;
	private GameObject rank_item_prefab_ = null;

    private UILabel[] reward_nums;
    private UISprite[] reward_icons;
    private GameObject btn_get;
	private GameObject btn_hasGet;
    private GameObject lb_rank;

    private GameObject rule = null;

    private List<ItemData> rewardDatas;

	public RankWindow() : base(WindowDef.LayerType.Panel2)
	{
	}

	public override string Bundle
	{
		get
		{
			return "RankWindow";
		}
	}

	protected override void OnStart()
	{
		base.OnStart();
		scroll_view_ = this.Find<UIScrollView>("AnchorCenter/RankList");
		loop_scroll_view_ = this.Find<ScrollViewEx>("AnchorCenter/RankList");
		scroll_panel_ = this.Find<UIPanel>("AnchorCenter/RankList");
        rank_item_prefab_ = Find("AnchorCenter/RankItem");
        reward_nums = new UILabel[4];
        reward_icons = new UISprite[4];
        for (int i = 0; i < 4; ++i)
        {
            reward_nums[i] = this.Find<UILabel>(string.Format("AnchorCenter/showreward/item{0}/num", i + 1));
            reward_icons[i] = this.Find<UISprite>(string.Format("AnchorCenter/showreward/item{0}", i + 1));
        }
        lb_rank = Find("AnchorCenter/Label");
        btn_get = Find("AnchorCenter/BTN-Get");
        rule = Find("AnchorCenter/rule");
		btn_hasGet = Find("AnchorCenter/BTN-HasGet");

        Register("AnchorCenter/BTN-Close").onClick = OnClose;
        Register(btn_get).onClick = OnClickGetReward;
        Register("AnchorCenter/BTN-Show").onClick = OnClickRewardDesc;
        Register("AnchorCenter/rule/BTN-Close").onClick = OnCloseRewardDesc;

	}

	protected override void OnActive(bool active)
	{
		base.OnActive(active);
		if (active)
		{
			SoundManager.PlayAudio("sys_winfly");
			Init();
		}
	}

    public void SetLastRank(string rank)
    {
        SetUILabel("AnchorCenter/LastRank", rank);
    }

    void SetUILabel(string path, string text)
    {
        Find<UILabel>(path).text = text;
    }

	public void ShowModifyNameBtn(bool show)
	{

	}

	/// <summary>
	/// Row layout depends on lastRank. At 0 (not ranked), a ghost row is inserted before the sixth
	/// entry and the list starts at the top. From 1 to 10, rows are added as-is and initPos is the
	/// player's index. Above 10, the ghost row is also inserted and initPos gains 1 for it. For
	/// example, if the player's entry is at data index 7, it lands at row 8, and initItemIndex
	/// becomes 8 - 2 = 6.
	/// </summary>
	public void Init()
    {
        SetLastRank(GameData.globalData.lastRank == 0 ? "未上榜" : GameData.globalData.lastRank.ToString());
        rule.SetActive(false);
		loop_scroll_view_.scrollView.DisableSpring() ;
		scroll_panel_.transform.localPosition = new Vector3(-169f, -69f, 0f);
		scroll_panel_.clipOffset = new Vector2(0f, 0f);

		List<RankInfo> rank_datas = GameData.GetRankDatas();
		Logger.Debug("rank_datas.Count:{0}", rank_datas.Count);

		List<RankInfo> data = GameData.GetTenRankDatas(GameData.globalData.lastRank, rank_datas);

		List<ScrollItemDataEx> datas = new List<ScrollItemDataEx>();
		int initPos = 0;
		if(GameData.globalData.lastRank == 0)
		{
			for(int i = 0; i < data.Count; i++)
			{
				if(i == 5)
				{
					datas.Add(new RankItemData());
				}
				datas.Add(new RankItemData(data[i]));
			}
		}
		else if(GameData.globalData.lastRank <= 10)
		{
			for(int i = 0; i < data.Count; i++)
			{
				datas.Add(new RankItemData(data[i]));
				if (data[i].device_id == SystemInfo.deviceUniqueIdentifier)
				{
					initPos = i;
				}
			}
		}
		else
		{
			for(int i = 0; i < data.Count; i++)
			{
				if(i == 5)
				{
					datas.Add(new RankItemData());
				}
				datas.Add(new RankItemData(data[i]));
				if (data[i].device_id == SystemInfo.deviceUniqueIdentifier)
				{
					initPos = i;
				}
			}
			initPos += 1;
		}
		loop_scroll_view_.initItemIndex = Mathf.Max(initPos - 2, 0);
		loop_scroll_view_.Init(datas, OnInitItem);

		if (GameData.globalData.lastRank == 0)
		{
            for (int i = 0; i < 4; ++i)
            {
                reward_icons[i].gameObject.SetActive(false);
            }
			btn_get.SetActive(false);
			btn_hasGet.SetActive(false);
			lb_rank.SetActive(true);
			lb_rank.GetComponent<UILabel>().text = "未上榜";
        }
		else
        {

            // Only four reward slots exist, so a rank reward list longer than four entries would
            // index past the arrays. Unused slots are hidden.
            rewardDatas = ConfigRankrewardDataMgr.GetRankReward(GameData.globalData.lastRank);
            for (int i = 0; i < rewardDatas.Count; ++i)
            {
                reward_icons[i].gameObject.SetActive(true);
                reward_icons[i].spriteName = ConfigItemDataMgr.Get(rewardDatas[i].id).icon;
                reward_nums[i].text = string.Format("{0}", rewardDatas[i].num);
            }
            for (int i = rewardDatas.Count; i < 4; ++i)
            {
                reward_icons[i].gameObject.SetActive(false);
            }

			// The claim button shows only when the last claim was on an earlier day (DiffDay > 0);
			// otherwise the claimed marker shows instead.
			btn_get.SetActive(GameMgr.DiffDay(GameData.resultData.RankRewardTimestamp) > 0 ? true : false);
			btn_hasGet.SetActive(GameMgr.DiffDay(GameData.resultData.RankRewardTimestamp) <= 0 ? true : false);
			lb_rank.SetActive(false);
        }
	}

	/// <summary>
	/// Destroys any SpringPanel on the scroll view before binding, in addition to DisableSpring in
	/// Init.
	/// </summary>
	private void OnInitItem(ScrollItemEx item, ScrollItemDataEx itemData)
	{
		SpringPanel spring_panel = loop_scroll_view_.GetComponent<SpringPanel>();
		if(spring_panel != null)
		{
			UnityEngine.Object.Destroy(spring_panel);
		}
		RankItemData data = itemData as RankItemData;
		item.widget.GetComponent<RankItem>().SetData(data);
	}

	void OnModifyName(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
	}

	void OnClose(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Close();
    }

    /// <summary>
    /// The timestamp is stored immediately, so reopening the window today shows the claimed state.
    /// Each reward is then added to the inventory and reported, and the main window's top-left
    /// buttons are refreshed if that window is open.
    /// </summary>
    void OnClickGetReward(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        btn_get.SetActive(false);
		btn_hasGet.SetActive(true);
		GameData.resultData.RankRewardTimestamp = (int)Clock.Instance.seconds;
		SingletonWindow<RewardWindow>.Instance.Open(rewardDatas);
        for (int i = 0; i < rewardDatas.Count; ++i)
        {
            GameData.AddItem(rewardDatas[i].id, rewardDatas[i].num);
            ConfigItemData item = ConfigItemDataMgr.Get(rewardDatas[i].id);
            PluginRequest.Instance.GetItem(rewardDatas[i].id.ToString(), item.name, rewardDatas[i].num, "排名奖励");
        }
        if(SingletonWindow<MainWindow>.Instance!= null && SingletonWindow<MainWindow>.Instance.IsOpened)
			SingletonWindow<MainWindow>.Instance.btns_tl.Reflesh();
    }

    void OnClickRewardDesc(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        rule.SetActive(true);
    }

    void OnCloseRewardDesc(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        rule.SetActive(false);
    }

}
