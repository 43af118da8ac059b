/*
 * Shows a scrollable map of dungeon buttons, lights and enables each one by where its id falls
 * against a min/max range read from GameData, and opens a detail panel for the chosen dungeon that
 * leads into a level. Dungeon ids are built from a node's parent name times 1000 plus its own
 * name, and Reflesh inverts that rule to find the node for an id. Activating the window runs
 * Reflesh, which redraws the nodes, then either animates a newly reached dungeon or opens pending
 * detail, scrolls the map to the node for max and updates the star-reward counter. Starting play
 * passes a recommended-strength check, then a cost check, then a timed state change, with
 * canClickGo and mask_panel holding off repeat clicks meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MapWindow : SingletonWindow<MapWindow>
{
    /// <summary>
    /// Filled by GameData.GetDungeonMinMax at the start of each Reflesh; ids from min to max
    /// inclusive are drawn lit, and max also picks the node to animate and scroll to.
    /// </summary>
    private int max, min;

    /// <summary>
    /// Node for max, set in Reflesh; PlayPassDungeon animates it and then sets it back to null.
    /// </summary>
    private GameObject thePlayPassDungeon;
    private GameObject dungeon;
    private GameObject BtnReturn;
    private UIPanel MapScroll;

    private GameObject LevelDetail;
    private GameObject BtnDetailReturn;
    private GameObject BtnPlay;
    private UILabel LabDetailLevelname;
    private UILabel LabDetailDosth1, LabDetailDosth2, LabDetailDosth3;
    private UISprite LabDetailStar1, LabDetailStar2, LabDetailStar3;
    private UILabel LabDetailTili;
    private UILabel LabTitle1, LabTitle2, LabTitle3, LabRewardFirst;

    private GameObject Reward1, Reward2, Reward3, Reward4;

    private UILabel lb_starNum;

    /// <summary>
    /// Set by OnClickDungeon or IntoNewbiePlay and read by ShowDetail and the level start calls;
    /// being static it keeps its value while the window is closed.
    /// </summary>
    public static int curDungeonId = 0;
    /// <summary>
    /// When true, the next Reflesh, or the pass animation it starts, opens the detail panel for
    /// curDungeonId and resets this to false, so it takes effect once.
    /// </summary>
    public static bool openWithDetail = false;
    /// <summary>
    /// OnPlay clears this when the start sequence begins so OnClickPlay ignores further clicks; the
    /// message box callbacks in OnClickPlay set it back to true.
    /// </summary>
    public bool canClickGo = true;

    private GameObject effect, getplayer;

    public MapWindow() : base(WindowDef.LayerType.Panel2)
    {

    }

    /// <summary>
    /// The same name is also passed to GuideWindow.DoGuiGuide.
    /// </summary>
    public override string Bundle
    {
        get
        {
            return "MapWindow";
        }
    }

    /// <summary>
    /// Looks up the widgets by hierarchy path once, wires click handlers and sets each dungeon
    /// node's fixed look; progress-dependent state is drawn later by Reflesh.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        dungeon = Find("AnchorCenter/MapScroll/Dungeon");
        BtnReturn = Find("AnchorTL/panel/BTN-Return");
        MapScroll = Find<UIPanel>("AnchorCenter/MapScroll");

        LevelDetail = Find("AnchorCenter/LevelDetail");
        BtnDetailReturn = Find("AnchorCenter/LevelDetail/Bg/Btn_return");
        BtnPlay = Find("AnchorCenter/LevelDetail/Bg/BTN-Play");
        LabDetailLevelname = Find<UILabel>("AnchorCenter/LevelDetail/Bg/levelname");
        LabDetailDosth1 = Find<UILabel>("AnchorCenter/LevelDetail/goals/1/dosth");
        LabDetailDosth2 = Find<UILabel>("AnchorCenter/LevelDetail/goals/2/dosth");
        LabDetailDosth3 = Find<UILabel>("AnchorCenter/LevelDetail/goals/3/dosth");
        LabDetailStar1 = Find<UISprite>("AnchorCenter/LevelDetail/goals/1/star");
        LabDetailStar2 = Find<UISprite>("AnchorCenter/LevelDetail/goals/2/star");
        LabDetailStar3 = Find<UISprite>("AnchorCenter/LevelDetail/goals/3/star");
        Reward1 = Find("AnchorCenter/LevelDetail/reward/1");
        Reward2 = Find("AnchorCenter/LevelDetail/reward/2");
        Reward3 = Find("AnchorCenter/LevelDetail/reward/3");
        Reward4 = Find("AnchorCenter/LevelDetail/reward/4");
        LabDetailTili = Find<UILabel>("AnchorCenter/LevelDetail/Bg/tili");
        LabTitle1 = Find<UILabel>("AnchorCenter/LevelDetail/Bg/title1");
        LabTitle2 = Find<UILabel>("AnchorCenter/LevelDetail/Bg/title2");
        LabTitle3 = Find<UILabel>("AnchorCenter/LevelDetail/Bg/title3");
        LabRewardFirst = Find<UILabel>("AnchorCenter/LevelDetail/reward/1/label");

        lb_starNum = Find<UILabel>("AnchorBR/panel/btn_star/Label");

        effect = Find("AnchorCenter/MapScroll/effect");
        effect2 = Find("AnchorCenter/MapScroll/grid/effect2");
        getplayer = Find("AnchorCenter/MapScroll/getplayer");
        mask_panel = Find("AnchorCenter/LevelDetail/Panel");

        Register(BtnReturn).onClick = OnClickReturn;
        Register(BtnDetailReturn).onClick = OnClickDetailReturn;
        Register(BtnPlay).onClick = OnClickPlay;
        Register("AnchorBR/panel/btn_star").onClick = OnClickStarReward;

        // The map is two levels deep: each child of dungeon is a group and each grandchild a
        // dungeon button. For example, group "1001" with button "002" gives 1001 * 1000 + 2 =
        // 1001002; a name that is not a number makes int.Parse throw.
        for (int i = 0; i < dungeon.transform.childCount; i++)
        {
            Transform dungeonTr = dungeon.transform.GetChild(i);
            for (int j = 0; j < dungeonTr.childCount; j++)
            {
                Transform dTr = dungeonTr.GetChild(j);
                Register(dTr.gameObject).onClick = OnClickDungeon;
                int dungeonId = int.Parse(dTr.parent.gameObject.name) * 1000 + int.Parse(dTr.gameObject.name);
                dTr.Find("name").gameObject.GetComponent<UILabel>().text = string.Empty + ConfigDungeonDataMgr.Get(dungeonId).title;
                // Nodes whose config block is 1 get one sprite and the others another;
                // RefleshDungeon swaps the block-1 sprite again by progress, and MakePixelPerfect
                // resizes the widget to the new sprite.
                dTr.gameObject.GetComponent<UISprite>().spriteName = ConfigDungeonDataMgr.Get(dungeonId).block == 1 ? "btn-dunzi001" : "btn-dunzi003";
                dTr.gameObject.GetComponent<UISprite>().MakePixelPerfect();
            }
        }

        // Fixed detail captions come from multilingual entries 8 to 11.
        LabTitle1.text = ConfigMultilingualDataMgr.Get(8).value;
        LabTitle2.text = ConfigMultilingualDataMgr.Get(9).value;
        LabTitle3.text = ConfigMultilingualDataMgr.Get(10).value;
        LabRewardFirst.text = ConfigMultilingualDataMgr.Get(11).value;

        getplayer.SetActive(false);

        // Kept hidden until OnPlay shows it while the start sequence runs.
        mask_panel.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// On each activation the detail panel is closed, the main window's btns_tr is closed (Close
    /// reopens it), and the map is redrawn.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            LevelDetail.SetActive(false);
            SingletonWindow<MainWindow>.Instance.btns_tr.Close();
            Reflesh();
        }
    }

    public override void Close()
    {
        // Reopens the MainWindow btns_tr that OnActive closed, keeping the two paired.
        base.Close();
        SingletonWindow<MainWindow>.Instance.btns_tr.Open();
    }


    public void Reflesh()
    {
        // min and max must be current before the loop, because RefleshDungeon reads both.
        GameData.GetDungeonMinMax(ref min, ref max);

        for (int i = 0; i < dungeon.transform.childCount; i++)
        {
            Transform dungeonTr = dungeon.transform.GetChild(i);
            for (int j = 0; j < dungeonTr.childCount; j++)
            {
                Transform dTr = dungeonTr.GetChild(j);
                RefleshDungeon(dTr);
            }
        }

        MapScroll.GetComponent<UIScrollView>().enabled = true;
        // Inverts the id rule: for max 1001003, max / 1000 gives group "1001" and (max %
        // 1000).ToString("000") gives button "003"; the zero padding has to match the node names.
        thePlayPassDungeon = dungeon.transform.Find(string.Empty + (max / 1000)).Find((max % 1000).ToString("000")).gameObject;
        // The loop above ran while cur still held the old value, so a newly reached max was drawn
        // dark; storing max into cur before starting PlayPassDungeon makes its later
        // RefleshDungeon call take the lit branch.
        if (max != GameData.dungeonData.cur)
        {
            GameData.dungeonData.cur = max;
            StartCoroutine(PlayPassDungeon());
        }
        else
        {
            // With no new dungeon, pending detail and the newbie guide are handled here; otherwise
            // PlayPassDungeon handles them after its animation.
            if (openWithDetail)
            {
                openWithDetail = false;
                RefleshDetail();
            }
            if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
            {
                GuideWindow.DoGuiGuide(Bundle);
            }
        }
        // Started in both branches; it waits for the end of the frame before reading positions.
        StartCoroutine(FocusAtDungeon(thePlayPassDungeon.transform));

        RefleshStarReward();
    }

    /// <summary>
    /// Picks the next star-reward tier: with 5 tiers and Cur_StarReward_Lv 3 it shows tier 4, and
    /// once the level exceeds 5 it stays on tier 5. When the level equals the count, tier count + 1
    /// is requested, and if that lookup gives null the target shows as "-".
    /// </summary>
    public void RefleshStarReward()
    {
        ConfigDungeonStarRewardData curStarReward = null;
        if (GameData.dungeonData.Cur_StarReward_Lv > ConfigDungeonStarRewardDataMgr.GetCount())
        {
            curStarReward = ConfigDungeonStarRewardDataMgr.Get(ConfigDungeonStarRewardDataMgr.GetCount());
        }
        else
        {
            curStarReward = ConfigDungeonStarRewardDataMgr.Get(GameData.dungeonData.Cur_StarReward_Lv + 1);
        }

        if (curStarReward != null)
        {
            lb_starNum.text = string.Format("{0}/{1}", GameData.GetAllDungeonStar(), curStarReward.star);
            // The button animation runs only while the total stars reach the tier's requirement;
            // when it is stopped the rotation is reset so the button does not keep the rotation of
            // the frame where it stopped.
            lb_starNum.parent.gameObject.GetComponent<Animation>().enabled = GameData.GetAllDungeonStar() >= curStarReward.star;
            if (!lb_starNum.parent.gameObject.GetComponent<Animation>().enabled)
                lb_starNum.parent.transform.localRotation = Quaternion.identity;
        }
        else
        {
            lb_starNum.text = string.Format("{0}/{1}", GameData.GetAllDungeonStar(), "-");
            lb_starNum.parent.gameObject.GetComponent<Animation>().enabled = false;
        }
    }

    /// <summary>
    /// Draws one node from its id against min, max and cur: lit nodes are white, clickable and show
    /// their name and stars, and unlit nodes are black with the collider off.
    /// </summary>
    private void RefleshDungeon(Transform dungeonTr)
    {
        int dungeonId = int.Parse(dungeonTr.parent.gameObject.name) * 1000 + int.Parse(dungeonTr.gameObject.name);
        // Inclusive at both ends, e.g. with min 1001001 and max 1001005, both of those ids count.
        bool lifeDungeon = (dungeonId >= min && dungeonId <= max);
        Transform pointTr = dungeonTr.transform.Find("point");
        Transform starTr = dungeonTr.transform.Find("star");
        Transform nameTr = dungeonTr.transform.Find("name");
        Transform lockTr = dungeonTr.transform.Find("lock");

        lockTr.gameObject.SetActive(false);//开启等级封地
        // When max equals cur, the whole range [min, max] is lit. Otherwise max has just been
        // reached and stays dark, so only ids below max light up until PlayPassDungeon redraws
        // that node.
        if (max == GameData.dungeonData.cur)
        {
            if (ConfigDungeonDataMgr.Get(dungeonId).block == 1)
                dungeonTr.GetComponent<UISprite>().spriteName = lifeDungeon ? "btn-dunzi001" : "btn-dunzi002";
            dungeonTr.GetComponent<UISprite>().color = lifeDungeon ? Color.white : Color.black;
            dungeonTr.GetComponent<BoxCollider>().enabled = lifeDungeon;
            dungeonTr.GetComponent<UIButtonColor>().defaultColor = lifeDungeon ? Color.white : Color.black;
            // A node whose id equals min gets no point trail here.
            pointTr.gameObject.SetActive(lifeDungeon && dungeonId > min);
            starTr.gameObject.SetActive(lifeDungeon);
            nameTr.gameObject.SetActive(lifeDungeon);
        }
        else
        {
            if (ConfigDungeonDataMgr.Get(dungeonId).block == 1)
                dungeonTr.GetComponent<UISprite>().spriteName = (lifeDungeon && dungeonId < max) ? "btn-dunzi001" : "btn-dunzi002";
            dungeonTr.GetComponent<UISprite>().color = (lifeDungeon && dungeonId < max) ? Color.white : Color.black;
            dungeonTr.GetComponent<BoxCollider>().enabled = (lifeDungeon && dungeonId < max);
            dungeonTr.GetComponent<UIButtonColor>().defaultColor = (lifeDungeon && dungeonId < max) ? Color.white : Color.black;
            pointTr.gameObject.SetActive(lifeDungeon && dungeonId > min && dungeonId < max);
            starTr.gameObject.SetActive(lifeDungeon && dungeonId < max);
            nameTr.gameObject.SetActive(lifeDungeon && dungeonId < max);
        }
        // Points hidden one by one by PlayPassDungeon are all turned back on here.
        if (pointTr.gameObject.activeSelf)
        {
            for (int i = 0; i < pointTr.childCount; i++)
            {
                pointTr.GetChild(i).gameObject.SetActive(true);
            }
        }
        if (starTr.gameObject.activeSelf)
        {
            // Star child i gets lab-dengji001 when i is below the total, e.g. with 2 stars and
            // three children, children 0 and 1 get lab-dengji001 and child 2 gets lab-dengji002.
            int star = GameData.GetDungeonTotalStar(dungeonId);
            for (int i = 0; i < starTr.childCount; i++)
                starTr.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = star <= i ? "lab-dengji002" : "lab-dengji001";
        }

        // The single effect object is moved under the node whose id is cur, and each UIEffectQueue
        // is pointed at that node's sprite. During Reflesh cur may still hold the old id, so the
        // effect moves to the new max only when PlayPassDungeon redraws it.
        if (dungeonId == GameData.dungeonData.cur)
        {
            effect.transform.parent = dungeonTr;
            effect.transform.localPosition = Vector3.zero;
            UIEffectQueue[] effs = effect.gameObject.GetComponentsInChildren<UIEffectQueue>();
            for (int i = 0; i < effs.Length; ++i)
            {
                effs[i].basewidget = dungeonTr.gameObject.GetComponent<UISprite>();
                effs[i].enabled = true;
            }
        }
    }

    private void OnClickReturn(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    private void OnClickStarReward(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<StarRewardWindow>.Instance.Open();
    }

    private void OnClickDungeon(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // Rebuilds the id from the clicked node's names with the same rule as OnStart, then opens
        // the detail panel.
        curDungeonId = int.Parse(go.transform.parent.gameObject.name) * 1000 + int.Parse(go.gameObject.name);
        RefleshDetail();
    }

    private void OnClickDetailReturn(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        LevelDetail.SetActive(false);
    }

    //点击出击
    private void OnClickPlay(GameObject go)
    {
        // Reached from the Play button or from GuideClickPlay; go is not read. Clicks are ignored
        // while canClickGo is false.
        if (!canClickGo)
        {
            return;
        }

        SoundManager.PlayBtnClickSnd();

        ConfigDungeonData configData = ConfigDungeonDataMgr.Get(curDungeonId);

        //等级
        int playerCurLv = GameData.GetPlayerLevel(GameData.globalData.m_curPlayerId);
        // The level is clamped to [1, GetMaxLv + 1] before the lookup, so level 0 is read as 1.
        playerCurLv = Mathf.Clamp(playerCurLv, 1, ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.m_curPlayerId) + 1);
        ConfigPlayerLvData playerLvData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.m_curPlayerId, playerCurLv);

        //服装
        int curskin = GameData.GetPlayerClothes(GameData.globalData.m_curPlayerId);
        ConfigChangeClothesData skinData = ConfigChangeClothesDataMgr.Get(GameData.globalData.m_curPlayerId, curskin);

        //油量

        int oilSkin = skinData.GetProps(ClothesProps.Props_Oil);

        // Strength is level life plus allPlayerAddLife plus the worn clothes' Props_Oil value, the
        // same sum ShowDetail displays; e.g. 100 + 20 + 5 = 125 against a recommend_tili of 130
        // leads to the warning.
        int playerOil = playerLvData.life + GameData.globalData.allPlayerAddLife + oilSkin;

        // Below the recommendation a message box is shown: one callback runs
        // LevelupWindow.OnMaxlevelup, another goes on into OnClickPlay() anyway, and the last only
        // restores canClickGo. The return keeps the level from starting before the player answers.
        if (configData.recommend_tili > playerOil)
        {

            ConfigTipsData tips = ConfigTipsDataMgr.Get(10002);
            MessageBox.Open(tips.caption, tips.content.Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(15).value, ConfigMultilingualDataMgr.Get(13).value, string.Empty, MessageBox.Mode.OkMultilingual,
             (o) =>
             {
                 LevelupWindow.OnMaxlevelup();
                 canClickGo = true;
             },
              null,
              () =>
              {
                  OnClickPlay();
              },
            () =>
            {
                canClickGo = true;
            });


            return;
        }
        else
        {
            OnClickPlay();
        }

    }

    /// <summary>
    /// 为玩家减少体力
    /// </summary>
    private void OnClickPlay()
    {
        // With finite tili, a balance below tili_level_cost stops here, and the message box
        // callback opens the tili window; nothing is spent. A nonzero tili_infinite skips this
        // check.
        SoundManager.PlayBtnClickSnd();

        if (GameData.globalData.tili_infinite == 0)
        {
            int _cost = ConfigConstantDataMgr.GetInt("tili_level_cost");
            if (GameData.globalData.tili < _cost)
            {
                ConfigTipsData tips = ConfigTipsDataMgr.Get(10001);
                MessageBox.Open(tips.caption, tips.content, ConfigMultilingualDataMgr.Get(14).value, ConfigMultilingualDataMgr.Get(20).value, MessageBox.Mode.OkCancelMultilingual, (o) =>
                {
                    SingletonWindow<MainFrameTopWindow>.Instance.OpenTiliWindow();
                },
         null,
            () =>
            {

            });
                return;
            }

        }
        _OnClickPlay();
    }

    private void _OnClickPlay()
    {
        // A plain step through to OnPlay.
        OnPlay();
    }


    private void OnPlay()
    {
        // The cost is read again. With a cost of at least 1, tili is reduced only when it is
        // finite, the consumption is reported, clicks are locked, the mask is shown, and
        // ChangeState switches state after a delay. With a cost below 1 the level starts at once
        // and nothing is locked.
        int _cost = ConfigConstantDataMgr.GetInt("tili_level_cost");
        if (_cost >= 1)
        {
            if (GameData.globalData.tili_infinite == 0)
            {
                GameData.globalData.tili -= _cost;
                PluginRequest.Instance.ConsumeItem("3", "仙桃", _cost, "关卡消耗");
            }
            PluginRequest.Instance.BeginLevel(curDungeonId.ToString());
            canClickGo = false;
            mask_panel.SetActive(true);
            Singleton<AssetMgr>.Instance.LoadEffect("ui_jiayou_effect01", (prefab) =>
            {
                // The effect loads through a callback, so the window may be gone by then; the null
                // check skips instantiating in that case.
                if (SingletonWindow<MapWindow>.Instance != null)
                {
                    Utils.Instantiate(prefab, SingletonWindow<MapWindow>.Instance.m_wnd.transform);
                }
            }, false);
            SoundManager.PlayAudio("sys_energy");
            StartCoroutine(ChangeState());
        }
        else
        {
            PluginRequest.Instance.BeginLevel(curDungeonId.ToString());
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
        }

    }

    private IEnumerator ChangeState()
    {
        // The 1.6 s wait lets the loaded effect and the sys_energy sound play before the state
        // change; curDungeonId is read when the wait ends.
        yield return new WaitForSeconds(1.6f);
        SoundManager.PlayAudio("sys_start");
        PluginRequest.Instance.BeginLevel(curDungeonId.ToString());
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
    }

    public static void IntoNewbiePlay()
    {
        // Sets a fixed id and enters GameState_Task directly, with no cost check or BeginLevel
        // call.
        curDungeonId = 1001000;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
    }

    private void RefleshDetail()
    {
        // Shows the detail, then runs the newbie guide if one is pending and no guide window is
        // active.
        ShowDetail();
        if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            GuideWindow.DoGuiGuide(Bundle);
        }
    }

    public void ShowDetail()
    {
        //关卡说明
        ConfigDungeonData ConfigData = ConfigDungeonDataMgr.Get(curDungeonId);

        // dungeonInfo is null for a dungeon with no saved record, and every use below checks for
        // that.
        DungeonSubData dungeonInfo = GameData.GetDungeonData(curDungeonId);
        LabDetailLevelname.text = ConfigData.name;
        LabDetailDosth1.text = ConfigData.GetDescription(0);
        LabDetailDosth2.text = ConfigData.GetDescription(1);
        LabDetailDosth3.text = ConfigData.GetDescription(2);
        // A goal's star sprite is black when there is no record or that star flag is 0, and white
        // otherwise.
        LabDetailStar1.color = (dungeonInfo == null || dungeonInfo.dung_st1 == 0) ? Color.black : Color.white;
        LabDetailStar2.color = (dungeonInfo == null || dungeonInfo.dung_st2 == 0) ? Color.black : Color.white;
        LabDetailStar3.color = (dungeonInfo == null || dungeonInfo.dung_st3 == 0) ? Color.black : Color.white;
        List<ConfigDungeonData.Reward> reward_first_sucess = ConfigData.GetReward(ConfigDungeonData.RewardType.FirstSuccess);
        List<ConfigDungeonData.Reward> reward_normal_sucess = ConfigData.GetReward(ConfigDungeonData.RewardType.NormalSuccess);
        // The first-success slot shows only while star 1 is unearned, or there is no record, and
        // the config lists at least one first reward; it shows reward 0's icon and count.
        Reward1.SetActive(
        (dungeonInfo == null || (dungeonInfo != null && dungeonInfo.dung_st1 == 0))
        && reward_first_sucess.Count >= 1);
        if (Reward1.activeSelf)
        {
            Utils.Find<UISprite>(Reward1, "icon").spriteName = ConfigItemDataMgr.Get(reward_first_sucess[0].item_id).icon;
            Utils.Find<UILabel>(Reward1, "num").text = string.Empty + reward_first_sucess[0].count;
        }
        // Slots 2 and 3 show normal rewards 0 and 1; each one hides once GetDungeonRewardDataById
        // for slot 1 or 2 returns a record with a nonzero reward_num.
        Reward2.SetActive(
        reward_normal_sucess.Count >= 1
        && !(GameData.GetDungeonRewardDataById(ConfigData.id, 1) != null && GameData.GetDungeonRewardDataById(ConfigData.id, 1).reward_num != 0));
        if (Reward2.activeSelf)
        {
            Utils.Find<UISprite>(Reward2, "icon").spriteName = ConfigItemDataMgr.Get(reward_normal_sucess[0].item_id).icon;
            Utils.Find<UILabel>(Reward2, "num").text = string.Empty + reward_normal_sucess[0].count;
        }
        Reward3.SetActive(
        reward_normal_sucess.Count >= 2
        && !(GameData.GetDungeonRewardDataById(ConfigData.id, 2) != null && GameData.GetDungeonRewardDataById(ConfigData.id, 2).reward_num != 0));
        if (Reward3.activeSelf)
        {
            Utils.Find<UISprite>(Reward3, "icon").spriteName = ConfigItemDataMgr.Get(reward_normal_sucess[1].item_id).icon;
            Utils.Find<UILabel>(Reward3, "num").text = string.Empty + reward_normal_sucess[1].count;
        }


        //获取服装属性
        int curskin = GameData.GetPlayerClothes(GameData.globalData.m_curPlayerId);

        ConfigChangeClothesData skinData = ConfigChangeClothesDataMgr.Get(GameData.globalData.m_curPlayerId, curskin);

        //油量

        int oilSkin = skinData.GetProps(ClothesProps.Props_Oil);


        //等级属性
        int playerCurLv = GameData.GetPlayerLevel(GameData.globalData.m_curPlayerId);
        // The same clamp and strength sum as OnClickPlay, so the label agrees with the check made
        // there.
        playerCurLv = Mathf.Clamp(playerCurLv, 1, ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.m_curPlayerId) + 1);
        ConfigPlayerLvData playerLvData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.m_curPlayerId, playerCurLv);

        // Entry 12 is filled with the recommendation, the player's sum and a hex colour: "FFFFFF"
        // when the sum meets the recommendation and "FF0000" when it falls short, e.g. 125 against
        // 130 gives red.
        LabDetailTili.text = string.Format(ConfigMultilingualDataMgr.Get(12).value, ConfigData.recommend_tili, playerLvData.life + GameData.globalData.allPlayerAddLife + oilSkin, (playerLvData.life + GameData.globalData.allPlayerAddLife + oilSkin >= ConfigData.recommend_tili ? "FFFFFF" : "FF0000"));
        LevelDetail.SetActive(true);
    }

    private GameObject mask_panel;
    /// <summary>
    /// Maps a level id to a player config id for OnGetPlayerClick.
    /// </summary>
    private Dictionary<int, int> levelPlayers;
    /// <summary>
    /// Reads the level id from a sibling label and returns if no player is mapped to it. With no
    /// stars on that dungeon it shows tip 10023, naming the dungeon from cost[0]. It does nothing
    /// if the player already has a level, and otherwise hides the cell and sets the player to level
    /// 1.
    /// </summary>
    private void OnGetPlayerClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        int levelId = int.Parse(go.transform.parent.Find("BG/level").gameObject.GetComponent<UILabel>().text);
        if (!levelPlayers.ContainsKey(levelId))
        {
            return;
        }
        ConfigPlayerData playerConfig = ConfigPlayerDataMgr.Get(levelPlayers[levelId]);
        if (GameData.GetDungeonTotalStar(levelId) <= 0)
        {
            ConfigTipsData tips = ConfigTipsDataMgr.Get(10023);
            MessageBox.Open(tips.caption, string.Format(tips.content, playerConfig.name, ConfigDungeonDataMgr.Get(playerConfig.cost[0]).name), MessageBox.Mode.Ok, null, null, null);
            return;
        }
        if (GameData.GetPlayerLevel(playerConfig.id) > 0)
        {
            return;
        }
        go.transform.parent.parent.gameObject.SetActive(false);
        GameData.SetPlayerLevel(playerConfig.id, 1);
    }

    private GameObject effect2;

    private IEnumerator FocusAtDungeon(Transform dungeonTr)
    {
        // Waits for the end of the frame so positions set this frame are in place before they are
        // read.
        yield return new WaitForEndOfFrame();
        Vector3 pos = dungeonTr.localPosition;
        // X in the scroll panel's space: a node at x 100 inside a group at x 200, under a grid
        // with scale 1 at x 0, gives 300, which is then clamped to [0, 5925].
        float dungeonX = (pos.x + dungeonTr.parent.localPosition.x) * dungeonTr.parent.parent.localScale.x + dungeonTr.parent.parent.localPosition.x;
        dungeonX = Mathf.Clamp(dungeonX, 0, 5925);
        // SpringPanel is disabled so it cannot pull the panel away from the new position; the
        // panel moves by -x and clipOffset by +x so the visible window shifts over the content.
        if (MapScroll.GetComponent<SpringPanel>())
            MapScroll.GetComponent<SpringPanel>().enabled = false;
        MapScroll.transform.localPosition = new Vector3(-dungeonX, 0, 0);
        MapScroll.clipOffset = new Vector2(dungeonX, 0);
    }

    /// <summary>
    /// Scrolling is off while this runs. The node's points are shown one at a time 0.01 s apart,
    /// then the node is redrawn with cur now equal to max so it lights up, and scrolling is turned
    /// back on.
    /// </summary>
    private IEnumerator PlayPassDungeon()
    {

        SoundManager.PlayAudio("sys_open");
        MapScroll.GetComponent<UIScrollView>().enabled = false;

        Transform pointTr = thePlayPassDungeon.transform.Find("point");
        pointTr.gameObject.SetActive(true);
        for (int i = 0; i < pointTr.childCount; i++)
        {
            pointTr.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < pointTr.childCount; i++)
        {
            yield return new WaitForSeconds(0.01f);
            pointTr.GetChild(i).gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(0.01f);
        // Relies on Reflesh having already stored max into cur, so this node takes the lit branch.
        RefleshDungeon(thePlayPassDungeon.transform);
        thePlayPassDungeon = null;
        MapScroll.GetComponent<UIScrollView>().enabled = true;
        if (openWithDetail)
        {
            openWithDetail = false;
            RefleshDetail();
        }
        else if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            GuideWindow.DoGuiGuide(Bundle);
        }
    }




    /// <summary>
    /// Holds an item id, price type, price, count and bless value for a shop cell; curCell refers
    /// to one.
    /// </summary>
    public class ItemShopCell : MonoBehaviour
    {
        public int itemId;
        public int price_type;
        public int price;
        public int num;
        public int bless;
    }

    public ItemShopCell curCell;
    public void DelayClickBuy()
    {
        StartCoroutine(ClickBuyProp());
    }
    private IEnumerator ClickBuyProp()
    {
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
        }
    }

    private void GuideClickDungeon1001001()
    {
        // The guide hooks press the first three buttons of the first group by child order, not by
        // name, so reordering those children changes which dungeon they open.
        OnClickDungeon(dungeon.transform.GetChild(0).GetChild(0).gameObject);
    }
    private void GuideClickDungeon1001002()
    {
        OnClickDungeon(dungeon.transform.GetChild(0).GetChild(1).gameObject);
    }
    private void GuideClickDungeon1001003()
    {
        OnClickDungeon(dungeon.transform.GetChild(0).GetChild(2).gameObject);
    }
    private void GuideClickPlay()
    {
        // Passes null because OnClickPlay(GameObject) does not read its argument.
        OnClickPlay(null);
    }

    internal void SucceedLevelupMax(int playerId, int startLv, int endLv)
    {
        // Redraws the detail so the strength label uses the new level, and opens LevelupShowWindow
        // only when the level actually changed.
        ShowDetail();
        if (startLv != endLv)
        {
            SingletonWindow<LevelupShowWindow>.Instance.ShowLevelUp(playerId, startLv, endLv);
        }
    }
}
