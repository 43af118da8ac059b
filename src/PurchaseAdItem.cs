/*
 * Renders one ad row holding up to two purchase offers, FirstData and SecondData, taken from a
 * PurchaseAdData, and handles their buy buttons. SetData stores the config and calls Refresh.
 * Refresh fills names, descriptions, price text, up to four gift icons and the buy or sold-out
 * button for each offer, and hides the second panel when SecondData is null. Start binds the two
 * buy buttons to OnClickBuyFirst and OnClickBuySecond. Each handler either charges diamonds
 * locally, records the purchase in GameData and calls Refresh again, or hands the offer to
 * PluginRequest for a platform purchase. Refresh and both click handlers read m_cpd, so SetData
 * must run before either is used.
 */
using UnityEngine;
using System;

/// <summary>
/// 赠品 单个item脚本
/// </summary>
public class PurchaseAdItem : MonoBehaviour
{
    /// <summary>
    /// Offer pair shown by this row, set only through SetData. Refresh and both click handlers
    /// dereference it without a null check, so it must be set first; FirstData is always read,
    /// while SecondData may be null.
    /// </summary>
    private PurchaseAdData m_cpd;
    public GameObject firstItem;
    /// <summary>
    /// Root of the second offer panel; Refresh activates it only when SecondData exists and
    /// deactivates it otherwise.
    /// </summary>
    public GameObject secondItem;   
    /// <summary>
    /// first_bg is shown for offer types 3 and 6 and first_bg2 for every other type; each Refresh
    /// turns exactly one of the two on.
    /// </summary>
    public UISprite first_bg;
    public UISprite first_bg2;
    public UISprite first_icon;
    public UISprite first_iconBg;
    /// <summary>
    /// Activated for any price type other than Rmb and hidden for Rmb prices; the price label is
    /// moved along with it.
    /// </summary>
    public GameObject first_sp;
    public UILabel first_lb_name;
    public UILabel first_lb_price;
    public UILabel first_lb_desc;
    /// <summary>
    /// Label for the undiscounted price, filled only for Rmb prices. It is hidden when price equals
    /// init_price, for non-Rmb prices, and whenever the offer is shown as sold out; Refresh only
    /// ever deactivates it.
    /// </summary>
    public UILabel first_lb_init_price;
    /// <summary>
    /// Refresh hides this label on every call and never sets its text.
    /// </summary>
    public UILabel first_lb_buy_num;
    public GameObject first_btn_sellout;
    public GameObject first_btn_buy;
    /// <summary>
    /// Badge and count used only for offer id 40060203, showing the player's Ticket item count; the
    /// badge is hidden when that count is 0.
    /// </summary>
    public GameObject first_sp_count;
    public UILabel first_lb_num;
    /// <summary>
    /// Parallel slot arrays indexed 0 to 3: gift k shows its icon in first_sprites[k], its count in
    /// first_lb_nums[k], and is toggled through first_objs[k]. Inspector values replace these
    /// initial arrays, so each needs as many entries as gifts shown, up to four; first_objs is
    /// looped over its full length when clearing.
    /// </summary>
    public UISprite[] first_sprites = new UISprite[4];
    public UILabel[] first_lb_nums = new UILabel[4];
    public GameObject[] first_objs = new GameObject[4];
    
    /// <summary>
    /// Same roles as the first_ fields, applied to SecondData.
    /// </summary>
    public UISprite second_bg;
    public UISprite second_bg2;
    public UISprite second_icon;
    public UISprite second_iconBg;
    public GameObject second_sp;
    public UILabel second_lb_name;
    public UILabel second_lb_price;
    public UILabel second_lb_desc;
    public UILabel second_lb_init_price;
    public UILabel second_lb_buy_num;
    public GameObject second_btn_sellout;
    public GameObject second_btn_buy;
    public GameObject second_sp_count;
    public UILabel second_lb_num;
    public UISprite[] second_sprites = new UISprite[4];
    public UILabel[] second_lb_nums = new UILabel[4];
    public GameObject[] second_objs = new GameObject[4];

    
    
    /// <summary>
    /// Callbacks passed to MessageBox.Open with the refusal notices in the click handlers; being
    /// static, they are shared by every instance of this row.
    /// </summary>
    static System.Action<System.Array> ma;
    static System.Action<System.Array> mc;
    

    private bool Is_CanBuy = true;
    /// <summary>
    /// Binds the buy buttons when Unity runs Start for this component. Assigning onClick replaces
    /// any handler already on those listeners, so each button calls only its own offer's handler;
    /// the second button is bound even when its panel is hidden.
    /// </summary>
    void Start()
    {
        UIEventListener.Get(first_btn_buy).onClick = OnClickBuyFirst;
        UIEventListener.Get(second_btn_buy).onClick = OnClickBuySecond;
    }

    /// <summary>
    /// Keeps only data.config and reads nothing else from data; calling it again swaps the offers
    /// and redraws at once through Refresh.
    /// </summary>
    public void SetData(PurchaseAdItemData data)
    {
        m_cpd = data.config; 
        Refresh();
    }

