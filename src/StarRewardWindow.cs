/*
 * Shows the next dungeon star-reward tier. On each activation the window picks tier
 * Cur_StarReward_Lv + 1, or the last tier once every tier is reached. It lays out that tier's
 * reward items and shows the player's star total against the requirement. It then chooses between
 * the claim button, the not-enough-stars button and an all-claimed label. Claiming opens
 * RewardWindow, advances the level, rebuilds the items and refreshes an open MapWindow.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarRewardWindow : SingletonWindow<StarRewardWindow>
{
    List<StarRewardItem> itemList = new List<StarRewardItem>();
    GameObject itemTemplate;
    GameObject itemTarget;
    GameObject btn_sure;
    GameObject btn_hasget;
    UILabel lb_allget;
    UILabel lb_needstar;
    UILabel lb_curstar;
    UILabel new_lb_star;
    public ConfigDungeonStarRewardData data;
    int m_type;
    //initPos[0],initPos[1],initPos[2]分别为数量为1,2,3个时初始位置,
    //initPos[3]为数量不少于4个时初始位置
    Vector3[] initPos = new Vector3[] {    new Vector3(0, 90, 0), 
                                            new Vector3(-100, 90, 0),
                                            new Vector3(-180, 90, 0),
                                            new Vector3(-180, 90, 0)};
    //interval[0],interval[1],interval[2]分别为数量为1,2,3个时的单元格间隔坐标,
    //interval[3]为数量不少于4个时的单元格间隔坐标
    Vector2[] interval = new Vector2[] {    new Vector2(0, 0), 
                                            new Vector2(180, 0), 
                                            new Vector2(180, 0),
                                            new Vector2(120, -120)};
    public StarRewardWindow() : base(WindowDef.LayerType.Panel3) 
    {
    }

    public override string Bundle
    {
        get
        {
            return "StarRewardWindow"; 
        }
    }

    protected override void OnStart()
    {
        base.OnStart();

        // Only btn_reback and btn_sure get click handlers; btn_hasget is shown or hidden but has
        // none.
        itemTarget = this.Find("AnchorCenter/ItemList");
        itemTemplate = this.Find("AnchorCenter/Item");
        lb_allget = this.Find<UILabel>("AnchorCenter/lb_allget");
        lb_needstar = this.Find<UILabel>("AnchorCenter/lb_needstar");
        lb_curstar = this.Find<UILabel>("AnchorCenter/lb_curstar");
        new_lb_star = this.Find<UILabel>("AnchorCenter/new_lb_star/num");
        btn_sure = this.Find("AnchorCenter/Btn_sure");
        btn_hasget = this.Find("AnchorCenter/Btn_hasget");
        
        this.Register("AnchorCenter/btn_reback").onClick = OnClickClose;
        this.Register(btn_sure).onClick = OnClickGet;
    }

    public override void Open()
    {
        base.Open();
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            // The data is rebuilt each time the window becomes active, not only when it opens for
            // the first time.
            InitData();
        }
    }

    void InitData()
    {
        if (GameData.dungeonData.Cur_StarReward_Lv >= ConfigDungeonStarRewardDataMgr.GetCount())
        {
            data = ConfigDungeonStarRewardDataMgr.Get(ConfigDungeonStarRewardDataMgr.GetCount());
        }
        else 
        {
            data = ConfigDungeonStarRewardDataMgr.Get(GameData.dungeonData.Cur_StarReward_Lv + 1);
        }
        if (data != null)
        {
            List<ItemData> list = data.GetRewardList();
            if (list != null)
            {
                int count = list.Count;
                // The layout row is chosen by count: 2 items use row 1, so they sit at x -100 and
                // 80. With 6 items, row 3 places item 5 at (-180, -30), starting a second line of
                // four.
                int no = (count >= 4) ? 3 : count - 1;//若奖励数量小于4个,则no为数量-1
                int i = 0;
                //初始化奖励品
                for (i = 0; i < count; i++)
                {
                    // Items already built on an earlier activation are kept, and only the missing
                    // ones are created. Refresh clears the list first so a new tier is rebuilt.
                    if (i < itemList.Count) continue;
                    GameObject obj = Utils.Instantiate(itemTemplate, itemTarget.transform);
                    obj.name = string.Format("Item_{0}", i + 1);
                    obj.transform.localPosition = new Vector3(initPos[no].x + interval[no].x * (i % 4),
                                                              initPos[no].y + interval[no].y * (i / 4),
                                                              initPos[no].z);
                    obj.SetActive(true);
                    StarRewardItem item = new StarRewardItem(obj, list[i]);
                    itemList.Add(item);
                }
                // The template stays hidden, serving only as the source for clones.
                itemTemplate.SetActive(false);
            }
            lb_curstar.text = string.Format("当前拥有星星数：{0}", GameData.GetAllDungeonStar());
            lb_needstar.text = string.Format("领取当前奖励需要星星数：{0}", data.star);
            new_lb_star.text = string.Format("{0}/{1}", GameData.GetAllDungeonStar(), data.star);
            
            // When every tier is reached, the last tier's counts are still shown, but both buttons
            // are hidden in favour of the all-claimed label.
            if (GameData.dungeonData.Cur_StarReward_Lv >= ConfigDungeonStarRewardDataMgr.GetCount())
            {
                btn_sure.SetActive(false);
                btn_hasget.SetActive(false);
                lb_allget.gameObject.SetActive(true);
            }
            else if (GameData.GetAllDungeonStar() >= data.star)
            {
                btn_sure.SetActive(true);
                btn_hasget.SetActive(false);
                lb_allget.gameObject.SetActive(false);
            }
            else
            {
                btn_sure.SetActive(false);
                btn_hasget.SetActive(true);
                lb_allget.gameObject.SetActive(false);
            }
        }
    }

    void Refresh()
    {
        RemoveAll();
        InitData();
    }

    public void RemoveAll()
    {
        // Unused assets are unloaded only when there were items to destroy.
        if (itemList.Count > 0)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].Destroy();
            }
            itemList.Clear();
            Resources.UnloadUnusedAssets();
        }
    }

    void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    void OnClickGet(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<RewardWindow>.Instance.Open(RewardWindow.DungeonTypes.StarReward, null, string.Empty);
        // The level goes up before Refresh, so the rebuilt window shows the following tier.
        GameData.dungeonData.Cur_StarReward_Lv++;
        Refresh();
        if (SingletonWindow<MapWindow>.Instance != null && SingletonWindow<MapWindow>.Instance.IsOpened)
        {
            SingletonWindow<MapWindow>.Instance.RefleshStarReward();
        }
    }
}

/// <summary>
/// Displays one reward entry by filling a cloned item object from the item config or, failing that,
/// the player config.
/// </summary>
public class StarRewardItem
{
    public GameObject mGO;
    private UISprite icon;
    private UILabel lbName;
    private UILabel lbNum;
    private ItemData m_data;
    private UITexture itemBG;
    private UISprite petInfor;

    public StarRewardItem(GameObject go, ItemData data)
    {
        mGO = go;
        m_data = data;
        icon = mGO.transform.Find("icon").GetComponent<UISprite>();
        lbName = mGO.transform.Find("name").GetComponent<UILabel>();
        lbNum = mGO.transform.Find("num").GetComponent<UILabel>();
        itemBG = mGO.transform.Find("ItemBG").GetComponent<UITexture>();
        petInfor = mGO.transform.Find("PetInfor").GetComponent<UISprite>();

        Init();
    }

    private void Init()
    {
        // Both overlays start hidden, and ItemBG is turned on only for player rewards. An id found
        // in neither config leaves the template's icon and name unchanged.
        itemBG.gameObject.SetActive(false);
        petInfor.gameObject.SetActive(false);
        ConfigItemData _item = ConfigItemDataMgr.Get(m_data.id);
        if (_item != null)
        {
            icon.spriteName = _item.icon;
            lbName.text = _item.name;
        }
        else if (ConfigPlayerDataMgr.IsPlayer(m_data.id))
        {
            ConfigPlayerData _player = ConfigPlayerDataMgr.Get(m_data.id);
            icon.spriteName = _player.icon;
            lbName.text = _player.name;
            itemBG.gameObject.SetActive (true);
        }

        lbNum.text = m_data.num.ToString();
        lbNum.gameObject.SetActive(true);
    }

    public void Destroy()
    {
        Utils.SafeDestroy(ref mGO);
    }
}
