/*
 * Binds one shop offer's config record to a panel of NGUI widgets and handles buying it. The
 * constructor looks up the child widgets and hooks the buy button, then renders the price, the
 * currency icon and either the buy or the sold-out button from the config and the player's
 * purchase record. Refresh can be called again to update that state. A buy click routes by price
 * type: PaPa prices spend item 1 from the local balance, or, when the player is short, offer a
 * top-up pack or send the player to the diamond tab; every other price type goes straight to the
 * platform purchase plugin.
 */
using System;
using UnityEngine;

public interface IShopItem
{
    void OnAfterPurchase();
}

/// <summary>
/// A plain class, not a component: it lives as long as its owner and removes its panel only when
/// Destroy is called.
/// </summary>
public class ShopItem
{
    /// <summary>
    /// Public so owners can reach the panel; Destroy passes it by reference to Utils.SafeDestroy.
    /// </summary>
    public GameObject m_panel;
    /// <summary>
    /// The offer's config record, read by every render and purchase step below.
    /// </summary>
    private ConfigPurchaseData m_cpd;
    private UISprite icon;
    private UILabel lb_name;
    private UILabel lb_price;
    private UILabel lb_desc;
    private UILabel lb_init_price;
    private UILabel lb_buy_num;
    private UISprite sp_diamond;
    private GameObject btn_buy;
    private GameObject btn_sellout;

    private bool Is_CanBuy = true; //物品是否可购买

    public ShopItem(GameObject panel, ConfigPurchaseData cpd)
    {
        m_panel = panel;
        m_cpd = cpd;

        // Init must run first, because Refresh writes to the widget fields that Init looks up.
        Init();
        Refresh();
    }

    private void Init()
    {
        // Paths are relative to the panel; the price label and the diamond sprite are children of
        // btn_buy.
        icon = m_panel.Find<UISprite>("Icon");
        lb_price = m_panel.Find<UILabel>("btn_buy/Label");
        lb_name = m_panel.Find<UILabel>("name");
        lb_desc = m_panel.Find<UILabel>("desc");
        lb_init_price = m_panel.Find<UILabel>("price");
        lb_buy_num = m_panel.Find<UILabel>("lb_buy_num");
        sp_diamond = m_panel.Find<UISprite>("btn_buy/sp_diamond");
        btn_buy = m_panel.Find("btn_buy");
        btn_sellout = m_panel.Find("btn_sellout");

        // Plain assignment replaces any earlier click handler on btn_buy, so the last ShopItem
        // built on a panel owns its button.
        UIEventListener.Get(btn_buy).onClick = OnClickBuy;
    }