    /// <summary>
    /// Rebuilds both panels from m_cpd and live GameData, and is also called after a diamond
    /// purchase to flip a button to sold out. For each offer the steps run in a fixed order: text,
    /// price, background and gifts, quota state, then id-specific overrides. The overrides only
    /// ever switch to sold out, so moving them before the quota block would let the quota block
    /// turn buy back on.
    /// </summary>
    public void Refresh()
    {
        //首
        first_icon.spriteName = m_cpd.FirstData.icon;
        // Config text stores line breaks as a backslash followed by n; they are turned into real
        // newlines before display.
        first_lb_desc.text = m_cpd.FirstData.desc.Replace("\\n", "\n");
        first_lb_name.text = m_cpd.FirstData.name;
        first_lb_buy_num.gameObject.SetActive(false);

        
        // Both multilingual strings are fetched once and reused for the second offer: init_type is
        // written before the original price and a colon, and price_type is appended after each Rmb
        // amount.
        ConfigMultilingualData init_type = ConfigMultilingualDataMgr.Get((int)ConfigMultilingualDataMgr.MULTILINGUAL_TYPE.purchase_init_price);
        ConfigMultilingualData price_type = ConfigMultilingualDataMgr.Get((int)ConfigMultilingualDataMgr.MULTILINGUAL_TYPE.buttonpurchase_price);
        // Rmb prices show a ￥ sign, the unit text and the original price; any other price type
        // shows the bare amount next to first_sp and hides the original price.
        if (m_cpd.FirstData.price_type == (int)ConfigPurchaseDataMgr.Price_Type.Rmb)
        {
            first_sp.SetActive(false);
            first_lb_price.transform.localPosition = new Vector3(-1.5f, 2f, 0f);
            // Price is treated as hundredths in three bands; for an integer price, 650 gives ￥6
            // plus unit text (the 50 is dropped), 45 gives ￥0.4 (the last digit is dropped by
            // dividing by 10) and 5 gives ￥0.05.
            if (m_cpd.FirstData.price >= 100)
            {
                //显示元
                first_lb_price.text = string.Format("￥{0}{1}", (m_cpd.FirstData.price / 100), price_type.value);
            }
            else if (m_cpd.FirstData.price >= 10)
            {
                first_lb_price.text = string.Format("￥0.{0}{1}", (m_cpd.FirstData.price / 10), price_type.value);
            }
            else
            {
                first_lb_price.text = string.Format("￥0.0{0}{1}", m_cpd.FirstData.price, price_type.value);
            }

            // Same three-band formatting for init_price, placed after init_type and a colon; for
            // example, init_price 1200 gives init_type, a colon, then 12 and the unit text.
            if (m_cpd.FirstData.init_price >= 100)
            {
                //显示元
                first_lb_init_price.text = string.Format("{0}: {1}{2}", init_type.value, (m_cpd.FirstData.init_price / 100), price_type.value);
            }
            else if (m_cpd.FirstData.init_price >= 10)
            {
                first_lb_init_price.text = string.Format("{0}: 0.{1}{2}", init_type.value, (m_cpd.FirstData.init_price / 10), price_type.value);
            }
            else
            {
                first_lb_init_price.text = string.Format("{0}: 0.0{1}{2}", init_type.value, (m_cpd.FirstData.init_price), price_type.value);
            }
            // When price equals init_price there is no reduction to show, so the original price
            // label is hidden.
            if (m_cpd.FirstData.price == m_cpd.FirstData.init_price)
            {
                first_lb_init_price.gameObject.SetActive(false);
            }

        }
        else
        {
            // The bare amount uses the same bands without ￥ or unit text, so a price of 650 shows
            // as 6; the label sits at x=5 while first_sp is visible and at x=-1.5 for Rmb.
            first_sp.SetActive(true);
            first_lb_init_price.gameObject.SetActive(false);
            first_lb_price.transform.localPosition = new Vector3(5f, 2f, 0f);
            if (m_cpd.FirstData.price >= 100)
            {
                //显示元
                first_lb_price.text = string.Format("{0}",  (m_cpd.FirstData.price / 100));
            }
            else if (m_cpd.FirstData.price >= 10)
            {
                first_lb_price.text = string.Format("0.{0}", (m_cpd.FirstData.price / 10));
            }
            else
            {
                first_lb_price.text = string.Format("0.0{0}", m_cpd.FirstData.price);
            }
        }


        
        // Only offer types 3 and 6 use first_bg and the gift grid; every other type shows
        // first_bg2 and hides all gift slots. In both layouts, desc_flag 1 shows the description.
        if (m_cpd.FirstData.type != 3 && m_cpd.FirstData.type != 6)
        {
            for (int i = 0; i < first_objs.Length; i++)
            {
                first_objs[i].SetActive(false);
            }
            first_bg.gameObject.SetActive(false);
            first_bg2.gameObject.SetActive(true);
            if (m_cpd.FirstData.desc_flag == 1)
            {
                first_lb_desc.gameObject.SetActive(true);
            }
            else
            {
                first_lb_desc.gameObject.SetActive(false);
            }
        }
        else
        {            
            first_bg.gameObject.SetActive(true);
            first_bg2.gameObject.SetActive(false);
            // For types 3 and 6 the description and gift grid are alternatives. With desc_flag 1
            // the description shows and the slots are not touched; otherwise the description is
            // hidden and the slots are rebuilt.
            if (m_cpd.FirstData.desc_flag == 1)
            {
                first_lb_desc.gameObject.SetActive(true);
            }
            else
            {
                first_lb_desc.gameObject.SetActive(false);

                // All slots are cleared first, so a shorter gift list leaves no icons from an
                // earlier Refresh.
                for (int i = 0; i < first_objs.Length; i++)
                {
                    first_objs[i].gameObject.SetActive(false);
                }
                
                if (m_cpd.FirstData.GetGiftItems() != null)
                {
                    // Caps slots at four: a list of 6 fills slots 0 to 3, and a list of 2 fills
                    // slots 0 and 1 and leaves 2 and 3 hidden.
                    int tmpSize = m_cpd.FirstData.GetGiftItems().Count <= 4 ? m_cpd.FirstData.GetGiftItems().Count : 4;
                    for (int k = 0; k < tmpSize; k++)
                    {
                        ConfigPurchaseData.GiftData gift = m_cpd.FirstData.GetGiftItems()[k];

                        // Each gift id is resolved first as an item config and, failing that, as a
                        // player config. A gift matching neither keeps its slot hidden, so the
                        // shown slots can have gaps: gifts A, unknown, B light slots 0 and 2.
                        ConfigItemData item_data = ConfigItemDataMgr.Get(gift.base_id);
                        if (item_data != null)
                        {
                            first_sprites[k].spriteName = item_data.icon;
                            // The count label shows the gift's num as plain text.
                            first_lb_nums[k].text = string.Format("{0}", m_cpd.FirstData.GetGiftItems()[k].num);
                            first_objs[k].gameObject.SetActive(true);
                        }
                        else
                        {
                            ConfigPurchaseData.GiftData gift2 = m_cpd.FirstData.GetGiftItems()[k];
                            ConfigPlayerData config = ConfigPlayerDataMgr.Get(gift2.base_id);
                            if (config != null)
                            {
                                first_sprites[k].spriteName = config.icon;
                                first_lb_nums[k].text = string.Format("{0}", m_cpd.FirstData.GetGiftItems()[k].num);
                                first_objs[k].gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }

        // quota 0 always enables buying, while quota 1 and 2 read the stored PurchaseData for this
        // id. Any other quota value leaves the buttons as they were.
        if (m_cpd.FirstData.quota == 0)//不限购
        {
            first_btn_buy.SetActive(true);
            first_btn_sellout.SetActive(false);
        }
        else if (m_cpd.FirstData.quota == 1) //永久限购
        {
            // A null record means no purchase has been counted, and the decision then falls to the
            // player checks below.
            PurchaseData data = GameData.GetPurchaseDataById(m_cpd.FirstData.id);
            if (data != null)
            {
                Logger.Debug("m_cpd.id == " + m_cpd.FirstData.id + "data.buy_num = " + data.buy_num);
            }
            // Any recorded purchase (buy_num of 1 or more) marks a permanent-limit offer sold out,
            // whatever it contains.
            if (data != null && data.buy_num >= 1) //已买过
            {
                first_btn_buy.SetActive(false);
                first_btn_sellout.SetActive(true);
                first_lb_init_price.gameObject.SetActive(false);
            }
            else if (ConfigPlayerDataMgr.IsPlayer(m_cpd.FirstData.GetFirstItemId())) //第一个道具是不是英雄
            {
                // When the first gift is a player, offer 40060400 stays buyable while at least one
                // player among its gifts has GetPlayerLevel of 0 or below. For example, gifts at
                // levels 2 and 0 keep it buyable; once every player gift is at level 1 or more, it
                // shows sold out.
                if (m_cpd.FirstData.id == 40060400)
                {
                    bool result = false;
                    // Scans every gift, not only the four displayed, and stops at the first player
                    // whose level is 0 or below.
                    for (int l = 0; l < m_cpd.FirstData.GetGiftItems().Count; l++)
                    {
                        ConfigPurchaseData.GiftData gift = m_cpd.FirstData.GetGiftItems()[l];
                        if (ConfigPlayerDataMgr.IsPlayer(gift.base_id))
                        {
                            if (GameData.GetPlayerLevel(m_cpd.FirstData.GetGiftItems()[l].base_id) <= 0)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                    Logger.Debug("result = " + result);
                    if (result)
                    {
                        first_btn_buy.SetActive(true);
                        first_btn_sellout.SetActive(false);
                    }
                    else
                    {
                        first_btn_buy.SetActive(false);
                        first_btn_sellout.SetActive(true);
                        first_lb_init_price.gameObject.SetActive(false);
                    }
                }
                else if (GameData.GetPlayerLevel(m_cpd.FirstData.GetFirstItemId()) >= 1 && m_cpd.FirstData.id != 40060400) //英雄是否已拥有
                {
                    // For other offers whose first gift is a player, a level of 1 or more for that
                    // player shows sold out.
                    first_btn_buy.SetActive(false);
                    first_btn_sellout.SetActive(true);
                    first_lb_init_price.gameObject.SetActive(false);
                }
                else
                {
                    first_btn_buy.SetActive(true);
                    first_btn_sellout.SetActive(false);
                }
            }
            else
            {
                first_btn_buy.SetActive(true);
                first_btn_sellout.SetActive(false);
            }
        }
        else if (m_cpd.FirstData.quota == 2) //每日限购
        {
            PurchaseData data = GameData.GetPurchaseDataById(m_cpd.FirstData.id);
            if (data != null)
            {
                Logger.Debug("m_cpd.id == " + m_cpd.FirstData.id + "data.buy_num = " + data.buy_num
                    + " m_cpd.FirstData.quota_num = " + m_cpd.FirstData.quota_num
                    + " GameMgr.DiffDay(data.buy_timestamp) = " + GameMgr.DiffDay(data.buy_timestamp));
            }
            // Daily limit: the offer is sold out only when the last purchase was today (DiffDay 0)
            // and buy_num has reached quota_num. A purchase on an earlier day never blocks, so
            // quota_num 3 with 3 buys yesterday still shows the buy button.
            if (data != null && (GameMgr.DiffDay(data.buy_timestamp) == 0) && data.buy_num >= m_cpd.FirstData.quota_num)
            {
                first_btn_buy.SetActive(false);
                first_btn_sellout.SetActive(true);
                first_lb_init_price.gameObject.SetActive(false);
            }
            else
            {
                first_btn_buy.SetActive(true);
                first_btn_sellout.SetActive(false);
            }
        }

        // Id-specific overrides run after the quota checks and can only switch an offer to sold
        // out, never back to buy.
        if (m_cpd.FirstData.id == 40060203)
        {
            // The badge is visible only when the Ticket count is nonzero, and the label is filled
            // either way.
            first_sp_count.gameObject.SetActive(GameData.GetItemNum((int)ConfigConstantDataMgr.CurrencyType.Ticket) != 0 ? true : false);
            first_lb_num.text = string.Format("{0}", GameData.GetItemNum((int)ConfigConstantDataMgr.CurrencyType.Ticket));
        }
        else
        {
            first_sp_count.gameObject.SetActive(false);
        }

        if (m_cpd.FirstData.id == 40060305)
        {
            // Offer 40060305 is sold out once player 10005 has level 1 or more, independent of its
            // gift list and quota record.
            if (GameData.GetPlayerLevel(10005) >= 1)
            {
                first_btn_buy.SetActive(false);
                first_btn_sellout.SetActive(true);
                first_lb_init_price.gameObject.SetActive(false);
            }
        }
        else if (m_cpd.FirstData.id == 40060303 || m_cpd.FirstData.id == 40060801) //无限体力周卡
        {
            // Offers 40060303 and 40060801 show sold out while tili_infinite equals
            // PurchaseBuy.Yes.
            if (GameData.globalData.tili_infinite == (int)ConfigConstantDataMgr.PurchaseBuy.Yes)
            {
                first_btn_buy.SetActive(false);
                first_btn_sellout.SetActive(true);
                first_lb_init_price.gameObject.SetActive(false);
            }
        }



        //尾
        if (m_cpd.SecondData != null)
        {
            // The second offer repeats every first-offer step against SecondData and the second_
            // widgets, reusing init_type and price_type; a change to either block needs the same
            // change in the other.
            second_icon.spriteName = m_cpd.SecondData.icon;
            second_lb_desc.text = m_cpd.SecondData.desc.Replace("\\n", "\n");
            second_lb_name.text = m_cpd.SecondData.name;
            second_lb_buy_num.gameObject.SetActive(false);


            if (m_cpd.SecondData.price_type == (int)ConfigPurchaseDataMgr.Price_Type.Rmb)
            {
                second_sp.SetActive(false);
                second_lb_price.transform.localPosition = new Vector3(-1.5f, 2f, 0f);
                if (m_cpd.SecondData.price >= 100)
                {
                    //显示元
                    second_lb_price.text = string.Format("￥{0}{1}", (m_cpd.SecondData.price / 100), price_type.value);
                }
                else if (m_cpd.SecondData.price >= 10)
                {
                    second_lb_price.text = string.Format("￥0.{0}{1}", (m_cpd.SecondData.price / 10), price_type.value);
                }
                else
                {
                    second_lb_price.text = string.Format("￥0.0{0}{1}", m_cpd.SecondData.price, price_type.value);
                }

                if (m_cpd.SecondData.init_price >= 100)
                {
                    //显示元
                    second_lb_init_price.text = string.Format("{0}: {1}{2}", init_type.value, (m_cpd.SecondData.init_price / 100), price_type.value);
                }
                else if (m_cpd.SecondData.init_price >= 10)
                {
                    second_lb_init_price.text = string.Format("{0}: 0.{1}{2}", init_type.value, (m_cpd.SecondData.init_price / 10), price_type.value);
                }
                else
                {
                    second_lb_init_price.text = string.Format("{0}: 0.0{1}{2}", init_type.value, (m_cpd.SecondData.init_price), price_type.value);
                }
                if (m_cpd.SecondData.price == m_cpd.SecondData.init_price)
                {
                    second_lb_init_price.gameObject.SetActive(false);
                }

            }
            else
            {
                second_sp.SetActive(true);
                second_lb_init_price.gameObject.SetActive(false);
                second_lb_price.transform.localPosition = new Vector3(5f, 2f, 0f);
                if (m_cpd.SecondData.price >= 100)
                {
                    //显示元
                    second_lb_price.text = string.Format("{0}", (m_cpd.SecondData.price / 100));
                }
                else if (m_cpd.SecondData.price >= 10)
                {
                    second_lb_price.text = string.Format("0.{0}", (m_cpd.SecondData.price / 10));
                }
                else
                {
                    second_lb_price.text = string.Format("0.0{0}", m_cpd.SecondData.price);
                }
            }

            // The second offer's layout follows the same type 3 or 6 rule and the same desc_flag
            // split.
            if (m_cpd.SecondData.type != 3 && m_cpd.SecondData.type != 6)
            {
                for (int i = 0; i < second_objs.Length; i++)
                {
                    second_objs[i].SetActive(false);
                }
                second_bg.gameObject.SetActive(false);
                second_bg2.gameObject.SetActive(true);
                if (m_cpd.SecondData.desc_flag == 1)
                {
                    second_lb_desc.gameObject.SetActive(true);
                }
                else
                {
                    second_lb_desc.gameObject.SetActive(false);
                }
            }
            else
            {
                second_bg.gameObject.SetActive(true);
                second_bg2.gameObject.SetActive(false);
                if (m_cpd.SecondData.desc_flag == 1)
                {
                    second_lb_desc.gameObject.SetActive(true);
                }
                else
                {
                    second_lb_desc.gameObject.SetActive(false);

                    for (int i = 0; i < second_objs.Length; i++)
                    {
                        second_objs[i].gameObject.SetActive(false);
                    }
                    
                    if (m_cpd.SecondData.GetGiftItems() != null)
                    {
                        // Same four-slot cap as the first offer; extra gifts are not shown.
                        int tmpSize = m_cpd.SecondData.GetGiftItems().Count <= 4 ? m_cpd.SecondData.GetGiftItems().Count : 4;
                        for (int k = 0; k < tmpSize; k++)
                        {
                            ConfigPurchaseData.GiftData gift = m_cpd.SecondData.GetGiftItems()[k];

                            ConfigItemData item_data = ConfigItemDataMgr.Get(gift.base_id);
                            if (item_data != null)
                            {
                                second_sprites[k].spriteName = item_data.icon;
                                second_lb_nums[k].text = string.Format("{0}", m_cpd.SecondData.GetGiftItems()[k].num);
                                second_objs[k].gameObject.SetActive(true);
                            }
                            else
                            {
                                ConfigPurchaseData.GiftData gift2 = m_cpd.SecondData.GetGiftItems()[k];
                                ConfigPlayerData config = ConfigPlayerDataMgr.Get(gift2.base_id);
                                if (config != null)
                                {
                                    second_sprites[k].spriteName = config.icon;
                                    second_lb_nums[k].text = string.Format("{0}", m_cpd.SecondData.GetGiftItems()[k].num);
                                    second_objs[k].gameObject.SetActive(true);
                                }
                            }
                        }
                    }                
                }
            }
            if (m_cpd.SecondData.quota == 0)//不限购
            {
                second_btn_buy.SetActive(true);
                second_btn_sellout.SetActive(false);
            }
            else if (m_cpd.SecondData.quota == 1) //永久限购
            {
                PurchaseData data = GameData.GetPurchaseDataById(m_cpd.SecondData.id);
                if (data != null)
                {
                    Logger.Debug("m_cpd.id == " + m_cpd.SecondData.id + "data.buy_num = " + data.buy_num);
                }
                if (data != null && data.buy_num >= 1) //已买过
                {
                    second_btn_buy.SetActive(false);
                    second_btn_sellout.SetActive(true);
                    second_lb_init_price.gameObject.SetActive(false);
                }
                else if (ConfigPlayerDataMgr.IsPlayer(m_cpd.SecondData.GetFirstItemId())) //第一个道具是不是英雄
                {
                    if (m_cpd.SecondData.id == 40060400)
                    {
                        bool result = false;
                        for (int i = 0; i < m_cpd.SecondData.GetGiftItems().Count; i++)
                        {
                            ConfigPurchaseData.GiftData gift = m_cpd.SecondData.GetGiftItems()[i];
                            if (ConfigPlayerDataMgr.IsPlayer(gift.base_id))
                            {
                                if (GameData.GetPlayerLevel(m_cpd.SecondData.GetGiftItems()[i].base_id) <= 0)
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                        Logger.Debug("result222 = " + result);
                        if (result)
                        {
                            second_btn_buy.SetActive(true);
                            second_btn_sellout.SetActive(false);
                        }
                        else
                        {
                            second_btn_buy.SetActive(false);
                            second_btn_sellout.SetActive(true);
                            second_lb_init_price.gameObject.SetActive(false);
                        }
                    }
                    else if (GameData.GetPlayerLevel(m_cpd.SecondData.GetFirstItemId()) >= 1 && m_cpd.SecondData.id != 40060400) //英雄是否已拥有
                    {
                        second_btn_buy.SetActive(false);
                        second_btn_sellout.SetActive(true);
                        second_lb_init_price.gameObject.SetActive(false);
                    }
                    else
                    {
                        second_btn_buy.SetActive(true);
                        second_btn_sellout.SetActive(false);
                    }
                }
                else
                {
                    second_btn_buy.SetActive(true);
                    second_btn_sellout.SetActive(false);
                }
            }
            else if (m_cpd.SecondData.quota == 2) //每日限购
            {
                PurchaseData data = GameData.GetPurchaseDataById(m_cpd.SecondData.id);
                if (data != null)
                {
                    Logger.Debug("m_cpd.id == " + m_cpd.SecondData.id + "data.buy_num = " + data.buy_num
                        + " m_cpd.SecondData.quota_num = " + m_cpd.SecondData.quota_num
                        + " GameMgr.DiffDay(data.buy_timestamp) = " + GameMgr.DiffDay(data.buy_timestamp));
                }
                // Same daily rule as the first offer: today's buys must reach quota_num before the
                // offer shows sold out.
                if (data != null && (GameMgr.DiffDay(data.buy_timestamp) == 0) && data.buy_num >= m_cpd.SecondData.quota_num)
                {
                    second_btn_buy.SetActive(false);
                    second_btn_sellout.SetActive(true);
                    second_lb_init_price.gameObject.SetActive(false);
                }
                else
                {
                    second_btn_buy.SetActive(true);
                    second_btn_sellout.SetActive(false);
                }
            }

            if (m_cpd.SecondData.id == 40060203)
            {
                // Same Ticket badge rule as the first offer, keyed on SecondData's id.
                second_sp_count.gameObject.SetActive(GameData.GetItemNum((int)ConfigConstantDataMgr.CurrencyType.Ticket) != 0 ? true : false);
                second_lb_num.text = string.Format("{0}", GameData.GetItemNum((int)ConfigConstantDataMgr.CurrencyType.Ticket));
            }
            else
            {
                second_sp_count.gameObject.SetActive(false);
            }

            if (m_cpd.SecondData.id == 40060305)
            {
                if (GameData.GetPlayerLevel(10005) >= 1)
                {
                    second_btn_buy.SetActive(false);
                    second_btn_sellout.SetActive(true);
                    second_lb_init_price.gameObject.SetActive(false);
                }
            }
            else if (m_cpd.SecondData.id == 40060303 || m_cpd.SecondData.id == 40060801) //无限体力周卡
            {
                if (GameData.globalData.tili_infinite == (int)ConfigConstantDataMgr.PurchaseBuy.Yes)
                {
                    second_btn_buy.SetActive(false);
                    second_btn_sellout.SetActive(true);
                    second_lb_init_price.gameObject.SetActive(false);
                }
            }
            // The second panel is made visible only after all its widgets are set.
            secondItem.SetActive(true);
        }
        else
        {
            // With no SecondData the panel hides, and none of the second_ widgets is touched.
            secondItem.SetActive(false);
        }
    }

    /// <summary>
    /// Runs when the first buy button is clicked. It sets CurPurchaseData, then refuses two gift
    /// cases through notice boxes, then splits on price type. Diamond offers are charged locally,
    /// and every other type goes through PluginRequest.Purchase.
    /// </summary>
    void OnClickBuyFirst(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // CurPurchaseData is set before any check, so it holds this offer even when a later check
        // refuses the purchase.
        ConfigPurchaseDataMgr.CurPurchaseData = m_cpd.FirstData;
        // The checks read only the first gift, so a non-null gift list is expected to hold at
        // least one entry.
        if (m_cpd.FirstData.GetGiftItems() != null)
        {
            ConfigPurchaseData.GiftData gift = m_cpd.FirstData.GetGiftItems()[0];
            // A first gift with base_id 3 is refused while tili_infinite differs from
            // PurchaseBuy.No, or while tili is at or above the constant tili_quota_num. With a
            // quota of 100, tili 100 is refused and 99 passes.
            if (gift.base_id == 3)
            {
                // The threshold is read from the constants on each click.
                int quotaTile = ConfigConstantDataMgr.GetInt("tili_quota_num");
                if (GameData.globalData.tili_infinite != (int)ConfigConstantDataMgr.PurchaseBuy.No)
                {
                    ConfigMultilingualData value = ConfigMultilingualDataMgr.Get((int)ConfigMultilingualDataMgr.MULTILINGUAL_TYPE.purchase_refuse);
                    MessageBox.Open("提示", value.value, MessageBox.Mode.Ok, ma);
                    return;
                }
                else if (GameData.globalData.tili >= quotaTile)
                {
                    ConfigMultilingualData value = ConfigMultilingualDataMgr.Get((int)ConfigMultilingualDataMgr.MULTILINGUAL_TYPE.purchase_tili_full);
                    MessageBox.Open("提示", value.value, MessageBox.Mode.Ok, ma);
                    return;
                }
            }
        }
        if (m_cpd.FirstData.GetGiftItems() != null)
        {
            ConfigPurchaseData.GiftData gift = m_cpd.FirstData.GetGiftItems()[0];
            // A first gift with base_id 12 is refused once doublegold_infinite is 2, the value the
            // diamond path below writes after that purchase.
            if (gift.base_id == 12 && GameData.globalData.doublegold_infinite == 2)
            {
                ConfigMultilingualData value = ConfigMultilingualDataMgr.Get((int)ConfigMultilingualDataMgr.MULTILINGUAL_TYPE.purchase_doublecoins);
                MessageBox.Open("提示", "已买过永久双倍金币", MessageBox.Mode.Ok, ma);
                return;
            }

        }
        // Diamond prices cost price / 100 diamonds, on the same hundredths scale as the display,
        // so price 5000 costs 50.
        if (m_cpd.FirstData.price_type == (int)ConfigPurchaseDataMgr.Price_Type.Diamond)
        {
                int num = GameData.GetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND);
                ConfigTipsData config = null;
                // When the player is short, the shortfall is looked up in
                // ConfigPurchaseBindInfoDataMgr: price 5000 with 30 diamonds asks for a bound
                // diamond purchase covering 20. This block always ends in return, so no diamonds
                // are spent.
                if (num < m_cpd.FirstData.price / 100)
                {
                    int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND, (m_cpd.FirstData.price / 100 - num));
                    ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
                    Logger.Debug("data = " + data + " purchaseId = " + purchaseId);
                    // The bound offer is used only inside the bind time window and only when a
                    // nonzero id maps to a config; otherwise tip 10004 points the player to the
                    // Diamond shop tab.
                    if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0 && data != null)
                    {
                        config = ConfigTipsDataMgr.Get(10029);
                        ConfigMultilingualData price_type = ConfigMultilingualDataMgr.Get(42);
                        // sdk_logic picks the flow. Value 0 shows tip 10029 and starts the
                        // platform purchase from the box callback; 1 shows the same box and also
                        // passes the bound offer to PurchaseWindow.DelayClickPurchase; 2 starts
                        // the purchase at once with no box. Any other value does nothing before
                        // returning.
                        if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                        {
                            // The tip content receives the bound offer's name twice and its first
                            // item count, and the box also gets price / 100 of the bound offer
                            // formatted into multilingual entry 42.
                            MessageBox.Open(config.caption, string.Format(config.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"), string.Format(price_type.value, data.price / 100),
                                    string.Empty, MessageBox.Mode.Ok,
                                    delegate(System.Array arr)
                                    {
                                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                        PluginRequest.Instance.Purchase(data, string.Empty);
                                    });
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                        {
                            MessageBox.Open(config.caption, string.Format(config.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"), string.Format(price_type.value, data.price / 100),
                                        string.Empty, MessageBox.Mode.Ok,
                                        delegate(System.Array arr)
                                        {
                                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                            PluginRequest.Instance.Purchase(data, string.Empty);
                                        });
                            SingletonWindow<PurchaseWindow>.Instance.curPurchaseData = data;
                            SingletonWindow<PurchaseWindow>.Instance.DelayClickPurchase();
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                        {
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                            PluginRequest.Instance.Purchase(data, string.Empty);
                        }
                    }
                    else
                    {
                        config = ConfigTipsDataMgr.Get(10004);
                        MessageBox.Open(config.caption, config.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel,
                            delegate(System.Array arr)
                            {
                                // The callback switches the tab of an open ShopWindow, or opens
                                // one on the Diamond tab otherwise; when the singleton instance is
                                // null, nothing happens.
                                if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                                {
                                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                                }
                                else if (SingletonWindow<ShopWindow>.Instance != null)
                                {
                                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                                }
                            });
                    }

                    return;
                }

            if (m_cpd.FirstData.GetGiftItems() != null)
            {
                // A first gift with base_id 12 takes a shortcut: diamonds are deducted,
                // doublegold_infinite becomes 2 and the reward window opens, but no PurchaseData
                // is written and ConsumeItem is not called.
                if ( m_cpd.FirstData.GetGiftItems()[0].base_id == 12)
                {
                    GameData.SetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND, GameData.GetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND) - m_cpd.FirstData.price / 100);
                    GameData.globalData.doublegold_infinite = 2;
                    SingletonWindow<RewardWindow>.Instance.Open(3, null);
                    Refresh();
                    return;
                }
            }
            // Purchase counts are kept for limited offers only; PurchaseQuota.Inf skips the
            // record.
            if (m_cpd.FirstData.quota != (int)ConfigPurchaseDataMgr.PurchaseQuota.Inf)
            {
                PurchaseData data = GameData.GetPurchaseDataById(m_cpd.FirstData.id);
                if (data != null)
                {
                    // Same-day buys increment the stored count, while a buy on a new day restarts
                    // it at 1 with the current clock time. A daily offer bought twice yesterday
                    // therefore holds 1 after today's first buy.
                    if (GameMgr.DiffDay(data.buy_timestamp) == 0)
                    {
                        data.buy_num++;
                        GameData.SetPurchaseData(data.purchase_id, data.buy_num);
                    }
                    else
                    {
                        GameData.SetPurchaseData(data.purchase_id, (int)Singleton<Clock>.Instance.seconds, 1);
                    }
                }
                else
                {
                    // The first purchase of this id creates the record with the current time and a
                    // count of 1.
                    GameData.SetPurchaseData(m_cpd.FirstData.id, (int)Singleton<Clock>.Instance.seconds, 1);
                }
            }
            // Diamonds are deducted after the record is written and reported through ConsumeItem
            // with the amount and offer name. Refresh then re-evaluates the quota, so the button
            // can switch to sold out.
            GameData.SetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND, GameData.GetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND) - m_cpd.FirstData.price / 100);
            PluginRequest.Instance.ConsumeItem(((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND).ToString(), "钻石", m_cpd.FirstData.price / 100, "购买" + m_cpd.FirstData.name);
            SingletonWindow<RewardWindow>.Instance.Open(3, null);
            Refresh();
        }
        else
        {
            // Non-diamond offers mark PluginResponse with Action_Purchase before handing the offer
            // to PluginRequest; nothing in GameData changes in this branch.
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
            PluginRequest.Instance.Purchase(m_cpd.FirstData, string.Empty);
        }
    }
    /// <summary>
    /// Same flow as OnClickBuyFirst, applied to SecondData. Here the diamond branch is an if/else,
    /// so diamonds are deducted only when the player holds at least price / 100.
    /// </summary>
    void OnClickBuySecond(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        ConfigPurchaseDataMgr.CurPurchaseData = m_cpd.SecondData;
        if (m_cpd.SecondData.GetGiftItems() != null)
        {
            ConfigPurchaseData.GiftData gift = m_cpd.SecondData.GetGiftItems()[0];
            if (gift.base_id == 3)
            {
                int quotaTile = ConfigConstantDataMgr.GetInt("tili_quota_num");
                if (GameData.globalData.tili_infinite != (int)ConfigConstantDataMgr.PurchaseBuy.No)
                {
                    ConfigMultilingualData value = ConfigMultilingualDataMgr.Get((int)ConfigMultilingualDataMgr.MULTILINGUAL_TYPE.purchase_refuse);
                    MessageBox.Open("提示", value.value, MessageBox.Mode.Ok, mc);
                    return;
                }
                else if (GameData.globalData.tili >= quotaTile)
                {
                    ConfigMultilingualData value = ConfigMultilingualDataMgr.Get((int)ConfigMultilingualDataMgr.MULTILINGUAL_TYPE.purchase_tili_full);
                    MessageBox.Open("提示", value.value, MessageBox.Mode.Ok, ma);
                    return;
                }
            }
        }
        if (m_cpd.SecondData.GetGiftItems() != null)
        {
            ConfigPurchaseData.GiftData gift = m_cpd.SecondData.GetGiftItems()[0];
            if (gift.base_id == 12 && GameData.globalData.doublegold_infinite == 2)
            {
                ConfigMultilingualData value = ConfigMultilingualDataMgr.Get((int)ConfigMultilingualDataMgr.MULTILINGUAL_TYPE.purchase_doublecoins);
                MessageBox.Open("提示", "已买过永久双倍金币", MessageBox.Mode.Ok, ma);
                return;
            }

        }
        if (m_cpd.SecondData.price_type == (int)ConfigPurchaseDataMgr.Price_Type.Diamond)
        {
            int num = GameData.GetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND);
            ConfigTipsData config = null;
            // Short diamonds lead to the same top-up flow as the first offer and return; the else
            // branch holds the local charge.
            if (num < m_cpd.SecondData.price / 100)
            {
                if (m_cpd.SecondData.price_type == (int)ConfigPurchaseDataMgr.Price_Type.Diamond)
                {
                    int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND, (m_cpd.SecondData.price / 100 - num));
                    ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
                    Logger.Debug("data = " + data + " purchaseId = " + purchaseId);
                    if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0 && data != null)
                    {
                        config = ConfigTipsDataMgr.Get(10029);
                        ConfigMultilingualData price_type = ConfigMultilingualDataMgr.Get(42);
                        if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                        {
                            MessageBox.Open(config.caption, string.Format(config.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"), string.Format(price_type.value, data.price / 100),
                                    string.Empty, MessageBox.Mode.Ok,
                                    delegate(System.Array arr)
                                    {
                                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                        PluginRequest.Instance.Purchase(data, string.Empty);
                                    });
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                        {
                            MessageBox.Open(config.caption, string.Format(config.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"), string.Format(price_type.value, data.price / 100),
                                        string.Empty, MessageBox.Mode.Ok,
                                        delegate(System.Array arr)
                                        {
                                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                            PluginRequest.Instance.Purchase(data, string.Empty);
                                        });
                            SingletonWindow<PurchaseWindow>.Instance.curPurchaseData = data;
                            SingletonWindow<PurchaseWindow>.Instance.DelayClickPurchase();
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                        {
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                            PluginRequest.Instance.Purchase(data, string.Empty);
                        }
                    }
                    else
                    {
                        config = ConfigTipsDataMgr.Get(10004);
                        MessageBox.Open(config.caption, config.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel,
                            delegate(System.Array arr)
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
                    }

                    return;
                }
            }
            else
            {


                if (m_cpd.SecondData.GetGiftItems() != null)
                {
                    if (m_cpd.SecondData.GetGiftItems()[0].base_id == 12)
                    {
                        GameData.SetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND, GameData.GetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND) - m_cpd.SecondData.price / 100);
                        GameData.globalData.doublegold_infinite = 2;
                        SingletonWindow<RewardWindow>.Instance.Open(3, null);
                        Refresh();
                        return;
                    }
                }
                // The record update mirrors the first offer: same-day buys add one, and otherwise
                // the count restarts at 1 with the current time.
                if (m_cpd.SecondData.quota != (int)ConfigPurchaseDataMgr.PurchaseQuota.Inf)
                {
                    PurchaseData data = GameData.GetPurchaseDataById(m_cpd.SecondData.id);
                    if (data != null)
                    {
                        if (GameMgr.DiffDay(data.buy_timestamp) == 0)
                        {
                            data.buy_num++;
                            GameData.SetPurchaseData(data.purchase_id, data.buy_num);
                        }
                        else
                        {
                            GameData.SetPurchaseData(data.purchase_id, (int)Singleton<Clock>.Instance.seconds, 1);
                        }
                    }
                    else
                    {
                        GameData.SetPurchaseData(m_cpd.SecondData.id, (int)Singleton<Clock>.Instance.seconds, 1);
                    }
                }
                // The local charge ends as for the first offer: diamonds are deducted and
                // reported, the reward window opens and Refresh redraws both panels.
                GameData.SetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND, GameData.GetItemNum((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND) - m_cpd.SecondData.price / 100);
                PluginRequest.Instance.ConsumeItem(((int)ConfigCurrencyDataMgr.CURRENCY_DATA.DIAMOND).ToString(), "钻石", m_cpd.SecondData.price / 100, "购买" + m_cpd.SecondData.name);
                SingletonWindow<RewardWindow>.Instance.Open(3, null);
                Refresh();
            }

          
        }
        else
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
            PluginRequest.Instance.Purchase(m_cpd.SecondData, string.Empty);
        }
    }

    /// <summary>
    /// Destroys the whole row GameObject, not just this component; Unity removes it at the end of
    /// the current frame.
    /// </summary>
    public void Destory()
    {
        Destroy(this.gameObject);
    }

}
