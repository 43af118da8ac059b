/*
 * Shows the result screen after a run: it credits boosted gold, records the run's statistics,
 * offers a character purchase and counts the score up on the pass panel. Activation resets the
 * time scale and calls Init. If item 21006 was picked up and hasOff is false, Init shows the lamp
 * panel, waits three seconds and rolls treasure rewards; the reward window's close handle then
 * reopens this window with hasOff true. Otherwise Init computes the score and gold, saves
 * statistics and fills the character tip; after a 0.7 s effect delay it shows the counting
 * animation and sets the rank mark. The purchase callbacks act on curBuyPlayerId, which the tip
 * sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class KupaoResultWindow : SingletonWindow<KupaoResultWindow>
{
    /// <summary>
    /// Length of the score and gold count-up in scoreAni, in seconds; StartTime is stepped toward
    /// it by 0.01.
    /// </summary>
    float RunTime = 0.5f;//计数时间

    private float m_lastTime = 0f;
    private float m_advanceTime = 0f;
    private float m_tick = 0f;
    private int m_tick_2 = 0;

    private const float startX = -233;
    private const float intervalX = 227;

    private const float TimeMax = 9.9f;

    private GameObject m_PassPanel;
    private GameObject m_FailPanel;
    private GameObject m_bgPanel;

    private GameObject m_MagicLampPanel;

    private float diff_Time;

    private UITexture m_tx_player;
    private GameObject btn_buy;
    private UILabel lb_goal;
    private UILabel lb_gold;

    /// <summary>
    /// Value the animated score starts from: GetNum of the raw total score, for example 100 for a
    /// raw total of 4000.
    /// </summary>
    private int StartScore;
    /// <summary>
    /// Score after the point bonus; it is saved by SaveTaskInfo and compared against the stored
    /// high score by RefreshRankInfo.
    /// </summary>
    private int EndScore;
    private int EndGoldNum;
    /// <summary>
    /// Count derived from items 21013 and 21014, computed in Init.
    /// </summary>
    private int EndTTQNum;

    /// <summary>
    /// Set to true only by the start-again button, and reset to false each time a result is
    /// computed in Init, so it tells which button left this screen last.
    /// </summary>
    public static bool ReturnToMain = false;

    private int curDungeonStar = 0;
    public int CurDungeonStar
    {
        set { curDungeonStar = value; }
        get { return curDungeonStar; }
    }
    /// <summary>
    /// Elapsed time of the count-up; scoreAni resets it to 0 at the end so the next display starts
    /// from the beginning.
    /// </summary>
    private float StartTime = 0;
    /// <summary>
    /// Character offered by the tip panel, taken from the chosen tip's item_id; the buy and
    /// purchase-success paths all act on this id.
    /// </summary>
    public int curBuyPlayerId;
    /// <summary>
    /// Clothes id passed with curBuyPlayerId to GameData.SucceedAddAndSetClothes.
    /// </summary>
    public int whichClothesId;

    /// <summary>
    /// Cost item and amount for the offered character, parsed from the tip's "id,num" cost string;
    /// item 2 and item 1 take the top-up branches in PurchaseBuy.
    /// </summary>
    private int curItemId;
    private int curItemNum;
    /// <summary>
    /// Percentage bonuses summed from level data, talent and clothes, each floored before adding;
    /// Init sets them and the pass panel shows them.
    /// </summary>
    private int add_gold;
    private int add_point;
    KupaoResultPassPanel kupaoPassPanel;

    /// <summary>
    /// Ribbon effect instance, created once on first load and only re-enabled afterwards.
    /// </summary>
    private GameObject effect;

    public KupaoResultWindow()
        : base(WindowDef.LayerType.Panel1)
    {

    }
    public override string Bundle
    {
        get { return "KupaoResultWindow"; }
    }

    private GameObject btn_back;
    private GameObject btn_levelup;
    private GameObject btn_again;
    private GameObject sp_tanhao;

    private static bool hasOff = false;
    /// <summary>
    /// Entry point for opening the result screen with an explicit lamp flag, instead of calling
    /// Open directly.
    /// </summary>
    public void OpenOffReward(bool isOff)
    {
        // hasOff is static: each run's end opens with false, and the lamp reward's close reopens
        // with true.
        hasOff = isOff;
        Open();
    }

    /// <summary>
    /// Clears buff audio on each open, so sounds from the run don't carry over into the result
    /// screen.
    /// </summary>
    public override void Open()
    {
        base.Open();
        Buff.ClearBuffAudio();
    }

    protected override void OnStart()
    {
        base.OnStart();

        m_PassPanel = Find("AnchorCenter/BG/left/PassPanel");
        m_FailPanel = Find("AnchorCenter/BG/left/FailPanel");
        m_bgPanel = Find("AnchorCenter/BG/left/bg");

        m_MagicLampPanel = Find("AnchorCenter/MagicLampPanel");

        m_tx_player = Find<UITexture>("AnchorCenter/BG/right/sp_dp/tx_player");
        btn_buy = Find("AnchorCenter/BG/right/sp_dp/btn_buy");
        lb_goal = Find<UILabel>("AnchorCenter/BG/right/sp_dp/sp_paopao/lb_goal/lb_add");
        lb_gold = Find<UILabel>("AnchorCenter/BG/right/sp_dp/sp_paopao/lb_gold/lb_add");

        btn_back = Find("AnchorBottom/btn_back");
        btn_again = Find("AnchorBottom/btn_again");
        btn_levelup = Find("AnchorBottom/btn_levelup");
        sp_tanhao = Find("AnchorBottom/btn_levelup/Sprite");

        kupaoPassPanel = new KupaoResultPassPanel(m_PassPanel);

        Register("AnchorBottom/btn_again").onClick = _OnClickStartAgain;
        Register("AnchorBottom/btn_back").onClick = _OnClickBack;
        Register("AnchorBottom/btn_levelup").onClick = _OnClickRank;

        Register(btn_buy).onClick = _OnClickBuyPlayer;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    /// <summary>
    /// The time scale is reset to 1 before Init, so the WaitForSeconds delays in the coroutines run
    /// in real game time even if the run left time scaled.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Time.timeScale = 1f;
            Init();
        }
    }

    /// <summary>
    /// Both branches of the hasOff check compute the same result; only the first one can divert to
    /// the lamp flow instead. On the lamp path, gold isn't credited until the window reopens with
    /// hasOff true.
    /// </summary>
    public void Init()
    {
        if (!hasOff)
        {
            // Item 21006 among the run's collected items starts the lamp flow: the pass and fail
            // panels are hidden and DisplayEffect ends by rolling the rewards.
            if (Singleton<KupaoData>.Instance.FindItem(21006) != null)
            {
                m_MagicLampPanel.SetActive(true);
                m_PassPanel.SetActive(false);
                m_FailPanel.SetActive(false);
                // The lamp effect is loaded once and kept; the load callback checks Instance
                // because the window may be gone by the time the asset arrives.
                if (lampEffect == null)
                {
                    Singleton<AssetMgr>.Instance.LoadEffect("ui_shendengtexiao_effect01", prefab =>
                    {
                        if (KupaoResultWindow.Instance != null)
                        {
                            lampEffect = Utils.Instantiate(prefab, m_MagicLampPanel.transform);
                            lampEffect.SetActive(true);
                        }
                    }, false);
                }
                else
                {
                    lampEffect.SetActive(true);
                }

                StartCoroutine(DisplayEffect());
            }
            else
            {
                // The config lookup uses the current character and its level; the talent and
                // clothes bonuses for the same character are added on top.
                ConfigPlayerLvData data = ConfigPlayerLvDataMgr.GetData(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId));
                add_gold = Mathf.FloorToInt(data.add_gold);
                add_gold += Mathf.FloorToInt(ConfigTalentDataMgr.GetTalentGoldAdd(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId)));
                add_gold += Mathf.FloorToInt(ConfigChangeClothesDataMgr.GetClothesAddGoldById(
                    ConfigChangeClothesDataMgr.Get(GameData.globalData.curPlayerId, GameData.GetPlayerClothes(GameData.globalData.curPlayerId)).id));
                add_point = Mathf.FloorToInt(data.add_point);
                add_point += Mathf.FloorToInt(ConfigTalentDataMgr.GetTalentScoreAdd(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId)));
                add_point += Mathf.FloorToInt(ConfigChangeClothesDataMgr.GetClothesAddScoreById(
                    ConfigChangeClothesDataMgr.Get(GameData.globalData.curPlayerId, GameData.GetPlayerClothes(GameData.globalData.curPlayerId)).id));
                // GetNum gives one tenth of the total's leading power of ten; for a total of 4000
                // it returns 100.
                StartScore = GetNum(Singleton<KupaoData>.Instance.GetTotalScore(true));
                // Integer math truncates. With a raw score of 4000 and add_point 15: 4000 * 115 /
                // 100 = 4600.
                EndScore = Singleton<KupaoData>.Instance.GetTotalScore(true) * (100 + add_point) / 100;//评分计算公式
                // With 250 coins and add_gold 20: 250 * 120 / 100 = 300. That amount is added to
                // GameData.gold on the next line, once per computed result.
                EndGoldNum = Singleton<KupaoData>.Instance.GetTotalCoins(true) * (100 + add_gold) / 100;//金币图标是
                GameData.gold += EndGoldNum;

                //埋点
                PluginRequest.Instance.GetItem("2", ConfigItemDataMgr.Get(2).name, EndGoldNum, "无尽模式获得金币");

                // Each 21013 counts as 1 and each 21014 as 2, doubled again if item 20001 was used
                // at the start. For example, 3 and 2 give 7, or 14 when doubled.
                EndTTQNum = 0;
                if (Singleton<KupaoData>.Instance.FindItem(21013) != null)
                {
                    EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21013).num;
                    if (Singleton<KupaoData>.Instance.FindItem(21014) != null)
                    {
                        EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21014).num * 2;
                    }
                }
                else if (Singleton<KupaoData>.Instance.FindItem(21014) != null)
                {
                    EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21014).num * 2;
                }
                if (ItemShopDataMgr.InfiniteStartUsingItemDict[20001])//是否使用道具——青铜骨
                {
                    EndTTQNum *= 2;
                }

                // Must follow the EndScore calculation, because SaveTaskInfo records the boosted
                // score.
                SaveTaskInfo();

                // The rank mark stays hidden until scoreAni finishes and RefreshRankInfo decides
                // whether to show it.
                sp_tanhao.SetActive(false);

                ReturnToMain = false;

                m_MagicLampPanel.SetActive(false);

                // Fills the character tip and starts the StartShowBg → ShowPassOrFail → scoreAni
                // chain.
                SwtichToResultPanel();
            }
        }
        else
        {
            // Reached when the lamp reward window closes and reopens this window. It repeats the
            // no-lamp calculation, so gold and statistics are applied here for lamp runs.
            ConfigPlayerLvData data = ConfigPlayerLvDataMgr.GetData(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId));
            add_gold = Mathf.FloorToInt(data.add_gold);
            add_gold += Mathf.FloorToInt(ConfigTalentDataMgr.GetTalentGoldAdd(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId)));
            add_gold += Mathf.FloorToInt(ConfigChangeClothesDataMgr.GetClothesAddGoldById(
                ConfigChangeClothesDataMgr.Get(GameData.globalData.curPlayerId, GameData.GetPlayerClothes(GameData.globalData.curPlayerId)).id));
            add_point = Mathf.FloorToInt(data.add_point);
            add_point += Mathf.FloorToInt(ConfigTalentDataMgr.GetTalentScoreAdd(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId)));
            add_point += Mathf.FloorToInt(ConfigChangeClothesDataMgr.GetClothesAddScoreById(
                ConfigChangeClothesDataMgr.Get(GameData.globalData.curPlayerId, GameData.GetPlayerClothes(GameData.globalData.curPlayerId)).id));
            StartScore = GetNum(Singleton<KupaoData>.Instance.GetTotalScore(true));
            EndScore = Singleton<KupaoData>.Instance.GetTotalScore(true) * (100 + add_point) / 100;//评分计算公式
            EndGoldNum = Singleton<KupaoData>.Instance.GetTotalCoins(true) * (100 + add_gold) / 100;//金币图标是
            GameData.gold += EndGoldNum;

            //埋点
            PluginRequest.Instance.GetItem("2", ConfigItemDataMgr.Get(2).name, EndGoldNum, "无尽模式获得金币");

            EndTTQNum = 0;
            if (Singleton<KupaoData>.Instance.FindItem(21013) != null)
            {
                EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21013).num;
                if (Singleton<KupaoData>.Instance.FindItem(21014) != null)
                {
                    EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21014).num * 2;
                }
            }
            else if (Singleton<KupaoData>.Instance.FindItem(21014) != null)
            {
                EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21014).num * 2;
            }
            if (ItemShopDataMgr.InfiniteStartUsingItemDict[20001])//是否使用道具——青铜骨
            {
                EndTTQNum *= 2;
            }

            SaveTaskInfo();

            sp_tanhao.SetActive(false);

            ReturnToMain = false;

            m_MagicLampPanel.SetActive(false);

            SwtichToResultPanel();
        }
    }
        
    /// <summary>
    /// Plays the box sound, waits three seconds, hides the lamp effect if it was created, then
    /// hands over to the reward roll.
    /// </summary>
    private IEnumerator DisplayEffect()
    {
        SoundManager.PlayAudio("sys_box");
        yield return new WaitForSeconds(3);
        if (lampEffect != null)
        {
            lampEffect.SetActive(false);
        }
        _OnClickMagicLampReward();
    }    

    #region save resultData - taskinfo

    /// <summary>
    /// Pushes this run's statistics into GameData: the picked-up items, the boosted score, perfect
    /// starts, overtakes, QTEs, and the first-hit distance with the total distance.
    /// </summary>
    void SaveTaskInfo()
    {
        GameData.PickUpItem(Singleton<KupaoData>.Instance.itemDatas);
        GameData.RefleshInfiniteScore(EndScore);    //得分
        GameData.RefleshPerfectstartTimes(Singleton<KupaoData>.Instance.perfectStartTimes);  //完美起跳
        GameData.RefleshOvertakeTimes(Singleton<KupaoData>.Instance.numOvers);  //超车
        GameData.RefleshQteTimes(Singleton<KupaoData>.Instance.numQTEs);    //QTE
        GameData.RefleshRunXHasNotKnock(Singleton<KupaoData>.Instance.firstHitDistance, Singleton<KupaoData>.Instance.GetTotalDistance());   //跑X米没有碰撞
    }

    #endregion

    /// <summary>
    /// Divides by 10 until one digit is left, multiplying digitNum each time, then returns digitNum
    /// / 10. For 4567 that gives 1000 / 10 = 100; for 45 it gives 1; for any single digit it gives
    /// 0.
    /// </summary>
    int GetNum(int num)
    {
        int digitNum = 1;
        while (num / 10 != 0)
        {
            num /= 10;
            digitNum *= 10;
        }
        return digitNum / 10;
    }

    /// <summary>
    /// Flags ReturnToMain and clears LevelResultWindow.ReturnToMap before changing to
    /// GameState_Main; the back button changes to the same state without setting these flags.
    /// </summary>
    public void _OnClickStartAgain(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
        Logger.Debug("_OnClickStartAgain");//再来一局
        ReturnToMain = true;
        LevelResultWindow.ReturnToMap = false;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
    }
    /// <summary>
    /// Public wrapper so code without a clicked object can trigger the back button's behaviour.
    /// </summary>
    public void OnClickBack()
    {
        _OnClickBack(null);
    }

    /// <summary>
    /// Close handle for the reward window, created on first use and then reused for every later
    /// lamp reward.
    /// </summary>
    private static Utils.VoidHandle le;
    /// <summary>
    /// Closes this window and rolls one weighted reward per lamp item held. The box type comes from
    /// distance, revives and score for 21006, or is 5 for 21095. Duplicate rewards are merged by
    /// item_id: draws of (2,100), (2,50) and (7,1) become 2×150 and 7×1. The rewards are granted
    /// and shown, and closing the reward window reopens this window with hasOff true.
    /// </summary>
    private void _OnClickMagicLampReward()
    {
        Close();

        List<ItemData> items = new List<ItemData>();

        int itemNum = 0;
        int type = 0;
        if (Singleton<KupaoData>.Instance.FindItem(21006) != null)
        {
            // When neither lamp item is present, type stays 0 and itemNum stays 0, so no draws are
            // made and an empty list is granted and shown.
            type = ConfigTreasureboxDataMgr.GetTreasureBoxTypeByCondition((int)Singleton<KupaoData>.Instance.GetTotalDistance(), Singleton<KupaoData>.Instance.numRevives, Singleton<KupaoData>.Instance.GetTotalScore(true));
            itemNum = Singleton<KupaoData>.Instance.FindItem(21006).num;
        }
        else if (Singleton<KupaoData>.Instance.FindItem(21095) != null)
        {
            type = 5;
            itemNum = Singleton<KupaoData>.Instance.FindItem(21095).num;
        }
        Logger.Debug("type == " + type);
        for (int i = 0; i < itemNum; i++)
        {
            ConfigTreasureboxRewardData data = ConfigTreasureboxRewardDataMgr.GetTreasureBoxTypeByWeight(type);
            Logger.Debug("data.id == " + data.id + " data.item_id == " + data.item_id + " data.num = " + data.num);
            ItemData item = FindItemData(data.item_id, items);
            if (item != null)
            {
                item.num += data.num;
            }
            else
            {
                ItemData new_item = new ItemData(data.item_id, data.num);
                items.Add(new_item);
            }
        }

        GameData.AddItem(items);

        SingletonWindow<RewardWindow>.Instance.Open(items);
        //show shendeng result

        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(le ?? 
            (le = () =>
            {
                KupaoResultWindow.Instance.OpenOffReward(true);
            })
        );
    }

    /// <summary>
    /// Linear search by id. It returns null when no entry matches, which the roll loop treats as a
    /// new item.
    /// </summary>
    public ItemData FindItemData(int itemId, List<ItemData> datas)
    {
        return datas.Find(delegate(ItemData item)
                {
                    return item.id == itemId;
                });
    }

    public void _OnClickBack(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
        Logger.Debug("_OnClickBack");//返回主界面
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");

    }

    /// <summary>
    /// Sends the stored high score (updated by RefreshRankInfo) to the server-side rank request.
    /// </summary>
    public void _OnClickRank(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Logger.Debug("_OnClickRank");
        SendAgent.SendScoreReq(GameData.resultData.LastKuapoHighScore);
    }

    void _OnClickBuyPlayer(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        PurchaseBuy(curBuyPlayerId, curItemId, curItemNum);
    }

    /// <summary>
    /// If the player holds fewer than costItemNum, gold (2) and diamonds (1) offer a bound top-up
    /// for the shortfall. This only happens inside the bind time window and when a purchase config
    /// exists; otherwise a tip opens the shop on the matching tab. If the player holds enough, a
    /// confirm box deducts the cost and unlocks the character at level 1.
    /// </summary>
    private void PurchaseBuy(int _playerId, int costItemId, int costItemNum)
    {
        int num = 0;
        num = GameData.GetItemNum(costItemId);
        if (num < costItemNum)
        {
            if (costItemId == 2)  //金币
            {
                // The purchase is looked up for the shortfall only. Holding 3000 of a 5000 cost
                // asks for a bundle bound to 2000.
                int _itemOnlyBind = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(costItemId, costItemNum - num);
                ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(_itemOnlyBind);
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && _itemOnlyBind != 0 && purData != null)
                {
                    string itemstr = string.Empty;
                    TextPicture_UILabel.ReplaceItemId(purData.GetFirstItemId(), ref itemstr);
                    ConfigTipsData config_data_messageBox_00 = ConfigTipsDataMgr.Get(10033);
                    // sdk_logic 0 confirms first; 1 shows the same box and also sets the purchase
                    // and defers to MainWindow.DelayClickBuyPlayer; 2 purchases at once with no
                    // dialog.
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                    {
                        // The price is shown as price / 100 in integer division, so 600 displays
                        // as 6 and 650 also as 6.
                        MessageBox.Open(config_data_messageBox_00.caption, string.Format(config_data_messageBox_00.content, purData.name, purData.name, purData.GetFirstItemNum(), itemstr).Replace("\\n", "\n"), string.Format("￥ {0}元", purData.price / 100), null, MessageBox.Mode.Ok, arr =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = purData;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                            PluginRequest.Instance.Purchase(purData);
                        }, null);
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                    {
                        MessageBox.Open(config_data_messageBox_00.caption, string.Format(config_data_messageBox_00.content, purData.name, purData.name, purData.GetFirstItemNum(), itemstr).Replace("\\n", "\n"), string.Format("￥ {0}元", purData.price / 100),null, MessageBox.Mode.Ok, arr =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = purData;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                            PluginRequest.Instance.Purchase(purData);
                        }, null);
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        SingletonWindow<MainWindow>.Instance.DelayClickBuyPlayer();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                    {
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                        PluginRequest.Instance.Purchase(purData);
                    }
                    
                    
                }
                else
                {
                    ConfigTipsData config_data_messageBox_01 = ConfigTipsDataMgr.Get(10003);
                    string cap00 = config_data_messageBox_01.caption;
                    string con00 = config_data_messageBox_01.content.Replace("\\n", "\n");
                    int mode00 = 1;
                    // The shop-opening handler is cached in the static lf, so every message box
                    // gets the same delegate instance.
                    if (lf == null)
                    {
                        lf = arr => { SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold); };
                    }
                    MessageBox.Open(cap00, con00, (MessageBox.Mode)mode00, lf);
                }
            }
            // A separate if rather than else-if; since costItemId can't be both 2 and 1, at most
            // one of the two branches runs.
            if (costItemId == 1)
            {
                int _itemOnlyBind = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(costItemId, costItemNum - num);
                ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(_itemOnlyBind);
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && _itemOnlyBind != 0 && purData != null)
                {
                    string itemstr = string.Empty;
                    TextPicture_UILabel.ReplaceItemId(purData.GetFirstItemId(), ref itemstr);
                    ConfigTipsData config_data_messageBox_00 = ConfigTipsDataMgr.Get(10033);
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                    {
                        MessageBox.Open(config_data_messageBox_00.caption, string.Format(config_data_messageBox_00.content, purData.name, purData.name, purData.GetFirstItemNum(), itemstr).Replace("\\n", "\n"), string.Format("￥ {0}元", purData.price / 100), null, MessageBox.Mode.Ok, arr =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = purData;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                            PluginRequest.Instance.Purchase(purData);
                        }, null);
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                    {
                        MessageBox.Open(config_data_messageBox_00.caption, string.Format(config_data_messageBox_00.content, purData.name, purData.name, purData.GetFirstItemNum(), itemstr).Replace("\\n", "\n"), string.Format("￥ {0}元", purData.price / 100),null, MessageBox.Mode.Ok, arr =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = purData;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                            PluginRequest.Instance.Purchase(purData);
                        }, null);
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        SingletonWindow<MainWindow>.Instance.DelayClickBuyPlayer();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                    {
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                        PluginRequest.Instance.Purchase(purData);
                    }
                    
                   
                }
                else
                {
                    ConfigTipsData config_data_messageBox_02 = ConfigTipsDataMgr.Get(10004);
                    string cap01 = config_data_messageBox_02.caption;
                    string con01 = config_data_messageBox_02.content.Replace("\\n", "\n");
                    int mode01 = 1;
                    // Cached like lf, but opens the shop on the diamond tab.
                    if (lg == null)
                    {
                        lg = arr => { SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond); };
                    }
                    MessageBox.Open(cap01, con01, (MessageBox.Mode)mode01, lg);
                }
            }
        }
        else
        {
            string costItemIdString = string.Empty;
            TextPicture_UILabel.ReplaceItemId(costItemId, ref costItemIdString);

            ConfigTipsData config_data = ConfigTipsDataMgr.Get(10008);
            MessageBox.Open(config_data.caption, string.Format(config_data.content, costItemNum, costItemIdString).Replace("\\n", "\n"),
                ConfigMultilingualDataMgr.Get(19).value, ConfigMultilingualDataMgr.Get(20).value, MessageBox.Mode.OkCancel, arr =>
                {

                    // Uses num, read before the dialog opened. If the balance changes while the
                    // box is open, the stored value is overwritten with the old balance minus the
                    // cost.
                    GameData.SetItemNum(costItemId, num - costItemNum);

                    // Setting level 1 is what unlocks the character here. The buy button is hidden
                    // so it can't be pressed twice.
                    GameData.SetPlayerLevel(_playerId, 1);
                    btn_buy.SetActive(false);

                    //埋点
                    ConfigPlayerData m_ConfigPlayerData = ConfigPlayerDataMgr.Get(_playerId);
                    PluginRequest.Instance.OnEvent("角色购买", "购买" + m_ConfigPlayerData.name + "成功");
                    if (costItemId == 2)
                    {
                        PluginRequest.Instance.ConsumeItem("2", "金币", costItemNum, "角色购买");
                    }
                    else if (costItemId == 1)
                    {
                        PluginRequest.Instance.ConsumeItem("1", "钻石", costItemNum, "角色购买");
                    }

                    // When a login reward of type 1 names this character, Buy_Player_Flag is set;
                    // the loop stops at the first match.
                    List<ConfigLoginRewardData> _purDatasList = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
                    for (int i = 0; i < _purDatasList.Count; i++)
                    {
                        if (_purDatasList[i].type == 1 && _purDatasList[i].item_id == _playerId)
                        {
                            GameData.signData.Buy_Player_Flag = 1;
                            break;
                        }
                    }
                }
            );
        }
    }

    /// <summary>
    /// Shows the ribbon effect, then waits 0.7 s so it plays before the pass panel and count-up
    /// appear.
    /// </summary>
    IEnumerator StartShowBg()
    {
        PlayEffect(true);
        yield return new WaitForSeconds(0.7f);
        ShowPassOrFail();
    }

    /// <summary>
    /// Picks a random character tip from the configured list and fills the portrait, the bonus
    /// labels and the cost. If the list is empty it falls back to tip 1, whose labels show no
    /// percent sign. A cost such as "2,5000" gives curItemId 2 and curItemNum 5000; a cost without
    /// a comma makes strs[1] throw.
    /// </summary>
    private void SwtichToResultPanel()
    {
        //从剩余数据中随机抽取一个角色Tip ， 只在第一关结果面板提示（只在通关界面提示）
        List<ConfigResultPlayerTipData> resList = ConfigResultPlayerTipDataMgr.GetResultPlayerTipDatasAtLast(1);

        if (resList != null && resList.Count > 0)
        {
            // The list is shuffled and the first entry is taken, which is equivalent to a random
            // pick.
            List<ConfigResultPlayerTipData> resListRandom = ConfigResultPlayerTipDataMgr.RandomSortList(resList);

            Utils.SetUITexture(m_tx_player, resListRandom[0].texture);
            lb_goal.text = string.Format("+{0}%", resListRandom[0].GetGoalAdd());
            lb_gold.text = string.Format("+{0}%", resListRandom[0].GetGoldAdd());
            btn_buy.SetActive(false);
            curBuyPlayerId = resListRandom[0].item_id;

            string[] strs = resListRandom[0].cost.Split(',');

            curItemId = int.Parse(strs[0]);
            curItemNum = int.Parse(strs[1]);
        }
        else
        {
            ConfigResultPlayerTipData data = ConfigResultPlayerTipDataMgr.Get(1);
            Utils.SetUITexture(m_tx_player, data.texture);
            lb_goal.text = string.Format("+{0}", data.GetGoalAdd());
            lb_gold.text = string.Format("+{0}", data.GetGoldAdd());
            btn_buy.SetActive(false);
            curBuyPlayerId = data.item_id;

            string[] strs = data.cost.Split(',');

            curItemId = int.Parse(strs[0]);
            curItemNum = int.Parse(strs[1]);
        }

        StartCoroutine(StartShowBg());
    }

    /// <summary>
    /// Always shows the pass panel, never the fail panel, then starts the count-up. It may also
    /// open a gift bag chosen at random from the level-result defaults if GiftBagWindow.CheckOpen
    /// accepts it.
    /// </summary>
    public void ShowPassOrFail()
    {
        m_PassPanel.SetActive(true);
        m_FailPanel.SetActive(false);

        StartCoroutine(scoreAni());//计时

        if (ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Count > 0)
        {
            // The defaults are copied into a new list before RandomSortList, so the shared config
            // list is passed on as a copy rather than directly.
            List<GiftBagWindow.GiftDefaultData> _list = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Count; ++i)
            {
                _list.Add(ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas[i]);
            }

            GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(_list));

            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open();
            }
        }
    }

    /// <summary>
    /// Steps StartTime by 0.01 every 0.01 s until it passes RunTime, about fifty steps. Each step
    /// shows StartScore plus the elapsed fraction of EndScore. With StartScore 100 and EndScore
    /// 4600, halfway shows 100 + 2300 = 2400. The exact EndScore, gold and bonus values are written
    /// at the end, followed by the rank check.
    /// </summary>
    private IEnumerator scoreAni()
    {
        while (StartTime <= RunTime)
        {
            int RunScore = StartScore + Mathf.CeilToInt(StartTime / RunTime * EndScore);
            kupaoPassPanel.RefreshScore(RunScore.ToString());
            int RunGoldNum = 0 + Mathf.CeilToInt(StartTime / RunTime * EndGoldNum);
            kupaoPassPanel.RefreshGoldNum(RunGoldNum.ToString());
            StartTime += 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
        kupaoPassPanel.RefreshScore(EndScore.ToString());
        kupaoPassPanel.RefreshGoldNum(EndGoldNum.ToString());
        kupaoPassPanel.RefreshAddNum(add_gold, add_point);
        StartTime = 0;

        // Runs after the count-up, so the rank mark appears only once the final score is shown.
        RefreshRankInfo(EndScore);
        kupaoPassPanel.RefreshHighScore();
    }

    /// <summary>
    /// A new best score is stored and shows the mark. If the best stands, the mark still shows when
    /// rank data exists and GameData.BiggerThanLastHighScore holds for the stored score. Otherwise
    /// the mark is hidden.
    /// </summary>
    void RefreshRankInfo(int score)
    {
        if (score > GameData.resultData.LastKuapoHighScore)
        {
            GameData.resultData.LastKuapoHighScore = score;
            sp_tanhao.SetActive(true);
        }
        else if (GameData.GetRankDatas().Count > 0 && GameData.BiggerThanLastHighScore(GameData.resultData.LastKuapoHighScore, GameData.GetRankDatas()))
        {
            sp_tanhao.SetActive(true);
        }
        else
        {
            sp_tanhao.SetActive(false);
        }
    }

    #region add Select Shendeng

    /// <summary>
    /// Lamp effect instance, loaded once and parented to the lamp panel; DisplayEffect hides it
    /// after three seconds.
    /// </summary>
    GameObject lampEffect;
    /// <summary>
    /// Only true is handled: the ribbon is loaded once under the background panel, or re-enabled if
    /// it already exists. False does nothing.
    /// </summary>
    public void PlayEffect(bool isShow)
    {
        if (isShow)
        {
            if (effect == null)
            {
                Singleton<AssetMgr>.Instance.LoadEffect("ui_tgcaidai_effect001", prefab =>
                {
                    if (KupaoResultWindow.Instance != null)
                    {
                        effect = Utils.Instantiate(prefab, m_bgPanel.transform);
                        effect.SetActive(true);
                    }
                }, false);
            }
            else
            {
                effect.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Completes a paid character purchase. It grants the purchase's first item, then deducts the
    /// character's own cost, whose layout in cost depends on get_way. For get_way 1 or 2 the cost
    /// is [item, amount]; for the others except 4 it is [_, item, amount]. For get_way 4 it is
    /// [piece, _, item, price]: cost[3] is charged for each missing piece out of 10, and the pieces
    /// are then zeroed.
    /// </summary>
    public void SucceedCreatePlayer(ConfigPurchaseData purData)
    {
        ConfigPlayerData configPlayerData = ConfigPlayerDataMgr.Get(curBuyPlayerId);

        GameData.AddItem(purData.GetFirstItemId(), purData.GetFirstItemNum());
        ConfigItemData _itemdata = ConfigItemDataMgr.Get(purData.GetFirstItemId());
        if (_itemdata != null)
        {
            PluginRequest.Instance.GetItem(purData.GetFirstItemId().ToString(), _itemdata.name, purData.GetFirstItemNum(), "充值获得");
        }

        if (configPlayerData.get_way == 1 || configPlayerData.get_way == 2)
        {
            Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(configPlayerData.cost[0]) + " last num = " +
                (GameData.GetItemNum(configPlayerData.cost[0]) - configPlayerData.cost[1]));
            GameData.SetItemNum(configPlayerData.cost[0], GameData.GetItemNum(configPlayerData.cost[0]) - configPlayerData.cost[1]);
            if (configPlayerData.cost[0] == 2)
            {
                PluginRequest.Instance.ConsumeItem("2", "金币", configPlayerData.cost[1], "角色购买");
            }
            else if (configPlayerData.cost[0] == 1)
            {
                PluginRequest.Instance.ConsumeItem("1", "钻石", configPlayerData.cost[1], "角色购买");
            }

        }
        else if (configPlayerData.get_way != 4)
        {
            Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(configPlayerData.cost[1]) + " last num = " +
                (GameData.GetItemNum(configPlayerData.cost[1]) - configPlayerData.cost[2]));
            GameData.SetItemNum(configPlayerData.cost[1], GameData.GetItemNum(configPlayerData.cost[1]) - configPlayerData.cost[2]);


            if (configPlayerData.cost[1] == 2)
            {
                PluginRequest.Instance.ConsumeItem("2", "金币", configPlayerData.cost[2], "角色购买");
            }
            else if (configPlayerData.cost[1] == 1)
            {
                PluginRequest.Instance.ConsumeItem("1", "钻石", configPlayerData.cost[2], "角色购买");
            }
        }
        else if (configPlayerData.get_way == 4)
        {
            // Worked case for get_way 4: with cost [A, _, 2, 100] and 7 of item A held, 100 * (10
            // - 7) = 300 gold is deducted.
            Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(configPlayerData.cost[2]) + " last num = " +
                (GameData.GetItemNum(configPlayerData.cost[2]) - configPlayerData.cost[3] * (10 - GameData.GetItemNum(configPlayerData.cost[0]))));
            GameData.SetItemNum(configPlayerData.cost[2],
                GameData.GetItemNum(configPlayerData.cost[2]) - configPlayerData.cost[3] * (10 - GameData.GetItemNum(configPlayerData.cost[0])));

            if (configPlayerData.cost[2] == 2)
            {
                PluginRequest.Instance.ConsumeItem("2", "金币", configPlayerData.cost[3] * GameData.GetItemNum(configPlayerData.cost[0]), "角色购买");
            }
            else if (configPlayerData.cost[2] == 1)
            {
                PluginRequest.Instance.ConsumeItem("1", "钻石", configPlayerData.cost[3] * GameData.GetItemNum(configPlayerData.cost[0]), "角色购买");
            }
        }
        // Runs after the deduction, so the piece count read above is the count before zeroing.
        if (configPlayerData.get_way == 4)
        {
            GameData.SetItemNum(configPlayerData.cost[0], 0);
        }
        GameData.SucceedCreatePlayer(curBuyPlayerId);
        btn_buy.SetActive(false);
    }

    /// <summary>
    /// Applies the clothes using the stored curBuyPlayerId and whichClothesId.
    /// </summary>
    public void SucceedAddAndSetClothes(ConfigPurchaseData m_cpd)
    {
        GameData.SucceedAddAndSetClothes(curBuyPlayerId, whichClothesId);
    }

    /// <summary>
    /// Hides the level-up button and shows the level-up window only when the level actually
    /// changed.
    /// </summary>
    public void SucceedLevelupMax(int playerId, int startLv, int endLv)
    {
        btn_levelup.SetActive(false);
        if (startLv != endLv)
        {
            SingletonWindow<LevelupShowWindow>.Instance.ShowLevelUp(playerId, startLv, endLv);        
        }
    }
    #endregion

    #region MagicLamp
    /// <summary>
    /// Static cache for the shop-opening message box handlers in PurchaseBuy, shared by every
    /// instance and open of this window.
    /// </summary>
    private static System.Action<Array> lf, lg;
    #endregion
}
