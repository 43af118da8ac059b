/*
 * Runs the end-of-level result screen. Each time the window becomes active, Init takes one of two
 * paths. If item 21006 or 21095 was collected and hasOff is false, it plays a lamp effect, rolls
 * box rewards and hands off to RewardWindow. That window's close handler reopens this one with
 * hasOff true. Otherwise Init computes stars and the bonus-adjusted score and gold, credits gold
 * and saves run stats. It then shows either the first-pass reward panel or the result panel, whose
 * coroutines reveal pass or fail, animate counters, save stars and show the buttons. The shared
 * fields (stars, score, gold, the offered player and its cost) carry values between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton window on the Panel1 layer, loaded from the "LevelResultWindow" bundle. Besides the
/// result flow, it holds a small purchase flow for the player shown on the right-hand tip panel.
/// </summary>
public class LevelResultWindow : SingletonWindow<LevelResultWindow>
{
    private GameObject m_PassPanel;
    private GameObject m_FailPanel;
    private GameObject m_bgPanel;
    private GameObject m_FirstPanel;

    /// <summary>
    /// Panel shown only on the lamp path; Init hides it again on every non-lamp path.
    /// </summary>
    private GameObject m_MagicLampPanel;
    private UITexture m_tx_player;
    private GameObject btn_buy;

    private UILabel lb_goal;
    private UILabel lb_gold;
    private float m_lastTime;
    private float m_advanceTime;
    private float m_tick;
    private int m_tick_2;


    private const float startX = -233f;
    private const float intervalX = 227f;
    private const float TimeMax = 9.9f;
    /// <summary>
    /// Duration in seconds of each counter animation in scoreAni; StartTime runs from 0 up to this
    /// value.
    /// </summary>
    private float RunTime = 0.5f;
    private float diff_Time;

    /// <summary>
    /// Per-objective stars, each 0 or 1. CheckCurrentDungeonStar sets them, and SaveDungeonStarInfo
    /// merges them with stored stars before saving.
    /// </summary>
    private int star_1;
    private int star_2;
    private int star_3;
    /// <summary>
    /// Value the score counter starts from, produced by GetNum from the run's raw score.
    /// </summary>
    private int StartScore;
    private int EndScore;
    /// <summary>
    /// Run coins after the gold bonus percentage; credited to GameData.gold in Init and used as the
    /// target of the gold counter.
    /// </summary>
    private int EndGoldNum;
    /// <summary>
    /// Count of item 21013 plus twice the count of item 21014 for this run; counted up alongside
    /// gold in scoreAni.
    /// </summary>
    private int EndTTQNum;

    /// <summary>
    /// Player id offered by the tip panel. SwtichToResultPanel sets it, and both PurchaseBuy and
    /// SucceedCreatePlayer read it.
    /// </summary>
    public int curBuyPlayerId;
    public int whichClothesId;

    /// <summary>
    /// Static flag set when leaving this window: true for retry and next, false for back. Init also
    /// clears it.
    /// </summary>
    public static bool ReturnToMap;

    /// <summary>
    /// Elapsed animation time shared by both counter loops in scoreAni; the second loop resets it
    /// to 0 before running.
    /// </summary>
    private float StartTime;
    /// <summary>
    /// Cost item id and amount of the offered player, parsed from the tip's "id,num" cost string.
    /// </summary>
    private int curItemId;
    private int curItemNum;
    /// <summary>
    /// Summed bonus percentages from level data, talent and clothes, each floored before adding.
    /// add_point is built the same way for score.
    /// </summary>
    private int add_gold;
    private int add_point;

    private LevelResultBgPanel levelBgPanel;
    private LevelResultPassPanel levelPassPanel;
    private LevelResultFailPanel levelFailPanel;
    private LevelFirstPassPanel levelFirstPanel;

    private GameObject effect;
    private GameObject btn_back;
    private GameObject btn_next;
    private GameObject btn_levelup;
    private GameObject btn_again;
    private GameObject bg;

    /// <summary>
    /// Static, so it keeps its value across closing and reopening. Only OpenOffReward assigns it,
    /// and when true Init skips the lamp path.
    /// </summary>
    private static bool hasOff;
    /// <summary>
    /// Lamp effect instance, created on first use and reused by activating it on later openings.
    /// </summary>
    private GameObject lampEffect;

    /// <summary>
    /// Stars earned this run, 0 to 3; 0 means the level counts as failed throughout this window.
    /// </summary>
    private int curDungeonStar = 0;
    public int CurDungeonStar
    {
        get { return curDungeonStar; }
        set { curDungeonStar = value; }
    }

    public override string Bundle
    {
        get { return "LevelResultWindow"; }
    }

    public LevelResultWindow()
        : base(WindowDef.LayerType.Panel1)
    {

    }

    /// <summary>
    /// Entry used by the reward window's close handler: sets hasOff before opening, so the next
    /// Init goes straight to the result screen.
    /// </summary>
    public void OpenOffReward(bool isOff)
    {
        hasOff = isOff;
        Open();
    }

    /// <summary>
    /// Clears buff audio after the base open, so buff sounds from the run do not continue on the
    /// result screen.
    /// </summary>
    public override void Open()
    {
        base.Open();
        Buff.ClearBuffAudio();
    }

    /// <summary>
    /// Resolves child objects by hierarchy path, wraps the four sub-panels in their controller
    /// classes and binds the bottom buttons and buy button. All four bottom buttons start hidden;
    /// ShowPassOrFail or scoreAni shows the right set later.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        m_PassPanel = Find("AnchorCenter/BG/left/PassPanel");
        m_FailPanel = Find("AnchorCenter/BG/left/FailPanel");
        m_bgPanel = Find("AnchorCenter/BG/left/bg");
        m_FirstPanel = Find("AnchorCenter/Fitst");
        m_MagicLampPanel = Find("AnchorCenter/MagicLampPanel");


        bg = Find("AnchorCenter/BG");

        m_tx_player = Find<UITexture>("AnchorCenter/BG/right/sp_dp/tx_player");

        btn_buy = Find("AnchorCenter/BG/right/sp_dp/btn_buy");
        lb_goal = Find<UILabel>("AnchorCenter/BG/right/sp_dp/sp_paopao/lb_goal/lb_add");
        lb_gold = Find<UILabel>("AnchorCenter/BG/right/sp_dp/sp_paopao/lb_gold/lb_add");

        btn_back = Find("AnchorBottom/btn_back");
        btn_again = Find("AnchorBottom/btn_again");
        btn_levelup = Find("AnchorBottom/btn_levelup");
        btn_next = Find("AnchorBottom/btn_next");

        // The wrappers get the GameObjects found above, so the Find calls must succeed before
        // these constructors run.
        levelFailPanel = new LevelResultFailPanel(m_FailPanel);
        levelPassPanel = new LevelResultPassPanel(m_PassPanel);

        levelBgPanel = new LevelResultBgPanel(m_bgPanel);

        levelFirstPanel = new LevelFirstPassPanel(m_FirstPanel);

        Register("AnchorBottom/btn_again").onClick = _OnClickStartAgain;
        Register("AnchorBottom/btn_back").onClick = _OnClickBack;
        Register("AnchorBottom/btn_levelup").onClick = _OnClickStrong;
        Register("AnchorBottom/btn_next").onClick = _OnClickNext;
        Register(btn_buy).onClick = _OnClickBuyPlayer;

        // Buttons stay hidden until the result sequence finishes, which keeps them from being
        // clicked while counters are still animating.
        btn_back.SetActive(false);
        btn_again.SetActive(false);
        btn_next.SetActive(false);
        btn_levelup.SetActive(false);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    /// <summary>
    /// Init runs on every activation, not only the first, so all result values are recomputed each
    /// time the window is shown.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            // WaitForSeconds uses scaled time, so the coroutines started from Init would stall at
            // a time scale of 0.
            Time.timeScale = 1f;
            Init();
        }
    }

    /// <summary>
    /// Chooses between the lamp path and the result path, then computes and commits the run's
    /// rewards. On the result path, gold is added to GameData and task stats are saved here, before
    /// any animation plays.
    /// </summary>
    public void Init()
    {
        Logger.Debug("hasOff = " + hasOff + " KupaoData.Instance.FindItem(21006) = "
            + Singleton<KupaoData>.Instance.FindItem(21006) + " KupaoData.Instance.FindItem(21095) = " + Singleton<KupaoData>.Instance.FindItem(21095));
        // When hasOff is true, the lamp check is skipped and the else branch below runs the result
        // path directly.
        if (hasOff == false)
        {
            // Either lamp item is enough. The first-reward panel and main background are hidden so
            // only the lamp panel shows.
            if (Singleton<KupaoData>.Instance.FindItem(21006) != null || Singleton<KupaoData>.Instance.FindItem(21095) != null)
            {
                m_MagicLampPanel.SetActive(true);
                levelFirstPanel.ShowFirstReward(false);
                bg.SetActive(false);
                // The effect is loaded once and cached in lampEffect; later openings only
                // reactivate it.
                if (lampEffect == null)
                {
                    Singleton<AssetMgr>.Instance.LoadEffect("ui_shendengtexiao_effect01", (prefab) =>
                    {
                        // The load callback checks that the window singleton still exists before
                        // instantiating under the lamp panel.
                        if (SingletonWindow<LevelResultWindow>.Instance != null)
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
                // After a fixed delay, DisplayEffect moves on to the lamp reward, which closes
                // this window.
                StartCoroutine(DisplayEffect());
            }
            else
            {
                // Stars must be known first, because the first-pass check and the pass/fail report
                // below both read CurDungeonStar.
                CheckCurrentDungeonStar();
                Logger.Debug("CurDungeonStar = " + CurDungeonStar);

                // The three bonus sources are keyed by the current player, its level and its worn
                // clothes; each is floored to an integer percentage.
                var temPlayerLvData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId));
                add_gold = Mathf.FloorToInt(temPlayerLvData.add_gold);
                add_gold += Mathf.FloorToInt(ConfigTalentDataMgr.GetTalentGoldAdd(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId)));
                add_gold += Mathf.FloorToInt(ConfigChangeClothesDataMgr.GetClothesAddGoldById(ConfigChangeClothesDataMgr.Get(GameData.globalData.curPlayerId, GameData.GetPlayerClothes(GameData.globalData.curPlayerId)).id));

                add_point = Mathf.FloorToInt(temPlayerLvData.add_point);
                add_point += Mathf.FloorToInt(ConfigTalentDataMgr.GetTalentScoreAdd(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId)));
                add_point += Mathf.FloorToInt(ConfigChangeClothesDataMgr.GetClothesAddScoreById(ConfigChangeClothesDataMgr.Get(GameData.globalData.curPlayerId, GameData.GetPlayerClothes(GameData.globalData.curPlayerId)).id));

                // GetNum gives one tenth of the largest power of ten not above the score, e.g.
                // 4567 gives 100, so the counter starts near zero.
                StartScore = GetNum(Singleton<KupaoData>.Instance.GetTotalScore(true));
                // Integer arithmetic truncates: a score of 1234 with add_point 15 gives 1234 * 115
                // / 100 = 1419.
                EndScore = Singleton<KupaoData>.Instance.GetTotalScore(true) * (100 + add_point) / 100;

                // Same formula for coins: 80 coins with add_gold 20 gives 80 * 120 / 100 = 96.
                EndGoldNum = Singleton<KupaoData>.Instance.GetTotalCoins(true) * (100 + add_gold) / 100;
                // Both branches add twice the count of item 21014; e.g. 3 of item 21013 and 2 of
                // item 21014 give 3 + 4 = 7.
                EndTTQNum = 0;
                if (Singleton<KupaoData>.Instance.FindItem(21013) != null)
                {
                    EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21013).num;

                    if (Singleton<KupaoData>.Instance.FindItem(21014) != null)
                    {
                        EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21014).num * 2;
                    }
                }
                else
                {
                    if (Singleton<KupaoData>.Instance.FindItem(21014) != null)
                    {
                        EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21014).num * 2;
                    }
                }

                // Gold is committed here, before the screen shows it, so leaving the window early
                // does not lose it.
                GameData.gold += EndGoldNum;

                PluginRequest.Instance.GetItem("2", "金币", EndGoldNum, "关卡中获得");

                // Must run after EndScore is set, since SaveTaskInfo records EndScore.
                SaveTaskInfo();

                // The log line below indexes [0] only after checking that the list is not empty.
                var rewardDatas = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetReward(ConfigDungeonData.RewardType.FirstSuccess);
                if (rewardDatas.Count != 0) Logger.Debug("rewardDatas.id == " + rewardDatas [0].item_id + " rewardDatas.num = " + rewardDatas[0].count);
                // The first-pass panel shows only if the dungeon had no stored stars, this run
                // earned at least one star and a first-success reward exists. In that case the
                // result panel is not opened from here.
                if (GameData.GetDungeonTotalStar(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id) == 0
                    && SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar > 0
                    && rewardDatas.Count != 0)
                {
                    levelFirstPanel.ShowFirstReward(true);
                    bg.SetActive(false);
                }
                else
                {
                    levelFirstPanel.ShowFirstReward(false);
                    SwtichToResultPanel();
                }

                // Zero stars is reported as a failed level; any star counts as completed.
                if (CurDungeonStar == 0)
                {
                    PluginRequest.Instance.FailLevel(MapWindow.curDungeonId.ToString(), "关卡星数不足");
                    SoundManager.PlayAudio("sys_failed");
                }
                else
                {
                    PluginRequest.Instance.CompleteLevel(MapWindow.curDungeonId.ToString());
                    SoundManager.PlayAudio("sys_victory");
                }

                // Clears the flag from any earlier exit, and hides the lamp panel left over from
                // the lamp path.
                ReturnToMap = false;
                m_MagicLampPanel.SetActive(false);
            }
        }
        else
        {
            // Result path entered after the lamp rewards: the same steps as the no-lamp branch
            // above, computing stars, bonuses, score, gold and tickets, then picking the panel and
            // reporting the outcome.
            CheckCurrentDungeonStar();
            Logger.Debug("CurDungeonStar = " + CurDungeonStar);

            var temPlayerLvData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId));

            add_gold = Mathf.FloorToInt(temPlayerLvData.add_gold);
            add_gold += Mathf.FloorToInt(ConfigTalentDataMgr.GetTalentGoldAdd(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId)));
            add_gold += Mathf.FloorToInt(ConfigChangeClothesDataMgr.GetClothesAddGoldById(ConfigChangeClothesDataMgr.Get(GameData.globalData.curPlayerId, GameData.GetPlayerClothes(GameData.globalData.curPlayerId)).id));

            add_point = Mathf.FloorToInt(temPlayerLvData.add_point);
            add_point += Mathf.FloorToInt(ConfigTalentDataMgr.GetTalentScoreAdd(GameData.globalData.curPlayerId, GameData.GetPlayerLevel(GameData.globalData.curPlayerId)));
            add_point += Mathf.FloorToInt(ConfigChangeClothesDataMgr.GetClothesAddScoreById(ConfigChangeClothesDataMgr.Get(GameData.globalData.curPlayerId, GameData.GetPlayerClothes(GameData.globalData.curPlayerId)).id));

            StartScore = GetNum(Singleton<KupaoData>.Instance.GetTotalScore(true));
            EndScore = Singleton<KupaoData>.Instance.GetTotalScore(true) * (100 + add_point) / 100;

            EndGoldNum = Singleton<KupaoData>.Instance.GetTotalCoins(true) * (100 + add_gold) / 100;
            GameData.gold += EndGoldNum;

            EndTTQNum = 0;
            if (Singleton<KupaoData>.Instance.FindItem(21013) != null)
            {
                EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21013).num;

                if (Singleton<KupaoData>.Instance.FindItem(21014) != null)
                {
                    EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21014).num * 2;
                }
            }
            else
            {
                if (Singleton<KupaoData>.Instance.FindItem(21014) != null)
                {
                    EndTTQNum += Singleton<KupaoData>.Instance.FindItem(21014).num * 2;
                }
            }

            PluginRequest.Instance.GetItem("2", "金币", EndGoldNum, "关卡中获得");

            SaveTaskInfo();

            var rewardDatas = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetReward(ConfigDungeonData.RewardType.FirstSuccess);
            if (GameData.GetDungeonTotalStar(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id) == 0
                && SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar > 0
                && rewardDatas.Count != 0)
            {
                levelFirstPanel.ShowFirstReward(true);
                bg.SetActive(false);
            }
            else
            {
                levelFirstPanel.ShowFirstReward(false);
                SwtichToResultPanel();
            }

            if (CurDungeonStar == 0)
            {
                PluginRequest.Instance.FailLevel(MapWindow.curDungeonId.ToString(), "关卡星数不足");
                SoundManager.PlayAudio("sys_failed");
            }
            else
            {
                PluginRequest.Instance.CompleteLevel(MapWindow.curDungeonId.ToString());
                SoundManager.PlayAudio("sys_victory");
            }

            ReturnToMap = false;
            m_MagicLampPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the box sound and waits 3 seconds so the lamp effect can be seen, then hides it and
    /// claims the lamp reward as if the button had been clicked.
    /// </summary>
    private IEnumerator DisplayEffect()
    {
        SoundManager.PlayAudio("sys_box");
        yield return new WaitForSeconds(3f);
        if (lampEffect != null)
        {
            lampEffect.SetActive(false);
        }

        _OnClickMagicLampReward(null);
    }

    /// <summary>
    /// Records item pickups, the bonus-adjusted score and the run counters (perfect starts,
    /// overtakes, QTEs, first-hit versus total distance) into GameData.
    /// </summary>
    private void SaveTaskInfo()
    {
        GameData.PickUpItem(Singleton<KupaoData>.Instance.itemDatas);
        GameData.RefleshTaskScore(EndScore);
        GameData.RefleshPerfectstartTimes(Singleton<KupaoData>.Instance.perfectStartTimes);
        GameData.RefleshOvertakeTimes(Singleton<KupaoData>.Instance.numOvers);
        GameData.RefleshQteTimes(Singleton<KupaoData>.Instance.numQTEs);
        GameData.RefleshRunXHasNotKnock(Singleton<KupaoData>.Instance.firstHitDistance, Singleton<KupaoData>.Instance.GetTotalDistance());
    }

    /// <summary>
    /// Objective 0 gates the rest: stars 2 and 3 count only if star_1 is 1. E.g. objectives 0
    /// failed and 1 and 2 met gives 0 stars; all three met gives 3. This method only ever sets the
    /// fields to 1.
    /// </summary>
    private void CheckCurrentDungeonStar()
    {
        if (Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().CheckObjectiveStatus(0))
        {
            star_1 = 1;
        }

        if (Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().CheckObjectiveStatus(1)
            && star_1 == 1)
        {
            star_2 = 1;
        }

        if (Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().CheckObjectiveStatus(2)
            && star_1 == 1)
        {
            star_3 = 1;
        }

        CurDungeonStar = star_1 + star_2 + star_3;
    }

    /// <summary>
    /// Divides by 10 until one digit is left while multiplying times by 10, then returns times /
    /// 10. Example: 4567 goes to 456, 45, 4 with times 1000, so the result is 100. Any value from
    /// -9 to 9 gives 0.
    /// </summary>
    private int GetNum(int num)
    {
        int times = 1;
        while (num / 10 != 0)
        {
            num /= 10;
            times *= 10;
        }

        return times / 10;
    }

    /// <summary>
    /// Keeps any star already stored as 1 and otherwise takes this run's value, so a replay never
    /// removes stars. Stored (1,0,0) with run (1,1,0) saves (1,1,0). With no stored record, this
    /// run's stars are saved as they are.
    /// </summary>
    private void SaveDungeonStarInfo()
    {
        DungeonSubData dsData = GameData.GetDungeonData(MapWindow.curDungeonId);
        if (dsData != null)
        {
            star_1 = dsData.dung_st1 == 1 ? dsData.dung_st1 : star_1;
            star_2 = dsData.dung_st2 == 1 ? dsData.dung_st2 : star_2;
            star_3 = dsData.dung_st3 == 1 ? dsData.dung_st3 : star_3;
            GameData.SetDungeonStar(MapWindow.curDungeonId, star_1, star_2, star_3);
        }
        else
        {
            GameData.SetDungeonStar(MapWindow.curDungeonId, star_1, star_2, star_3);
        }
    }

    /// <summary>
    /// Closes the window, then picks a box type and rolls one weighted reward per lamp item held.
    /// The results are merged by item id, added to GameData and shown in RewardWindow.
    /// </summary>
    private void _OnClickMagicLampReward(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();

        List<ItemData> magicBoxReward = new List<ItemData>();

        var item21006Count = 0;
        var type = 0;
        Logger.Debug("KupaoData.Instance.FindItem(21006) == " + Singleton<KupaoData>.Instance.FindItem(21006));
        // Item 21006 takes priority: the type comes from distance, revives and score, and its
        // count sets the number of rolls. Otherwise item 21095 gives type 5. With neither item
        // there are 0 rolls and the reward list stays empty.
        if (Singleton<KupaoData>.Instance.FindItem(21006) != null)
        {
            Logger.Debug("KupaoData.Instance.FindItem(21006).id == " + Singleton<KupaoData>.Instance.FindItem(21006).id);
            type = ConfigTreasureboxDataMgr.GetTreasureBoxTypeByCondition((int)Singleton<KupaoData>.Instance.GetTotalDistance(), Singleton<KupaoData>.Instance.numRevives,
                Singleton<KupaoData>.Instance.GetTotalScore(true));
            item21006Count = Singleton<KupaoData>.Instance.FindItem(21006).num;

            // Dungeon 1001000 always uses type 5, whatever the condition lookup returned.
            if (MapWindow.curDungeonId == 1001000)
            {
                type = 5;
            }
        }
        else if (Singleton<KupaoData>.Instance.FindItem(21095) != null)
        {
            type = 5;
            item21006Count = Singleton<KupaoData>.Instance.FindItem(21095).num;
        }
        Logger.Debug("type == " + type);
        // Each roll is reported to PluginRequest separately, even when it merges into an existing
        // entry.
        for (var i = 0; i < item21006Count; i++)
        {
            ConfigTreasureboxRewardData temp = ConfigTreasureboxRewardDataMgr.GetTreasureBoxTypeByWeight(type);
            Logger.Debug("data.id == " + temp.id + " data.item_id == " + temp.item_id + " data.num = " + temp.num);

            // Merging by id: rolls (A,2), (B,1), (A,3) produce the list [(A,5), (B,1)].
            ItemData itemdata = FindItemData(temp.item_id, magicBoxReward);

            if (itemdata != null)
            {
                itemdata.num += temp.num;
            }
            else
            {
                ItemData tempItemData = new ItemData(temp.item_id, temp.num);
                magicBoxReward.Add(tempItemData);
            }

            PluginRequest.Instance.GetItem(temp.item_id.ToString(), ConfigItemDataMgr.Get(temp.item_id).name, temp.num, "神灯奖励");
        }
        
        // Items are granted before the reward window opens, so closing that window does not affect
        // the grant.
        GameData.AddItem(magicBoxReward);

        SingletonWindow<RewardWindow>.Instance.Open(magicBoxReward);

        RewardWindow rewardWdw = SingletonWindow<RewardWindow>.Instance;

        // Reopening with hasOff true makes the next Init skip the lamp path and compute the normal
        // result.
        rewardWdw.AddCloseHandle(() =>
        {
            SingletonWindow<LevelResultWindow>.Instance.OpenOffReward(true);
        });
    }

    /// <summary>
    /// Linear search returning the first entry with the given id, or null when none matches.
    /// </summary>
    public ItemData FindItemData(int itemId, List<ItemData> datas)
    {
        return datas.Find(delegate (ItemData item)
        {
            return item.id == itemId;
        });
    }

    /// <summary>
    /// Retry: closes the window and returns to the main state with ReturnToMap and openWithDetail
    /// set, so the map opens on the current dungeon's detail.
    /// </summary>
    public void _OnClickStartAgain(GameObject go)
    {

        SoundManager.PlayBtnClickSnd();
        Close();
        Logger.Debug("_OnClickStartAgain");
        ReturnToMap = true;
        KupaoResultWindow.ReturnToMain = false;
        MapWindow.openWithDetail = true;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
    }

    /// <summary>
    /// Removes the first id from the "newbieplayermsg" constant list, makes the configured default
    /// player current and then leaves as the back button does.
    /// </summary>
    public void BackAndRemoveNewBiePlayer()
    {
        List<int> newbieplayermsg = ConfigConstantDataMgr.GetInts("newbieplayermsg");
        GameData.RemovePlayer(newbieplayermsg[0]);
        GameData.globalData.curPlayerId = ConfigConstantDataMgr.GetInt("main_default_player_id");

        OnClickBack();
    }

    public void OnClickBack()
    {
        _OnClickBack(null);
    }

    /// <summary>
    /// Back: returns to the main state with both ReturnToMap and openWithDetail false.
    /// </summary>
    public void _OnClickBack(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
        Logger.Debug("_OnClickBack");
        ReturnToMap = false;
        KupaoResultWindow.ReturnToMain = false;
        MapWindow.openWithDetail = false;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
    }

    public void OnClickStrong()
    {
        _OnClickStrong(null);
    }

    /// <summary>
    /// At or above the config max level a message box opens; otherwise the level-up flow starts.
    /// Its result comes back through SucceedLevelupMax.
    /// </summary>
    public void _OnClickStrong(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Logger.Debug("_OnClickStrong");

        var maxLv = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
        if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= maxLv)
        {
            MessageBox.Open("提示", "当前角色已满级", MessageBox.Mode.Ok, null,null,null);
        }
        else
        {
            LevelupWindow.OnMaxlevelup();
        }
    }

    public void OnClickNext()
    {
        _OnClickNext(null);
    }

    /// <summary>
    /// Advances MapWindow.curDungeonId to the configured next dungeon before switching state, so
    /// the map opens that dungeon's detail.
    /// </summary>
    void _OnClickNext(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Logger.Debug("_OnClickNext");
        MapWindow.curDungeonId = ConfigDungeonDataMgr.GetNextDungeonId(MapWindow.curDungeonId);
        ReturnToMap = true;
        KupaoResultWindow.ReturnToMain = false;
        MapWindow.openWithDetail = true;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
    }

    void _OnClickBuyPlayer(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        PurchaseBuy(curBuyPlayerId, curItemId, curItemNum);
    }

    /// <summary>
    /// Buys the offered player. If the player holds enough of the cost item, a confirm box spends
    /// it. If gold or diamonds are short, a bound purchase for the shortfall is offered, or the
    /// matching shop opens. A shortfall in any other cost item does nothing.
    /// </summary>
    private void PurchaseBuy(int _playerId, int costItemId, int costItemNum)
    {
        int num = 0;
        num = GameData.GetItemNum(costItemId);
        ConfigTipsData tipsData;

        // num is read once here and used again inside the confirm callback below.
        if (num < costItemNum)
        {
            if (costItemId == KupaoDefine.ITEM_ID_GOLD)
            {
                // The lookup is keyed by cost item and the missing amount, e.g. cost 500 with 320
                // held looks up 180.
                int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(costItemId, (costItemNum - num));

                ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(purchaseId);
                // The purchase offer needs all three: the current clock inside the bind window, a
                // nonzero purchase id and existing purchase data.
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0
                    && purData != null)
                {
                    var items = "";
                    TextPicture_UILabel.ReplaceItemId(purData.GetFirstItemId(), ref items);

                    tipsData = ConfigTipsDataMgr.Get(10033);

                    // Channel behaviour: Normal prompts and buys on OK; AiBei prompts and also
                    // triggers MainWindow's delayed buy at once; HuaWei buys with no prompt.
                    if (ConfigGiftDefaultDataMgr.sdk_logic == (int)ConfigGiftDefaultDataMgr.SdkChannel.Normal)
                    {
                        // price / 100 is integer division, so 600 shows as 6 and 650 also shows as
                        // 6.
                        MessageBox.Open(tipsData.caption, string.Format(tipsData.content, purData.name, purData.name, purData.GetFirstItemNum(), items).Replace("\\n", "\n"),
                            string.Format("￥ {0}元", purData.price / 100), null, MessageBox.Mode.Ok, (axg) =>
                            {
                                ConfigPurchaseDataMgr.CurPurchaseData = purData;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                                PluginRequest.Instance.Purchase(purData, string.Empty);
                            }, null, null);
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == (int)ConfigGiftDefaultDataMgr.SdkChannel.AiBei)
                    {
                        MessageBox.Open(tipsData.caption, string.Format(tipsData.content, purData.name, purData.name, purData.GetFirstItemNum(), items).Replace("\\n", "\n"),
                            string.Format("￥ {0}元", purData.price / 100), null, MessageBox.Mode.Ok, (axg) =>
                            {
                                ConfigPurchaseDataMgr.CurPurchaseData = purData;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                                PluginRequest.Instance.Purchase(purData, string.Empty);
                            }, null, null);

                        // On AiBei the current purchase data is set without waiting for the
                        // prompt, before MainWindow's delayed buy runs.
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        SingletonWindow<MainWindow>.Instance.DelayClickBuyPlayer();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == (int)ConfigGiftDefaultDataMgr.SdkChannel.HuaWei)
                    {
                        // Sets the purchase action before calling Purchase, so the response can be
                        // routed to the player-buy handling.
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                        PluginRequest.Instance.Purchase(purData, string.Empty);
                    }


                }
                else
                {
                    // No bound purchase is available: tip 10003 opens and, on OK, the gold shop.
                    tipsData = ConfigTipsDataMgr.Get(10003);

                    MessageBox.Open(tipsData.caption, tipsData.content.Replace("\\n", "\n"), MessageBox.Mode.Ok, (arg) =>
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                    },null,null);
                }
            }
            else if (costItemId == KupaoDefine.ITEM_ID_DIAMOND)
            {
                // Diamond shortfall follows the same steps as gold, but falls back to tip 10004
                // and the diamond shop.
                int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(costItemId, (costItemNum - num));

                ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(purchaseId);

                Logger.Debug(ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) + " purchaseId = " + purchaseId + " purData = " + purData);

                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0
                    && purData != null)
                {
                    var items = "";
                    TextPicture_UILabel.ReplaceItemId(purData.GetFirstItemId(), ref items);
                    tipsData = ConfigTipsDataMgr.Get(10033);

                    if (ConfigGiftDefaultDataMgr.sdk_logic == (int)ConfigGiftDefaultDataMgr.SdkChannel.Normal)
                    {
                        MessageBox.Open(tipsData.caption, string.Format(tipsData.content, purData.name, purData.name, purData.GetFirstItemNum(), items).Replace("\\n", "\n"),
                            string.Format("￥ {0}元", purData.price / 100), null, MessageBox.Mode.Ok, (axg) =>
                            {
                                ConfigPurchaseDataMgr.CurPurchaseData = purData;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                                PluginRequest.Instance.Purchase(purData, string.Empty);
                            }, null, null);
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == (int)ConfigGiftDefaultDataMgr.SdkChannel.AiBei)
                    {
                        MessageBox.Open(tipsData.caption, string.Format(tipsData.content, purData.name, purData.name, purData.GetFirstItemNum(), items).Replace("\\n", "\n"),
                            string.Format("￥ {0}元", purData.price / 100), null, MessageBox.Mode.Ok, (axg) =>
                            {
                                ConfigPurchaseDataMgr.CurPurchaseData = purData;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                                PluginRequest.Instance.Purchase(purData, string.Empty);
                            }, null, null);

                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        SingletonWindow<MainWindow>.Instance.DelayClickBuyPlayer();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == (int)ConfigGiftDefaultDataMgr.SdkChannel.HuaWei)
                    {
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                        PluginRequest.Instance.Purchase(purData, string.Empty);
                    }
                }
                else
                {
                    tipsData = ConfigTipsDataMgr.Get(10004);

                    var t2 = tipsData.caption;
                    var c2 = tipsData.content.Replace("\\n", "\n");

                    var m2 = MessageBox.Mode.Ok;

                    MessageBox.Open(t2, c2, m2, (arg) =>
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                    },null,null);
                }
            }
        }
        else
        {
            // Enough held: tip 10008 shows the cost and item icon. All effects happen only in the
            // OK callback.
            var item = "";
            TextPicture_UILabel.ReplaceItemId(costItemId, ref item);
            tipsData = ConfigTipsDataMgr.Get(10008);
            MessageBox.Open(tipsData.caption, string.Format(tipsData.content, costItemNum, item).Replace("\\n", "\n"),
                    ConfigMultilingualDataMgr.Get(19).value, ConfigMultilingualDataMgr.Get(20).value, MessageBox.Mode.OkCancel, (axg) =>
                    {
                        // Sets the new count from num captured above. Level 1 is assigned to the
                        // bought player, then the buy button is hidden.
                        GameData.SetItemNum(costItemId, num - costItemNum);
                        GameData.SetPlayerLevel(_playerId, 1);

                        btn_buy.SetActive(false);

                        ConfigPlayerData temPlayerData = ConfigPlayerDataMgr.Get(_playerId);
                        PluginRequest.Instance.OnEvent("角色购买", "购买" + temPlayerData.name + "成功");

                        if (costItemId == KupaoDefine.ITEM_ID_GOLD)
                        {
                            PluginRequest.Instance.ConsumeItem("2", "金币", costItemNum, "角色购买");
                        }
                        else if (costItemId == KupaoDefine.ITEM_ID_DIAMOND)
                        {
                            PluginRequest.Instance.ConsumeItem("1", "钻石", costItemNum, "角色购买");
                        }

                        // If the bought player appears as a Player-type entry in the login reward
                        // list, Buy_Player_Flag is set; the loop stops at the first match.
                        List<ConfigLoginRewardData> configDatas = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
                        for (int i = 0; i < configDatas.Count; i++)
                        {
                            if (configDatas[i].type == (int)ConfigLoginRewardDataMgr.RewardType.Player && configDatas[i].item_id == _playerId)
                            {
                                GameData.signData.Buy_Player_Flag = 1;
                                break;
                            }
                        }

                    }, null,null);
        }

    }

    /// <summary>
    /// Shows the pass or fail background and, on a pass, the star effect, then waits 0.7 seconds
    /// before revealing the detailed panel.
    /// </summary>
    IEnumerator StartShowBg()
    {
        levelBgPanel.ShowPassOrFail(CurDungeonStar > 0);
        PlayEffect(CurDungeonStar > 0);
        yield return new WaitForSeconds(0.7f);
        ShowPassOrFail();
    }

    /// <summary>
    /// Shows the background, fills the tip panel with a player offer and its cost, then starts the
    /// reveal sequence.
    /// </summary>
    public void SwtichToResultPanel()
    {
        bg.SetActive(true);

        List<ConfigResultPlayerTipData> tempList = ConfigResultPlayerTipDataMgr.GetResultPlayerTipDatasAtLast((int)ConfigDungeonDataMgr.OpenClass.Normal);
        // A random entry from the Normal-class tips is used when any exist; its labels end with a
        // percent sign.
        if (tempList != null && tempList.Count > 0)
        {
            List<ConfigResultPlayerTipData> randomList = ConfigResultPlayerTipDataMgr.RandomSortList<ConfigResultPlayerTipData>(tempList);
            Utils.SetUITexture(m_tx_player, randomList[0].texture, false);
            lb_goal.text = string.Format("+{0}%", randomList[0].GetGoalAdd());
            lb_gold.text = string.Format("+{0}%", randomList[0].GetGoldAdd());

            btn_buy.SetActive(false);

            curBuyPlayerId = randomList[0].item_id;
            // Cost must be "itemId,amount"; int.Parse throws on anything else, and fewer than two
            // parts throws on the index.
            var costArray = randomList[0].cost.Split(',');
            curItemId = int.Parse(costArray[0]);
            curItemNum = int.Parse(costArray[1]);
        }
        else
        {
            // Fallback is tip entry 1, whose labels are shown without a percent sign.
            ConfigResultPlayerTipData defaultData = ConfigResultPlayerTipDataMgr.Get(1);

            Utils.SetUITexture(m_tx_player, defaultData.texture, false);
            lb_goal.text = string.Format("+{0}", defaultData.GetGoalAdd());
            lb_gold.text = string.Format("+{0}", defaultData.GetGoldAdd());

            btn_buy.SetActive(false);

            curBuyPlayerId = defaultData.item_id;
            var costArray = defaultData.cost.Split(',');
            curItemId = int.Parse(costArray[0]);
            curItemNum = int.Parse(costArray[1]);
        }

        // Runs StartShowBg, which ends by calling ShowPassOrFail.
        StartCoroutine(StartShowBg());
    }

    /// <summary>
    /// On a pass, scoreAni runs and shows the buttons when it ends. On a fail, task data and
    /// buttons are shown at once, and a gift bag may open.
    /// </summary>
    public void ShowPassOrFail()
    {
        if (CurDungeonStar > 0)
        {
            m_PassPanel.SetActive(true);
            m_FailPanel.SetActive(false);
            StartCoroutine(scoreAni());
        }
        else
        {
            m_PassPanel.SetActive(false);
            m_FailPanel.SetActive(true);
            // Level-up is offered only while the current player is below its max level.
            levelFailPanel.RefreshTaskData();
            btn_back.SetActive(true);
            btn_again.SetActive(true);
            btn_next.SetActive(false);
            btn_levelup.SetActive(GameData.GetPlayerLevel(GameData.globalData.curPlayerId) < ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId));

            // The default gift list is copied and one entry is picked at random; the gift window
            // opens only if CheckOpen accepts it.
            if (ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Count > 0)
            {
                List<GiftBagWindow.GiftDefaultData> openGifts = new List<GiftBagWindow.GiftDefaultData>();
                for (var i = 0; i < ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Count; i++)
                {
                    openGifts.Add(ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas[i]);
                }
                GiftBagWindow.GiftDefaultData defaultData =
                     ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(openGifts));
                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(defaultData))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open(null);
                }
            }
        }

    }

    /// <summary>
    /// Counts the score up over RunTime, shows the score bonus, then counts gold and tickets the
    /// same way. After that it shows first-pass rewards, saves stars and reveals buttons that
    /// depend on the star count.
    /// </summary>
    IEnumerator scoreAni()
    {
        SoundManager.PlayAudio("sys_gold");
        while (StartTime <= RunTime)
        {
            // Step t adds ceil(t / RunTime * EndScore). With StartScore 100, EndScore 1419 and t
            // 0.25, the label shows 100 + ceil(709.5) = 810.
            int RunScore = StartScore + Mathf.CeilToInt(StartTime / RunTime * (EndScore));

            levelPassPanel.RefreshScore(RunScore.ToString());

            StartTime += 0.01f;

            yield return new WaitForSeconds(0.01f);
        }

        // After the loop the label is set to the exact EndScore, whatever the last step showed.
        levelPassPanel.RefreshScore(EndScore.ToString());
        levelPassPanel.RefreshScoreAddNum(add_point);

        yield return new WaitForSeconds(RunTime + 0.01f);

        StartTime = 0.0f;

        // Gold and tickets run from 0 on the same clock, e.g. EndGoldNum 96 at t 0.25 shows 48.
        while (StartTime <= RunTime)
        {
            int RunGoldNum = 0 + Mathf.CeilToInt(StartTime / RunTime * (EndGoldNum));

            levelPassPanel.RefreshGoldNum(RunGoldNum.ToString());

            int RunTTQNum = 0 + Mathf.CeilToInt(StartTime / RunTime * (EndTTQNum));
            levelPassPanel.RefreshTTQNum(RunTTQNum.ToString());

            StartTime += 0.01f;

            yield return new WaitForSeconds(0.01f);
        }

        levelPassPanel.RefreshGoldNum(EndGoldNum.ToString());
        levelPassPanel.RefreshGoldAddNum(add_gold);

        levelPassPanel.RefreshTTQNum(EndTTQNum.ToString());

        yield return new WaitForSeconds(RunTime + 0.01f);

        // Stars are saved only after the animations, so the first-pass reward refresh runs before
        // the stored stars change.
        RefreshFirstPassReward();

        SaveDungeonStarInfo();
        
        // Fewer than 3 stars shows retry; 3 stars hides retry. Back and next show in both cases.
        if (CurDungeonStar < 3)
        {
            btn_back.SetActive(true);
            btn_again.SetActive(true);
            btn_next.SetActive(true);
            btn_levelup.SetActive(false);
        }
        else if (curDungeonStar == 3)
        {
            btn_back.SetActive(true);
            btn_again.SetActive(false);
            btn_next.SetActive(true);
            btn_levelup.SetActive(false);
        }

        // Starts the GUI guide for this bundle only when a newbie guide is pending and the guide
        // window is not already active.
        if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            GuideWindow.DoGuiGuide(Bundle);
        }

    }



    public void RefreshFirstPassReward()
    {
        levelPassPanel.RefreshFirstPassReward();
    }

    /// <summary>
    /// Only a pass shows anything. The star effect is loaded once under the background panel, and
    /// the star sound plays each time it shows.
    /// </summary>
    public void PlayEffect(bool isShow)
    {
        if (isShow)
        {
            if (effect == null)
            {
                Singleton<AssetMgr>.Instance.LoadEffect("ui_tgxingxing_effect001", (prefab) =>
                {
                    if (SingletonWindow<LevelResultWindow>.Instance != null)
                    {
                        effect = Utils.Instantiate(prefab, m_bgPanel.transform);
                        effect.SetActive(true);

                        SoundManager.PlayAudio("sys_star");
                    }
                }, false);
            }
            else
            {
                effect.SetActive(true);
                SoundManager.PlayAudio("sys_star");
            }
        }
    }

    /// <summary>
    /// Called after a player purchase succeeds. It grants the purchase's first item, spends the
    /// player's cost according to its get_way and creates the player. Granting first means the
    /// deduction reads a count that already includes the purchased amount.
    /// </summary>
    public void SucceedCreatePlayer(ConfigPurchaseData purData)
    {
        ConfigPlayerData temPlayerData = ConfigPlayerDataMgr.Get(curBuyPlayerId);
        GameData.AddItem(purData.GetFirstItemId(), purData.GetFirstItemNum());
        ConfigItemData temItemData = ConfigItemDataMgr.Get(purData.GetFirstItemId());
        if (temItemData != null)
        {
            PluginRequest.Instance.GetItem(purData.GetFirstItemId().ToString(), temItemData.name, purData.GetFirstItemNum(), "充值获得");
        }

        // Diamond and Coin ways use cost[0] as the item id and cost[1] as the amount.
        if (temPlayerData.get_way == (int)ConfigPlayerDataMgr.GetWayType.Diamond || temPlayerData.get_way == (int)ConfigPlayerDataMgr.GetWayType.Coin)
        {
            Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(temPlayerData.cost[0]) + " last num = " + (GameData.GetItemNum(temPlayerData.cost[0]) - temPlayerData.cost[1]));
            GameData.SetItemNum(temPlayerData.cost[0], GameData.GetItemNum(temPlayerData.cost[0]) - temPlayerData.cost[1]);
            if (temPlayerData.cost[0] == KupaoDefine.ITEM_ID_GOLD)
            {
                PluginRequest.Instance.ConsumeItem("2", "金币", temPlayerData.cost[1], "角色购买");
            }
            else if (temPlayerData.cost[0] == KupaoDefine.ITEM_ID_DIAMOND)
            {
                PluginRequest.Instance.ConsumeItem("1", "钻石", temPlayerData.cost[1], "角色购买");
            }
        }
        else if (temPlayerData.get_way != (int)ConfigPlayerDataMgr.GetWayType.Fragment)
        {
            // Any other non-Fragment way uses cost[1] as the item id and cost[2] as the amount.
            Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(temPlayerData.cost[1]) + " last num = " + (GameData.GetItemNum(temPlayerData.cost[1]) - temPlayerData.cost[2]));
            GameData.SetItemNum(temPlayerData.cost[1], GameData.GetItemNum(temPlayerData.cost[1]) - temPlayerData.cost[2]);

            if (temPlayerData.cost[1] == KupaoDefine.ITEM_ID_GOLD)
            {
                PluginRequest.Instance.ConsumeItem("2", "金币", temPlayerData.cost[2], "角色购买");
            }
            else if (temPlayerData.cost[1] == KupaoDefine.ITEM_ID_DIAMOND)
            {
                PluginRequest.Instance.ConsumeItem("1", "钻石", temPlayerData.cost[2], "角色购买");
            }
        }
        else if (temPlayerData.get_way == (int)ConfigPlayerDataMgr.GetWayType.Fragment)
        {
            // Fragment way: cost[0] is the fragment item and cost[2] the currency; the charge is
            // cost[3] * (10 - fragments held). With 7 held and cost[3] 50, that is 50 * 3 = 150.
            Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(temPlayerData.cost[2]) + " last num = " + (GameData.GetItemNum(temPlayerData.cost[2]) - temPlayerData.cost[3] * (10 - GameData.GetItemNum(temPlayerData.cost[0]))));
            GameData.SetItemNum(temPlayerData.cost[2], GameData.GetItemNum(temPlayerData.cost[2]) - temPlayerData.cost[3] * (10 - GameData.GetItemNum(temPlayerData.cost[0])));
            if (temPlayerData.cost[2] == KupaoDefine.ITEM_ID_GOLD)
            {
                PluginRequest.Instance.ConsumeItem("2", "金币", temPlayerData.cost[3] * (10 - GameData.GetItemNum(temPlayerData.cost[0])), "角色购买");
            }
            else if (temPlayerData.cost[2] == KupaoDefine.ITEM_ID_DIAMOND)
            {
                PluginRequest.Instance.ConsumeItem("1", "钻石", temPlayerData.cost[3] * (10 - GameData.GetItemNum(temPlayerData.cost[0])), "角色购买");
            }
        }

        // Fragments are zeroed after the charge, because the charge reads the fragment count.
        if (temPlayerData.get_way == (int)ConfigPlayerDataMgr.GetWayType.Fragment)
        {
            GameData.SetItemNum(temPlayerData.cost[0], 0);
        }

        // Creates the player only after the cost has been deducted, then hides the buy button.
        GameData.SucceedCreatePlayer(curBuyPlayerId);

        btn_buy.SetActive(false);
    }

    /// <summary>
    /// Applies the clothes purchase for curBuyPlayerId and whichClothesId; the purchase data
    /// argument is not read.
    /// </summary>
    public void SucceedAddAndSetClothes(ConfigPurchaseData m_cpd)
    {
        GameData.SucceedAddAndSetClothes(curBuyPlayerId, whichClothesId);
    }

    /// <summary>
    /// Hides the level-up button, and shows the level-up window only when the level actually
    /// changed.
    /// </summary>
    public void SucceedLevelupMax(int playerId, int startLv, int endLv)
    {
        btn_levelup.SetActive(false);

        if (startLv != endLv)
            SingletonWindow<LevelupShowWindow>.Instance.ShowLevelUp(playerId, startLv, endLv);
    }
}
