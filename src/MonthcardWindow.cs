/*
 * Shows the month-card offer from purchase config 40060900 and lets the player buy it or claim its
 * reward. Each time the window becomes active, Refresh fills the labels and shows one of three
 * states (buy, claim, already claimed) based on the flags in GameData.globalData. Buying starts a
 * plugin purchase. ReviveForPurchase marks the card as owned and redraws the window. Claiming
 * records the claim, opens RewardWindow and updates the main window's top-left buttons.
 * PurchaseAdData is a separate holder that pairs two purchase configs.
 */
using UnityEngine;
using static Utils;

public class MonthcardWindow : SingletonWindow<MonthcardWindow>
{
    UILabel lb_init_price;//原价
    UILabel lb_price;//现价

    UISprite sp_title;
    UISprite icon;
    UILabel lb_num;

    UILabel desc;
    UILabel lb_name;

    GameObject btn_buy;
    GameObject btn_get;
    GameObject btn_hasget;

    GameObject price;
    GameObject btn_close;
    GameObject item;
    static VoidHandle ly;
    /// <summary>
    /// The window lives on the Panel2 layer.
    /// </summary>
    public MonthcardWindow()
        : base(WindowDef.LayerType.Panel2)
    {

    }

    public override string Bundle { get { return "MonthcardWindow"; } }

    /// <summary>
    /// The lookup paths must match the MonthcardWindow bundle's hierarchy, and the buttons are
    /// wired here once.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        lb_init_price = Find<UILabel>("AnchorCenter/Panel/price/lb_init_price");
        lb_price = Find<UILabel>("AnchorCenter/Panel/price/lb_price");

        sp_title = Find<UISprite>("AnchorCenter/Panel/Bg/title");
        desc = Find<UILabel>("AnchorCenter/Panel/dec");
        lb_name = Find<UILabel>("AnchorCenter/Panel/name");
        icon = Find<UISprite>("AnchorCenter/Panel/Item/icon");
        lb_num = Find<UILabel>("AnchorCenter/Panel/Item/num");
         
        btn_buy = Find("AnchorCenter/Panel/btn_buy");
        btn_get = Find("AnchorCenter/Panel/btn_get");
        btn_hasget = Find("AnchorCenter/Panel/btn_hasget");

        item = Find("AnchorCenter/Panel/Item");
        price = Find("AnchorCenter/Panel/price");

        btn_close = Find("AnchorCenter/Panel/btn_close");

        Register(btn_buy).onClick = OnBuyMonthCardClick;
        Register(btn_get).onClick = OnGetMonthCardRewardClick;
        Register(btn_close).onClick = OnCloseClick;
    }

    /// <summary>
    /// The display is rebuilt on every activation, so flag changes made while the window was hidden
    /// are shown.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        // If the config entry is missing, nothing is updated and the widgets keep their previous
        // content.
        ConfigPurchaseData m_cpd = ConfigPurchaseDataMgr.Get(40060900);
        if (m_cpd != null)
        {
            ConfigMultilingualData init_price_cmd = ConfigMultilingualDataMgr.Get(60);
            // The prefix comes from multilingual entry 60 and the stored price is divided by 100,
            // so a stored 3000 shows as the prefix followed by 30元.
            lb_init_price.text = string.Format("{0}{1}元", init_price_cmd.value, m_cpd.init_price / 100);
            ConfigMultilingualData price_cmd = ConfigMultilingualDataMgr.Get(59);
            lb_price.text = string.Format("{0}{1}元", price_cmd.value, m_cpd.price / 100);
            desc.text = m_cpd.desc;
            lb_name.text = m_cpd.name;
            // The reward preview shows only the purchase's first item icon and count.
            icon.spriteName = ConfigItemDataMgr.Get(m_cpd.GetFirstItemId()).icon;
            lb_num.text = m_cpd.GetFirstItemNum().ToString();
            // If the card is not owned, the price and buy button are shown and the item is hidden.
            if (GameData.globalData.monthcard_flag != 1)
            {
                btn_buy.SetActive(true);
                btn_get.SetActive(false);
                btn_hasget.SetActive(false);
                price.SetActive(true);
                item.SetActive(false);
            }
            else
            {
                // If the card is owned, the reward can be claimed when it has never been claimed
                // or when GameMgr.DiffDay reports a positive day difference from the last claim
                // timestamp.
                if (GameData.globalData.monthcard_reward_flag != 1 || GameMgr.DiffDay(GameData.globalData.monthcard_reward_timestamp) > 0)
                {
                    btn_buy.SetActive(false);
                    btn_get.SetActive(true);
                    btn_hasget.SetActive(false);
                    price.SetActive(false);
                    item.SetActive(true);
                }
                else
                {
                    btn_buy.SetActive(false);
                    btn_get.SetActive(false);
                    btn_hasget.SetActive(true);
                    price.SetActive(false);
                    item.SetActive(true);
                }
            }
        }

    }
    void OnBuyMonthCardClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        ConfigPurchaseData m_cpd = ConfigPurchaseDataMgr.Get(40060900);

        // The purchase action is set on the shared PluginResponse before the request starts.
        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_MonthCardReward;
        PluginRequest.Instance.Purchase(m_cpd, string.Empty);
    }
    void OnCloseClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }
    void OnGetMonthCardRewardClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // The claim flag and timestamp set here are what Refresh checks to show the
        // already-claimed state.
        GameData.globalData.monthcard_reward_flag = 1;
        GameData.globalData.monthcard_reward_timestamp = (int)Clock.Instance.seconds;
        // The current purchase data is set before RewardWindow opens.
        ConfigPurchaseDataMgr.CurPurchaseData = ConfigPurchaseDataMgr.Get(40060900);
        Close();
        SingletonWindow<RewardWindow>.Instance.Open((int)RewardWindow.Type.MonthToken, null, string.Empty);
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(delegate
        {                    
        });
        // The main window's buttons are refreshed only when that window exists and is open.
        if (null != SingletonWindow<MainWindow>.Instance&&SingletonWindow<MainWindow>.Instance.IsOpened)
        {
            SingletonWindow<MainWindow>.Instance.btns_tl.Reflesh();
        }
    }
    public void ReviveForPurchase(ConfigPurchaseData m_cpd)
    {
        // The card is marked as owned before Refresh, so the redraw shows the owned states.
        GameData.globalData.monthcard_flag = 1;
        Refresh();
        if (null != SingletonWindow<MainWindow>.Instance && SingletonWindow<MainWindow>.Instance.IsOpened)
        {
            SingletonWindow<MainWindow>.ms_instance.btns_tl.Reflesh();
        }
    }
}

/// <summary>
/// Immutable pair of purchase configs, exposed only through read-only getters and not null-checked.
/// </summary>
public class PurchaseAdData
{
    private ConfigPurchaseData m_firstData;
    private ConfigPurchaseData m_secondData;
    public PurchaseAdData(ConfigPurchaseData firstData, ConfigPurchaseData secondData)
    {
        m_firstData = firstData;
        m_secondData = secondData;
    }
    public ConfigPurchaseData FirstData
    {
        get { return m_firstData; }
    }
    public ConfigPurchaseData SecondData
    {
        get { return m_secondData; }
    }
}