    public void Refresh()
    {
        icon.spriteName = m_cpd.icon;
        // Resizes the sprite to the native size of the sprite just assigned, so icons of different
        // sizes keep their proportions.
        icon.MakePixelPerfect();
        lb_desc.text = m_cpd.desc;
        lb_name.text = m_cpd.name;

        // The description shows only when desc_flag is exactly 1; any other value hides it.
        lb_desc.gameObject.SetActive(m_cpd.desc_flag == 1);

        // Multilingual entry 25 supplies the original-price prefix used in the RMB branches.
        ConfigMultilingualData cmdPricePref = ConfigMultilingualDataMgr.Get(25);

        ConfigMultilingualData cmdPrice = ConfigMultilingualDataMgr.Get(19);
        // Prices are stored as integers in hundredths of the display unit, and the branches split
        // on 100 and 10 to build the decimal text: price 300 gives "￥3元", 50 gives "￥0.5元", 5
        // gives "￥0.05元".
        if (m_cpd.price_type == (int)ConfigPurchaseDataMgr.PriceType.RMB)
        {
            if (m_cpd.price >= 100)
            {
                lb_price.text = string.Format("￥{0}元", m_cpd.price / 100, cmdPrice.value);
                lb_init_price.text = string.Format("{0}: {1}元", cmdPricePref.value, m_cpd.init_price / 100, cmdPrice.value);
            }
            else if (m_cpd.price >= 10)
            {
                lb_price.text = string.Format("￥0.{0}元", m_cpd.price / 10, cmdPrice.value);
                lb_init_price.text = string.Format("{0}: 0.{1}元", cmdPricePref.value, m_cpd.init_price / 10, cmdPrice.value);
            }
            else
            {
                lb_price.text = string.Format("￥0.0{0}元", m_cpd.price, cmdPrice.value);
                lb_init_price.text = string.Format("{0}: 0.0{1}元", cmdPricePref.value, m_cpd.init_price, cmdPrice.value);
            }

            // RMB prices hide the diamond sprite and move the label left to x = -33; the non-RMB
            // branch uses x = -20 and shows the sprite.
            lb_price.transform.localPosition = new Vector3(-33, 3, 0);
            sp_diamond.gameObject.SetActive(false);
            if (m_cpd.price != m_cpd.init_price)
                lb_init_price.gameObject.SetActive(true);//不等时打开原价展示
            else
                lb_init_price.gameObject.SetActive(false);

        }
        else
        {
            // Same hundredths scaling with no currency text; for example, price 1200 shows "12"
            // next to the diamond icon.
            if (m_cpd.price >= 100)
            {
                lb_price.text = string.Format("{0}", m_cpd.price / 100);
            }
            else if (m_cpd.price >= 10)
            {
                lb_price.text = string.Format("0.{0}", m_cpd.price / 10);
            }
            else
            {
                lb_price.text = string.Format("0.0{0}", m_cpd.price);
            }

            lb_price.transform.localPosition = new Vector3(-20, 3, 0);
            sp_diamond.gameObject.SetActive(true);
            lb_init_price.gameObject.SetActive(false);
        }
        lb_init_price.gameObject.SetActive(false);
        
        // Quota 0 leaves the offer buyable without reading any purchase record.
        if (m_cpd.quota == 0)
        {
            btn_buy.SetActive(true);
            btn_sellout.SetActive(false);
            lb_buy_num.gameObject.SetActive(false);
        }
        else
        {
            // The per-offer purchase record can be null, for example before a first purchase, and
            // each check below tests for that.
            PurchaseData pd = GameData.GetPurchaseDataById(m_cpd.id);

            // Quota 1 is a one-time limit: any recorded purchase turns the offer into sold out.
            if (pd != null && m_cpd.quota == 1 && pd.buy_num >= 1)
            {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            }
            else
            {
                btn_buy.SetActive(true);
                btn_sellout.SetActive(false);
            }
            
            // This check sets the buttons only for quota-2 offers, so the quota-1 sold-out state
            // set just above is kept.
            if (m_cpd.quota == 2 && pd != null
                && GameMgr.DiffDay(pd.buy_timestamp) == 0
                && pd.buy_num >= m_cpd.quota_num)
            {
                // Quota 2 is a daily limit: the offer is sold out only when the last purchase fell
                // on the current day (DiffDay 0) and buy_num has reached quota_num. For example,
                // with quota_num 3, three buys today show sold out, while the same record stamped
                // yesterday re-enables buy.
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            }
            else if (m_cpd.quota == 2)
            {
                btn_buy.SetActive(true);
                btn_sellout.SetActive(false);
            }
        }

        // Runs last, so it overrides whatever the quota branches set: the two TILI_INFINITE offers
        // show sold out once globalData.tili_infinite is 1.
        if (m_cpd.id == (int)eSpecialPurchaseId.TILI_INFINITE || m_cpd.id == (int)eSpecialPurchaseId.TILI_INFINITE_SP)
        {
            if (GameData.globalData.tili_infinite == 1)
            {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            }
        }
    }

    private void OnClickBuy(GameObject go)
    {
        // Assigned before any check, so it stays set even when a branch below returns without
        // buying.
        ConfigPurchaseDataMgr.CurPurchaseData = m_cpd;
        if (m_cpd.GetGiftItems() != null)
        {
            // Offers whose first gift item has base_id 3 are refused while tili_infinite is
            // nonzero, or when tili already meets the tili_quota_num constant. For example, a cap
            // of 100 with tili at 100 shows message 58 and stops.
            if (m_cpd.GetGiftItems()[0].base_id == 3)
            {
                int tili_quota_num = ConfigConstantDataMgr.GetInt("tili_quota_num");
                if (GameData.globalData.tili_infinite != 0)
                {
                    ConfigMultilingualData cmd = ConfigMultilingualDataMgr.Get(57);
                    MessageBox.Open("提示", cmd.value);
                    return;
                }
                if (GameData.globalData.tili >= tili_quota_num)
                {
                    ConfigMultilingualData cmd = ConfigMultilingualDataMgr.Get(58);
                    MessageBox.Open("提示", cmd.value);
                    return;
                }
            }

        }

        // PaPa offers are paid from the local count of item 1, with the price in hundredths, so
        // price 500 costs 5 units.
        if (m_cpd.price_type == (int)ConfigPurchaseDataMgr.PriceType.PaPa)
        {
            int num = GameData.GetItemNum(1);
            if (num < m_cpd.price / 100)
            {
                ConfigTipsData ctip;

                // Asks for a bind purchase sized to the shortfall: price 500 with 3 held asks for
                // 2. Outside the bind time window, a purchase id of 0 or a missing config skips
                // the pack and falls through to the generic tip.
                int purId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, m_cpd.price / 100 - num);
                ConfigPurchaseData tmpcpd = ConfigPurchaseDataMgr.Get(purId);

                Logger.Debug("data = " + tmpcpd + " purchaseId = " + purId);
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds) &&
                    purId != 0 &&
                    tmpcpd != null)
                {
                    ctip = ConfigTipsDataMgr.Get(10029);
                    ConfigMultilingualData cmdBuy = ConfigMultilingualDataMgr.Get(42);

                    // sdk_logic selects how the pack is offered. Value 0 shows a confirm dialog
                    // that starts the platform purchase; 1 shows the same dialog and also hands
                    // the pack to ShopWindow with DelayForPurchase; 2 buys at once with no dialog.
                    // Any other value does nothing.
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                    {
                        MessageBox.Open(ctip.caption, string.Format(ctip.content, tmpcpd.name, tmpcpd.name, tmpcpd.GetFirstItemNum()).Replace("\\n", "\n")
                                        , string.Format(cmdBuy.value, tmpcpd.price / 100),
                                        null,
                                        MessageBox.Mode.Ok,
                                        delegate (Array arr)
                                        {
                                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                            PluginRequest.Instance.Purchase(tmpcpd);
                                        });

                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                    {
                        MessageBox.Open(ctip.caption, string.Format(ctip.content, tmpcpd.name, tmpcpd.name, tmpcpd.GetFirstItemNum()).Replace("\\n", "\n")
                                        , string.Format(cmdBuy.value, tmpcpd.price / 100),
                                        null,
                                        MessageBox.Mode.Ok,
                                        delegate (Array arr)
                                        {
                                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                            PluginRequest.Instance.Purchase(tmpcpd);
                                        });
                        SingletonWindow<ShopWindow>.Instance.curPurchase = tmpcpd;
                        SingletonWindow<ShopWindow>.Instance.DelayForPurchase();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                    {
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                        PluginRequest.Instance.Purchase(tmpcpd);

                    }

                }
                else
                {
                    ctip = ConfigTipsDataMgr.Get(10004);
                    // Without a pack, the OkCancel dialog's callback takes the player to the
                    // diamond tab, switching tabs if the shop is open and opening it otherwise;
                    // the method returns immediately either way.
                    MessageBox.Open(ctip.caption, ctip.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, delegate (Array arr)
                    {
                        if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                        }
                        else if (SingletonWindow<ShopWindow>.Instance != null)
                        {
                            SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                        }
                    });
                    return;
                }
            }
            else
            {
                //直接购买 使用余额
                GameData.SetItemNum(1, GameData.GetItemNum(1) - m_cpd.price / 100);
                // The local balance has already been reduced by price/100; this reports the same
                // spend to the plugin, labelled with the offer name.
                PluginRequest.Instance.ConsumeItem("1", "钻石", m_cpd.price / 100, "购买" + m_cpd.name);
                // The shop closes while the purchase reward window shows, and the close handle
                // registered on that window opens it again.
                SingletonWindow<ShopWindow>.Instance.Close();
                SingletonWindow<RewardWindow>.Instance.Open((int)ConfigLoginRewardDataMgr.RewardType.PURCHASE, null, string.Empty);
                SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
                {
                    SingletonWindow<ShopWindow>.Instance.Open();
                });
            }
        }
        else
        {
            // Every price type other than PaPa skips the balance checks and goes directly to the
            // platform purchase.
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
            PluginRequest.Instance.Purchase(m_cpd);
        }
    }

    public void Destroy()
    {
        Utils.SafeDestroy(ref m_panel);
    }
}
