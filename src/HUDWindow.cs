/*
 * Runs the heads-up display of a game run. It wraps panels of a loaded window in small helper
 * objects (health bar, quest progress, timer, buff slots, skill and function buttons, combo text)
 * and in dialogs (revive, pause, ready countdown, purchase, screen transition, friendship, boss
 * blood, QTE). OnStart builds the helpers once the window exists. OnUpdate then ticks each one
 * every frame, skipping hidden panels and closed dialogs, and rewrites the score, coin and
 * multiplier labels. Touch input flows through OnPressLeft and OnPressRight, which let a running
 * QTE use up a press before it reaches the player's hold flags. Daily task completion is polled
 * about once per clock second through a shared action, queued, and announced one task at a time
 * with a two-stage tween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeTitans.JSon;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A singleton window on the Menu1 layer; nested helpers reach back through
/// SingletonWindow&lt;HUDWindow&gt;.Instance to read sibling parts such as the quest timer and the
/// ready dialog.
/// </summary>
public class HUDWindow : SingletonWindow<HUDWindow>
{
    private HpBar m_hpBar;
    private QuestStatus m_questStatus;
    private QuestTimer m_questTimer;
    /// <summary>
    /// Four buff slots filled in OnStart; RefreshBuffs maps the player's buffs onto them by index.
    /// </summary>
    private List<Status> m_statuses;
    /// <summary>
    /// Holds a single button, because the loop in OnStart runs once; the list index is also the UI
    /// position passed to FindSkillByUIPosMaxLv.
    /// </summary>
    private List<SkillButton> m_skillButtons;
    private FuncButton m_funcButton;
    private ReviveDialog m_reviveDlg;
    private PauseDialog m_pauseDlg;
    private ReadyDialog m_readyDlg;
    private PurchaseDialog m_purchaseDlg;
    private Transition m_transition;
    private BossBloodDialog m_bossBloodDlg;
    private UILabel m_labScore;
    private UILabel m_labGold;
    private UISprite m_sprGold;
    private UILabel m_labMagicLamp;
    private UILabel m_labRatio;
    private UILabel m_labRatio2;
    private UILabel m_labTreasure;
    private UISprite m_iconTreasure;
    private UILabel m_labSpeed;
    private UILabel m_labInfo;
    private UITable m_buffStatus;
    private ComboText m_comboText;
    private float m_speedRefreshTicks;
    private GameObject m_taskTip;
    /// <summary>
    /// True while the task tip is playing its two tweens; RefleshTaskTip will not start another tip
    /// until TaskTipTweenEnd clears it.
    /// </summary>
    private bool isTaskTipMoving;
    private FriendShipDialog m_friendDlg;
    private UILabel m_first_level_tip;
    private GameObject m_level_tip;
    private QTEDialog m_qteDialog;

    public override string Bundle
    {
        get { return "HUDWindow"; }
    }

    /// <summary>
    /// Wnd is set only once the window is loaded, so many public entry points test this first and
    /// return rather than touch helpers that OnStart has not created yet.
    /// </summary>
    public bool Done { get { return Wnd != null; } }

    public void Active(bool active)
    {
        Wnd.SetActive(active);
    }

    public Vector3 comboPosition
    {
        get { return m_comboText.position; }
    }

    public Vector3 goldCoinPosition
    {
        get { return m_sprGold.transform.position; }
    }

    public Vector3 hpIconPosition
    {
        get { return m_hpBar.hpIcon.transform.position; }
    }

    public Vector3 scorePosition
    {
        get { return m_labScore.transform.position; }
    }

    /// <summary>
    /// Write-only; sets how many more seconds the health bar's warning sprite keeps flashing, and
    /// HpBar counts it down by Time.deltaTime.
    /// </summary>
    public float warningTime
    {
        set { m_hpBar.warningTime = value; }
    }
    /// <summary>
    /// True while a QTE still has time left, that is while its remaining time is above zero.
    /// </summary>
    public bool startQTE
    {
        get { return m_qteDialog.startQTE; }
    }

    /// <summary>
    /// Sets up the lists before the window loads. The task flag list must already hold three
    /// entries, because RefleshTaskDatas and ComputeTaskDatas write to it by index.
    /// </summary>
    public HUDWindow()
        : base(WindowDef.LayerType.Menu1)
    {
        m_statuses = new List<Status>();
        m_skillButtons = new List<SkillButton>();
        // One flag per daily task slot. A flag is true once that task is complete or absent, so
        // each completion is announced at most once.
        taskDatas = new List<bool>(new bool[3] { false, false, false });
        // Queue of task indices that completed during the run and are still waiting for their tip
        // animation.
        finishTaskDatas = new List<int>();

        // Subscribes so that CheckTask's once-per-second call reaches ComputeTaskDatas; OnDestroy
        // removes the same handler.
        GameAction.taskComputeAction += ComputeTaskDatas;
    }

    /// <summary>
    /// Builds the helpers from child paths of the loaded window, wires the tween callbacks, applies
    /// the visibility for the current mode and seeds the task flags.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        // Paths are relative to the window root; Register returns the listener whose onClick or
        // onPress delegate is replaced here.
        Register("Panel_BottomLeft/btn_pause").onClick = OnClickPause;
        Register("Panel_BottomLeft/btn_left").onPress = OnPressLeft;
        Register("Panel_BottomRight/btn_right").onPress = OnPressRight;
        Register("Panel_BottomRight/btn_jump").onClick = OnClickJump;
        m_hpBar = new HpBar(Find("Panel_TopLeft/HpBar"));
        m_questStatus = new QuestStatus(Find("Panel_Bottom/Quests"));
        m_questTimer = new QuestTimer(Find("Panel_Top/Timer"));
        // The slots are named buff1 to buff4, hence the loop that starts at 1.
        for (int i = 1; i <= 4; ++i)
        {
            m_statuses.Add(new Status(Find("Panel_TopLeft/BuffStatus/buff" + i)));
        }
        for (int i = 0; i < 1; ++i)
        {
            m_skillButtons.Add(new SkillButton(Find("Panel_BottomLeft/btn_skill")));
        }
        m_funcButton = new FuncButton(Find("Panel_BottomRight/btn_func"));
        m_reviveDlg = new ReviveDialog(Find("Panel_Center/ReviveDialog"));
        m_pauseDlg = new PauseDialog(Find("Panel_Center/PauseDialog"));
        m_readyDlg = new ReadyDialog(Find("Panel_Center/ReadyDialog"));
        m_purchaseDlg = new PurchaseDialog(Find("Panel_Center/PurchaseDialog"));
        m_transition = new Transition(Find("Panel_Center/Transition"));
        m_comboText = new ComboText(Find("Panel_BottomLeft/Combo"));
        m_friendDlg = new FriendShipDialog(Find("Panel_Center/FriendshipDialog"));
        m_bossBloodDlg= new BossBloodDialog(Find("Panel_Top/BossBloodDialog"));

        m_labScore = Find<UILabel>("Panel_TopRight/lab_score");
        m_labGold = Find<UILabel>("Panel_TopRight/lab_gold");
        m_sprGold = Find<UISprite>("Panel_TopRight/spr_gold");
        m_labMagicLamp = Find<UILabel>("Panel_TopRight/lab_light");
        m_labRatio = Find<UILabel>("Panel_TopRight/lab_ratio");//购买金币分数倍数
        m_labRatio2 = Find<UILabel>("Panel_TopRight/lab_ratio2");//购买贴纸合成倍数
        m_labInfo = Find<UILabel>("Panel_Top/lab_info");
        m_first_level_tip = Find<UILabel>("Panel_Top/level_tip/lab_tips");
        m_level_tip = Find("Panel_Top/level_tip");//关卡说明

        m_buffStatus = Find<UITable>("Panel_TopLeft/BuffStatus");
        m_taskTip = Find("Panel_TopLeft/TaskTip");

        // The first position tween slides the tip in. When it finishes, TaskTipTweenStart starts
        // the second tween, and the end of that one calls TaskTipTweenEnd, which shows the next
        // queued task.
        m_taskTip.GetComponents<TweenPosition>()[0].onFinished.Add(new EventDelegate(TaskTipTweenStart));
        m_taskTip.GetComponents<TweenPosition>()[1].onFinished.Add(new EventDelegate(TaskTipTweenEnd));
        m_qteDialog = new QTEDialog(Find("Panel_Center/QTEPanel"));

        // The info label gets a summary rewritten every frame in OnUpdate, but it stays hidden.
        m_labInfo.gameObject.SetActive(false);

        // Infinite mode shows the score and lamp counters instead of the star quests, and task
        // mode does the reverse. If neither flag is set, the prefab's own visibility stays.
        if (Module<KupaoModeMgr>.Instance.infiniteMode)
        {
            m_questStatus.show = false;
            m_labScore.gameObject.SetActive(true);
            m_labMagicLamp.gameObject.SetActive(true);
        }
        else if (Module<KupaoModeMgr>.Instance.taskMode)
        {
            m_questStatus.show = true;
            m_labScore.gameObject.SetActive(false);
            m_labMagicLamp.gameObject.SetActive(false);
        }

        // Marks tasks that were already complete before the run, or that do not exist, so
        // ComputeTaskDatas will not announce them again.
        RefleshTaskDatas(0);
        RefleshTaskDatas(1);
        RefleshTaskDatas(2);
    }

    /// <summary>
    /// Called each frame. It ticks the helpers (quests, timer, function button and dialogs only
    /// while shown or open), then rewrites the counters and polls task progress.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        m_hpBar.OnUpdate();
        if (m_questStatus.show)
        {
            m_questStatus.OnUpdate();
        }
        if (m_questTimer.show)
        {
            m_questTimer.OnUpdate();
        }
        int i;
        for (i = 0; i < m_statuses.Count; ++i)
        {
            m_statuses[i].OnUpdate();
        }

        for (i = 0; i < m_skillButtons.Count; ++i)
        {
            m_skillButtons[i].OnUpdate();
        }
        if (m_funcButton.show)
        {
            m_funcButton.OnUpdate();
        }
        if (m_reviveDlg.opened)
        {
            m_reviveDlg.OnUpdate();
        }
        if (m_readyDlg.opened)
        {
            m_readyDlg.OnUpdate();
        }
        if(m_bossBloodDlg.opened)
        {
            m_bossBloodDlg.OnUpdate();
        }
        if (m_qteDialog.opened)
        {
            m_qteDialog.OnUpdate();
        }
        // These labels are rewritten every frame from KupaoData rather than only when a value
        // changes.
        m_labScore.text = Singleton<KupaoData>.Instance.GetTotalScore(true).ToString();
        m_labGold.text = Singleton<KupaoData>.Instance.GetTotalCoins(false).ToString();

        // Shows how many of item 21006 the player holds on the lamp label, or 0 when the item is
        // missing.
        ItemData itemData = Singleton<KupaoData>.Instance.FindItem(21006);
        if (itemData != null)
        {
            m_labMagicLamp.text = itemData.num.ToString();
        }
        else
        {
            m_labMagicLamp.text = "0";
        }
        // Multipliers are truncated to int and shown only from 2 up. For example a ratio of 1.9
        // becomes 1 and clears the label, while 3.0 shows 3 with the suffix.
        int ratio = (int)Singleton<KupaoData>.Instance.totalScoreRatio;

        if (ratio >= 2)
        {
            m_labRatio.text = string.Format("{0}倍", ratio);
        }
        else
        {
            m_labRatio.text = string.Empty;
        }
        ratio = (int)Singleton<KupaoData>.Instance.totalCoinsRatio;
        if (ratio >= 2)
        {
            m_labRatio2.text = string.Format("{0}倍", ratio);
        }
        else
        {
            m_labRatio2.text = string.Empty;
        }

        // Builds the comma-separated summary for the hidden info label: elapsed time, distance and
        // speed cut to whole numbers, then the score and the two press counters.
        float distance = 0;
        int score = 0;
        KupaoModeInfinite km = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
        distance = Singleton<KupaoData>.Instance.GetTotalDistance();//实际距离
        score = Singleton<KupaoData>.Instance.GetTotalScore(true);//分数
        m_labInfo.text = string.Format(
            "{0}, {1}, {2}, {3}, {4}, {5}",
            Utils.FormatTime((int)km.elapsedTime, Utils.FormatTimeFlags.All),//游戏总时间
            (int)distance,//实际距离
            score,
            (int)(Player.Instance == null ? 0 : Player.Instance.speed),
            Singleton<KupaoData>.Instance.numLeftPress,
            Singleton<KupaoData>.Instance.numRightPress
            );
        // CheckTask throttles itself, so this per-frame call runs task computation about once per
        // clock second.
        CheckTask();
    }

    /// <summary>
    /// Clock second of the last task computation. It starts at zero, so the first check runs as
    /// soon as the clock has passed one second.
    /// </summary>
    private long lastTaskRefleshTime;

    /// <summary>
    /// Returns unless at least one whole clock second has passed since the last run. It then
    /// invokes every handler on GameAction.taskComputeAction, including this window's
    /// ComputeTaskDatas.
    /// </summary>
    private void CheckTask()
    {
        if (Singleton<Clock>.Instance.seconds - lastTaskRefleshTime < 1)
        {
            return;
        }
        lastTaskRefleshTime = Singleton<Clock>.Instance.seconds;
        // The null test covers the case where every handler has unsubscribed.
        if (GameAction.taskComputeAction != null)
        {
            GameAction.taskComputeAction();
        }
    }

    protected override void OnDestroy()
    {
        // Removes the handler added in the constructor, so a destroyed window is not called back.
        GameAction.taskComputeAction -= ComputeTaskDatas;
    }

    private void OnClickPause(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        SetPause();
    }

    /// <summary>
    /// Touch handler for the left button. A press can be used up by a running QTE, or blocked by
    /// the accel buff when avoidDecel is unset or by the slipping or spray animations. A release
    /// always gets through, so a hold flag cannot stay set.
    /// </summary>
    public void OnPressLeft(GameObject go, bool press)
    {
        if (Player.Instance == null)
        {
            return;
        }

        if (!GuideWindow.CanPlayerMove)
        {
            return;
        }

        if (press)
        {
            // SetQTE returns true only when the press was spent on the current QTE arrow; the
            // player does not steer in that case.
            if (m_qteDialog.SetQTE(true))
            {
                return;
            }

            // Buff 14097 blocks steering while its first instance has avoidDecel false. The buff
            // is cast to Buff_Accel, so it is expected to be of that type.
            List<Buff> buffs = Player.Instance.FindBuffs(14097);
            if (buffs.Count > 0 && !buffs[0].To<Buff_Accel>().avoidDecel)
            {
                return;
            }

            if (Player.Instance.IsPlayingAnim("Base Layer.slipping") || Player.Instance.IsPlayingAnim("Base Layer.spray"))
            {
                return;
            }
        }

        OnPressLeft(press);
    }

    /// <summary>
    /// Sets the hold flag that the mode maps to the left button; with invertTouch the flags are
    /// swapped. Only presses add to numLeftPress, and a release just clears the flag. The guide
    /// helpers call this directly and skip the public guards.
    /// </summary>
    private void OnPressLeft(bool press)
    {
        KupaoModeInfinite km = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
        if (km.invertTouch)
        {
            Player.Instance.rightHold = press;

        }
        else
        {
            Player.Instance.leftHold = press;
        }

        if (press)
        {
            Singleton<KupaoData>.Instance.numLeftPress++;
        }
    }

    /// <summary>
    /// Mirror of OnPressLeft for the right button; a false argument to SetQTE stands for a right
    /// answer.
    /// </summary>
    public void OnPressRight(GameObject go, bool press)
    {
        if (Player.Instance == null)
        {
            return;
        }
        if (!GuideWindow.CanPlayerMove)
        {
            return;
        }
        if (press)
        {
            if (m_qteDialog.SetQTE(false))
            {
                return;
            }

            List<Buff> buffs = Player.Instance.FindBuffs(14097);
            if (buffs.Count > 0 && !buffs[0].To<Buff_Accel>().avoidDecel)
            {
                return;
            }

            if (Player.Instance.IsPlayingAnim("Base Layer.slipping") || Player.Instance.IsPlayingAnim("Base Layer.spray"))
            {
                return;
            }
        }

        OnPressRight(press);
    }


    /// <summary>
    /// Mirror of the private OnPressLeft: with invertTouch a right press sets leftHold, and only
    /// presses add to numRightPress.
    /// </summary>
    private void OnPressRight(bool press)
    {
        KupaoModeInfinite km = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
        if (km.invertTouch)
        {
            Player.Instance.leftHold = press;
        }
        else
        {
            Player.Instance.rightHold = press;
        }

        if (press)
        {
            Singleton<KupaoData>.Instance.numRightPress++;
        }
    }

    /// <summary>
    /// Jump has no QTE or buff gating, only a null check on the player.
    /// </summary>
    private void OnClickJump(GameObject go)
    {

        if (Player.Instance == null)
        {
            return;
        }
        Player.Instance.Jump();
    }

    /// <summary>
    /// Assigns the player's buffs to the four slots in list order. Slots past the buff count get
    /// null and hide themselves, and buffs past the fourth are not shown. The table is repositioned
    /// afterwards so the visible slots close up.
    /// </summary>
    public void RefreshBuffs()
    {
        if (!Done)
        {
            return;
        }

        for (int i = 0; i < m_statuses.Count; ++i)
        {
            if (i < Player.Instance.buffs.Count)
            {
                m_statuses[i].buff = Player.Instance.buffs[i];
            }
            else
            {
                m_statuses[i].buff = null;
            }
        }

        m_buffStatus.Reposition();
    }

    /// <summary>
    /// Asks again for each button's skill, using its index as the UI position; the setter then
    /// refreshes the icons and the item count.
    /// </summary>
    public void RefreshSkills()
    {
        if (!Done)
        {
            return;
        }

        for (int i = 0; i < m_skillButtons.Count; ++i)
        {
            m_skillButtons[i].skill = Player.Instance.FindSkillByUIPosMaxLv(i);
        }
    }

    public void Refresh()
    {
        if (!Done)
        {
            return;
        }

        RefreshSkills();
        RefreshBuffs();
    }

    /// <summary>
    /// Called when a purchase started from the revive dialog fails; restarts the revive countdown
    /// from the point where it was frozen.
    /// </summary>
    public void PurchaseForReviveFail()
    {
        Logger.Debug("PurchaseForReviveFail");
        m_reviveDlg.RefreshReviveCountTime();
    }

    /// <summary>
    /// Pauses the mode, opens the pause dialog (which mutes audio) and tells the platform plugin.
    /// Resuming goes through the ready countdown.
    /// </summary>
    private void SetPause()
    {
        Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Pause(true,true);
        m_pauseDlg.Open();
        PluginRequest.Instance.OnGamePause();
    }

    /// <summary>
    /// Lets the newbie guide trigger the first skill button as a press followed by a release; the
    /// button's own checks still apply.
    /// </summary>
    public void GuideClickSkill()
    {
        if (!Done)
        {
            return;
        }
        if (m_skillButtons.Count <= 0)
        {
            return;
        }
        m_skillButtons[0].Click();
    }

    /// <summary>
    /// Feeds a left answer to the QTE without going through the touch handler's guards.
    /// </summary>
    public void GuideClickQTELeft()
    {
        if (!Done)
        {
            return;
        }
        m_qteDialog.SetQTE(true);
    }

    /// <summary>
    /// Presses left directly, skipping the player-null, guide and buff checks, and schedules the
    /// release 0.1 seconds later.
    /// </summary>
    public void GuideClickLeft()
    {
        if (!Done)
        {
            return;
        }
        OnPressLeft(true);

        StartCoroutine(GuideClickLeftUp());
    }

    private IEnumerator GuideClickLeftUp()
    {
        // WaitForSeconds runs on scaled time, so in slow motion the release comes later in real
        // time: at time scale 0.3 it arrives after about 0.33 real seconds.
        yield return new WaitForSeconds(0.1f);
        OnPressLeft(false);
    }

    public void GuideClickQTERight()
    {
        if (!Done)
        {
            return;
        }
        m_qteDialog.SetQTE(false);
    }

    /// <summary>
    /// Right-hand twin of GuideClickLeft: a direct press, released 0.1 scaled seconds later.
    /// </summary>
    public void GuideClickRight()
    {
        if (!Done)
        {
            return;
        }
        OnPressRight(true);

        StartCoroutine(GuideClickRightUp());
    }

    private IEnumerator GuideClickRightUp()
    {
        yield return new WaitForSeconds(0.1f);
        OnPressRight(false);
    }


    /// <summary>
    /// purchaseTime is set before Open because Open reads it to choose between the add-time button
    /// and the revive buttons, and to word the content label.
    /// </summary>
    public void OpenReviveDialog(bool open = true, bool purchaseTime = false)
    {
        if (!Done)
        {
            return;
        }

        m_reviveDlg.purchaseTime = purchaseTime;

        if (open)
        {
            m_reviveDlg.Open();
        }
        else
        {
            m_reviveDlg.Close();
        }
    }
    /// <summary>
    /// The handle runs once the screen has faded fully in; the overlay then fades out and closes.
    /// </summary>
    public void StartTransition(Utils.VoidHandle handle)
    {
        if (!Done)
        {
            return;
        }

        m_transition.handle = handle;
        m_transition.Open();
    }

    /// <summary>
    /// Like StartTransition, but with a slower fade-in and no fade-out; the overlay drops back to
    /// near-transparent right after the handle runs.
    /// </summary>
    public void StartTransition2(Utils.VoidHandle handle)
    {
        if (!Done)
        {
            return;
        }

        m_transition.handle = handle;
        m_transition.Open2();
    }

    /// <summary>
    /// Reports false before the window is loaded; after that it mirrors whether the transition
    /// overlay is open.
    /// </summary>
    public bool isTransition
    {
        get
        {
            if (!Done)
            {
                return false;
            }
            return m_transition.opened;
        }
    }

    /// <summary>
    /// Cost of the next diamond revive: 20 per diamond revive offer shown so far, capped at 100. It
    /// reads m_reviveDlg without a Done check.
    /// </summary>
    public int diamondReviveCost
    {
        get
        {
            return m_reviveDlg.GetDiamondReviveCost();
        }
    }

    /// <summary>
    /// Looks the button up by path on each call instead of using the cached skill button.
    /// </summary>
    public void OpenControlButton(bool open = true)
    {
        if (!Done)
        {
            return;
        }

        Find("Panel_BottomRight/Buttons/btn_skill").SetActive(open);
    }

    /// <summary>
    /// Hides the skill buttons when locked; BaseButton.show calls OnShow only on a real change.
    /// </summary>
    public void SetLockedButtons(bool locked)
    {
        if (!Done)
        {
            return;
        }

        for (int i = 0; i < m_skillButtons.Count; ++i)
        {
            m_skillButtons[i].show = !locked;
        }
    }

    /// <summary>
    /// Showing the function button starts its three-second tap window (see FuncButton.OnShow).
    /// </summary>
    public void OpenFuncButton(bool open = true)
    {
        if (!Done)
        {
            return;
        }

        m_funcButton.show = open;
    }

    /// <summary>
    /// Static hook for the application being paused. It pauses the run only when the window exists,
    /// is loaded and open, the ready countdown is not running, and time is not already stopped.
    /// </summary>
    public static void OnApplicationPause(bool pause)
    {
        if (SingletonWindow<HUDWindow>.Instance == null || !SingletonWindow<HUDWindow>.Instance.Done || !SingletonWindow<HUDWindow>.Instance.IsOpened)
        {
            return;
        }

        if (pause)
        {
            if (!SingletonWindow<HUDWindow>.Instance.m_readyDlg.opened && Time.timeScale != 0)
            {
                SingletonWindow<HUDWindow>.Instance.SetPause();
            }
        }
    }

    /// <summary>
    /// Forwards to ComboText, which restarts its hide timer on each call.
    /// </summary>
    public void ShowCombo(int combo, int score)
    {
        if (!Done)
        {
            return;
        }

        m_comboText.ShowCombo(combo, score);
    }

    /// <summary>
    /// Seeds taskDatas[index]: true when the slot has no task or the task's saved num already
    /// reaches max, false otherwise. For example num 3 of max 5 gives false, so that task can still
    /// be announced during the run.
    /// </summary>
    private void RefleshTaskDatas(int index)
    {
        TaskItemData taskItemData = null;
        if (GameData.GetTaskNum() > index)
        {
            taskItemData = GameData.GetTask(index);
        }
        else
        {
            taskItemData = null;
        }

        if (taskItemData != null)
        {
            taskDatas[index] = taskItemData.num >= taskItemData.max;
        }
        else
        {
            taskDatas[index] = true;
        }

    }


    private List<bool> taskDatas;
    private List<int> finishTaskDatas;

    /// <summary>
    /// Handler for GameAction.taskComputeAction. For each task not yet flagged, it compares the
    /// temporary in-run count with max. When the count first reaches max it flags the task, queues
    /// its index and tries to start the tip. Flagging first makes sure each task is queued only
    /// once.
    /// </summary>
    private void ComputeTaskDatas()
    {
        for (int i = 0; i < taskDatas.Count; ++i)
        {
            if (taskDatas[i])
                continue;
            TaskItemData taskItemData = GameData.GetTask(i);
            if (taskItemData != null && taskItemData.GetTemporaryNum() >= taskItemData.max)
            {
                taskDatas[i] = true;
                finishTaskDatas.Add(i);
                RefleshTaskTip();
            }
        }
    }

    /// <summary>
    /// The first tween has finished. This swaps the mask for the completion flag on the tip and
    /// starts the second position tween from its beginning.
    /// </summary>
    private void TaskTipTweenStart()
    {
        Utils.Find(m_taskTip, "mask").SetActive(false);
        Utils.Find(m_taskTip, "flag").SetActive(true);

        TweenPosition[] tweenPosition = m_taskTip.GetComponents<TweenPosition>();
        tweenPosition[1].ResetToBeginning();
        tweenPosition[1].enabled = true;

    }

    /// <summary>
    /// The second tween has finished. This frees the tip and at once shows the next queued task, if
    /// there is one.
    /// </summary>
    private void TaskTipTweenEnd()
    {
        isTaskTipMoving = false;
        RefleshTaskTip();
    }

    /// <summary>
    /// Takes the oldest completed task from the queue, fills the tip with its description, reward
    /// icon and amount, and starts the first tween. While a tip is moving, further completions stay
    /// queued until TaskTipTweenEnd picks them up.
    /// </summary>
    private void RefleshTaskTip()
    {
        if (isTaskTipMoving || finishTaskDatas.Count <= 0)
        {
            return;
        }
        isTaskTipMoving = true;
        int index = finishTaskDatas[0];
        finishTaskDatas.RemoveAt(0);

        TaskItemData taskItemData = GameData.GetTask(index);

        TweenPosition[] tweenPosition = m_taskTip.GetComponents<TweenPosition>();
        tweenPosition[0].ResetToBeginning();
        tweenPosition[0].enabled = true;

        ConfigDailyQuestData configDailyQuestData = ConfigDailyQuestDataMgr.Get(taskItemData.id);
        Utils.Find<UILabel>(m_taskTip, "desc").text = configDailyQuestData.desc;
        // The tip only announces completed tasks, so the bar is drawn full and the count reads
        // max/max, for example 5/5.
        Utils.Find<UISlider>(m_taskTip, "Slider/Sprite").value = 1f;
        Utils.Find<UILabel>(m_taskTip, "Slider/num").text = string.Format("{0}/{1}", taskItemData.max, taskItemData.max);
        Utils.Find(m_taskTip, "flag").SetActive(false);
        Utils.Find(m_taskTip, "mask").SetActive(true);
        Utils.Find<UISprite>(m_taskTip, "icon").spriteName = ConfigItemDataMgr.Get(configDailyQuestData.reward_baseid).icon;
        Utils.Find<UILabel>(m_taskTip, "num").text = string.Empty + configDailyQuestData.reward_num;

    }


    /// <summary>
    /// Sets which player and item the dialog describes before Open, because Open reads both to fill
    /// its content.
    /// </summary>
    public void OpenFriendShipDialog(int playerId, int itemId)
    {
        SingletonWindow<HUDWindow>.Instance.m_friendDlg.PlayerId = playerId;
        SingletonWindow<HUDWindow>.Instance.m_friendDlg.ItemId = itemId;
        SingletonWindow<HUDWindow>.Instance.m_friendDlg.Open();
    }

    /// <summary>
    /// In task mode the boss bar takes the place of the quest panel; CloseBossBloodDialog shows the
    /// panel again.
    /// </summary>
    public void OpenBossBloodDialog()
    {
        SingletonWindow<HUDWindow>.Instance.m_bossBloodDlg.Open();
        if (Module<KupaoModeMgr>.Instance.taskMode) {
            m_questStatus.show = false;
        }
    }

    public void CloseBossBloodDialog()
    {
        SingletonWindow<HUDWindow>.Instance.m_bossBloodDlg.Close();
        if (Module<KupaoModeMgr>.Instance.taskMode) {
            m_questStatus.show = true;
        }
    }

    /// <summary>
    /// Runs when the window is activated. In task mode it shows the level description for the
    /// current star count and hides it after 1.5 seconds. Outside infinite mode it hides the quest
    /// panel and the pause button while the first newbie guide is running.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
             
            if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                m_level_tip.SetActive(true);
                KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
                m_first_level_tip.text = mode.dungeonData.GetDescription(mode.numStars);
                StartCoroutine(DisShowLevelTips());
            }
            else if (Module<KupaoModeMgr>.Instance.infiniteMode)
            {
                m_level_tip.SetActive(false);
            }

            if (!Module<KupaoModeMgr>.Instance.infiniteMode)
            {
                m_questStatus.SetActive(!(GuideWindow.CurrentNewbieGuideId == ConfigGuideDataMgr.GetFirstGuide().id));
                Find("Panel_BottomLeft/btn_pause").gameObject.SetActive(!(GuideWindow.CurrentNewbieGuideId == ConfigGuideDataMgr.GetFirstGuide().id));
            }
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the tip stays up longer while the game runs in slow
    /// motion.
    /// </summary>
    private IEnumerator DisShowLevelTips() {
        yield return new WaitForSeconds(1.5f);
        m_level_tip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts a QTE: opens the dialog, clears the player's buffs, picks the arrow count from how
    /// far the player has gone along z, and uses that count as the time limit in seconds.
    /// </summary>
    public void OpenQTE()
    {
        if (!Done)
        {
            return;
        }

        m_qteDialog.Open();

        // Default used when there is no player: three arrows and a three-second limit.
        int num = 3;
        if (Player.Instance != null)
        {
            Player.Instance.ClearBuffs();
            RefreshBuffs();
            
            Vector3 vec = Player.Instance.cachedTr.position;
             // Thresholds on z choose the range of the arrow count; the switch below then turns
             // each count into as many seconds, so 5 arrows get 5 seconds.
             if (vec.z < 3000) {
                num = Utils.Rnd(3, 4);
            } else if (Player.Instance.cachedTr.position.z < 6000) {
                num = Utils.Rnd(4, 5);
            } else {
                num = Utils.Rnd(4, 6);
            }
        }

        // Any count other than 4, 5 or 6 falls to the default of 3 seconds.
        int duration = 0;
        switch (num)
        {
            case 3:
            default:
                duration = 3;
                break;
            case 4:
                duration = 4;
                break;
            case 5:
                duration = 5;
                break;
            case 6:
                duration = 6;
                break;
        }

        // StartQTE lays out the arrows and slows game time until the QTE ends.
        m_qteDialog.StartQTE(num, duration);
    }

    /// <summary>
    /// Finishes a diamond revive after a platform purchase. If the current purchase has gift items,
    /// they are granted and reported, and the revive cost is then taken from diamonds. Otherwise,
    /// for purchase id 40060401, time scale is restored and the purchase time is stored under a
    /// device-specific PlayerPrefs key that IsShowPurchaseTimestamp reads. Play always continues
    /// afterwards.
    /// </summary>
    public void ReviveForPurchase(ConfigPurchaseData data)
    {
        // Read before the gifts are granted; the cost depends only on the revive count, not on the
        // diamond balance.
        int cost = diamondReviveCost;

        List<ConfigPurchaseData.GiftData> gifts = ConfigPurchaseDataMgr.CurPurchaseData.GetGiftItems();
        if (gifts != null)
        {
            for (int i = 0; i < gifts.Count; i++)
            {
                GameData.AddItem(gifts[i].base_id, gifts[i].num);
                ConfigItemData itemData = ConfigItemDataMgr.Get(gifts[i].base_id);
                if (itemData != null)
                {
                    PluginRequest.Instance.GetItem(gifts[i].base_id.ToString(), itemData.name, gifts[i].num, "充值获得");
                }
            }

            GameData.diamond -= cost;
            PluginRequest.Instance.ConsumeItem("1", "钻石", cost, "游戏中复活");
        }
        else if (data.id == 40060401)
        {
            Time.timeScale = 1f;
            PlayerPrefs.SetInt(string.Format("purchase_timestamp_{0}", SystemInfo.deviceUniqueIdentifier), Utils.UnixNowTicksInSecond());
            PlayerPrefs.Save();
        }
        Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().ReviveContinuePlay();
    }

    /// <summary>
    /// Same purchase handling as ReviveForPurchase, but the price is the kupao_revive_cost constant
    /// and the task-mode run resumes with extra time. int.Parse throws if that constant is not an
    /// integer.
    /// </summary>
    public void RevivePurchaseTime(ConfigPurchaseData data)
    {
        ConfigConstantData configConstantData = ConfigConstantDataMgr.Get("kupao_revive_cost");
        int cost = int.Parse(configConstantData.value);

        List<ConfigPurchaseData.GiftData> gifts = ConfigPurchaseDataMgr.CurPurchaseData.GetGiftItems();
        if (gifts != null)
        {
            for (int i = 0; i < gifts.Count; i++)
            {
                GameData.AddItem(gifts[i].base_id, gifts[i].num);

                ConfigItemData itemData = ConfigItemDataMgr.Get(gifts[i].base_id);
                if (itemData != null)
                {
                    PluginRequest.Instance.GetItem(gifts[i].base_id.ToString(), itemData.name, gifts[i].num, "充值获得");
                }
            }

            GameData.diamond -= cost;
            PluginRequest.Instance.ConsumeItem("1", "钻石", cost, "游戏中复活");
        }
        else if (data.id == 40060401)
        {
            Time.timeScale = 1f;
            PlayerPrefs.SetInt(string.Format("purchase_timestamp_{0}", SystemInfo.deviceUniqueIdentifier), Utils.UnixNowTicksInSecond());
            PlayerPrefs.Save();
        }
        Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().PurchaseTimeAndPlay();
    }

    #region 血条对象
    // 血条
    private class HpBar
    {
        /// <summary>
        /// Tracks the player's health each frame: bar fill and text, a flashing warning sprite, a
        /// looped low-health sound, and an effect that follows the bar's edge.
        /// </summary>
        private GameObject m_panel;
        private UISprite m_sprBar;
        private UILabel m_labHp;
        private UISprite m_sprWarning;
        private GameObject m_effect;
        private UISprite m_icon;
        /// <summary>
        /// Seconds of forced warning flash left; set from outside through HUDWindow.warningTime and
        /// clamped at zero.
        /// </summary>
        private float m_warningTime;
        /// <summary>
        /// Whether the low-health loop is playing, so the sound starts and stops only on a change.
        /// </summary>
        private bool m_hpLow;

        public HpBar(GameObject go)
        {
            m_panel = go;
            m_sprBar = Utils.Find<UISprite>(m_panel, "spr_bar");
            m_labHp = Utils.Find<UILabel>(m_panel, "lab_hp");
            m_sprWarning = Utils.Find<UISprite>(m_panel, "spr_warning");
            m_icon = Utils.Find<UISprite>(m_panel, "Sprite");
        }

        public float warningTime
        {
            get { return m_warningTime; }
            set { m_warningTime = value; }
        }

        public UISprite hpIcon
        {
            get { return m_icon; }
        }

        public void OnUpdate()
        {
            if (Player.Instance == null)
            {
                return;
            }

            KupaoData.PlayerInfo playerInfo = Player.Instance.playerInfo;
            // The fill uses base hp only, while the label adds hpEx: hp 40, hpEx 10 and hpMax 100
            // give a fill of 0.4 and the text 50/100.
            float percent = playerInfo.hp / playerInfo.hpMax;
            m_sprBar.fillAmount = percent;
            m_labHp.text = string.Format("{0}/{1}", (int)(playerInfo.hp + playerInfo.hpEx), (int)playerInfo.hpMax);
            m_warningTime -= Time.deltaTime;
            m_warningTime = Mathf.Max(m_warningTime, 0);
            // The warning flashes while forced time remains, while hp is between 0 and 30 (both
            // excluded), or when a timed task is near its limit. Its alpha follows sin(2πt), one
            // cycle per second.
            if (m_warningTime > 0 || (playerInfo.hp < 30 && playerInfo.hp > 0) || IsTaskLowTime())
            {
                m_sprWarning.alpha = Mathf.Sin(Time.time * Mathf.PI * 2);
            }
            else
            {
                m_sprWarning.alpha = 0;
            }


            // 血低提示
            if (playerInfo.hp < 30 && playerInfo.hp > 0)
            {
                // Low hp uses the same band, 0 < hp < 30, so dropping to 0 stops the loop just as
                // recovering does.
                if (!m_hpLow)
                {
                    m_hpLow = true;
                    OnHpLow(true);
                }
            }
            else
            {
                if (m_hpLow)
                {
                    m_hpLow = false;
                    OnHpLow(false);
                }
            }

            // Places the effect at the end of the filled part, inside the sprite's padding. With
            // width 200, paddings 10 and 10 and percent 0.5 the offset is 10 + 180 × 0.5 = 100,
            // added to the bar's local x.
            if (m_effect != null && m_effect.activeSelf) 
            {


                Vector3 vec = m_effect.transform.localPosition;
                
                UISpriteData data = m_sprBar.GetAtlasSprite();
                float width = data.paddingLeft + ((float)m_sprBar.width - (data.paddingLeft + data.paddingRight)) * percent;
                vec.x = m_sprBar.transform.localPosition.x + width;
                m_effect.transform.localPosition = vec;
            }



       }

        /// <summary>
        /// True only in task mode, when the first star's condition is Fly_distance_time and fewer
        /// than 10 seconds are left. With arg2 = 60 it turns true after 50 game seconds.
        /// </summary>
        private bool IsTaskLowTime()
        {
            if (!Module<KupaoModeMgr>.Instance.taskMode)
            {
                return false;
            }

            KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
            ConfigDungeonData.Condition condition = mode.dungeonData.GetConditionByStar(0);
            if (condition.type != ObjectiveTypes.Fly_distance_time)
            {
                return false;
            }

            return Singleton<KupaoData>.Instance.gameSeconds > condition.arg2 - 10;
        }

        /// <summary>
        /// Starts or stops the looped low-energy sound; StopLoopAudioPlay is called without naming
        /// the clip.
        /// </summary>
        private void OnHpLow(bool low)
        {
            if (low)
            {
                SoundManager.PlayLoopAudio("player_energydown");
            }
            else
            {
                SoundManager.StopLoopAudioPlay();
            }
        }
    }
    #endregion

    #region 任务状态
    /// <summary>
    /// Shows the three star objectives of a task level; in other modes it creates no quests and its
    /// update returns early.
    /// </summary>
    private class QuestStatus
    {
        private GameObject m_panel;
        private UILabel m_labDesc;
        private UILabel m_labTips;
        private List<Quest> m_quests = new List<Quest>();

        public QuestStatus(GameObject go)
        {
            m_panel = go;
            // Star 0 uses the base Quest with a moving marker; stars 1 and 2 use Quest2, which
            // greys or lights its star and prints a description.
            if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                m_quests.Add(new Quest(0, Utils.Find(m_panel, "Quest1")));
                m_quests.Add(new Quest2(1, Utils.Find(m_panel, "Quest2")));
                m_quests.Add(new Quest2(2, Utils.Find(m_panel, "Quest3")));
            }
        }

        public bool show
        {
            get { return m_panel.activeSelf; }
            set { m_panel.SetActive(value); }
        }

        public void OnUpdate()
        {
            if (!Module<KupaoModeMgr>.Instance.taskMode)
            {
                return;
            }


            for (int i = 0; i < m_quests.Count; ++i)
            {
                m_quests[i].OnUpdate();
            }
        }


        /// <summary>
        /// Same effect as setting show; OnActive uses it to hide the panel during the first guide.
        /// </summary>
        public void SetActive(bool active)
        {
            m_panel.SetActive(active);
        }

        /// <summary>
        /// One star objective; its marker moves from its start position toward the star as the
        /// objective count approaches completeValue.
        /// </summary>
        private class Quest
        {
            protected int m_star;
            protected ConfigDungeonData m_cdd;
            protected ConfigDungeonData.Condition m_cond;
            protected GameObject m_panel;
            protected UISprite m_sprStar;
            private UISprite m_sprPoint;
            /// <summary>
            /// Captured at construction, so the lerp always starts from the prefab position.
            /// </summary>
            private Vector3 m_startPoint = Vector3.zero;
            protected GameObject m_effect;

            public Quest(int star, GameObject panel)
            {
                m_star = star;
                m_cdd = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData;
                m_cond = m_cdd.GetConditionByStar(star);
                m_panel = panel;
                m_sprStar = Utils.Find<UISprite>(m_panel, "spr_star");
                m_sprPoint = Utils.Find<UISprite>(m_panel, "spr_point");
                if (m_sprPoint != null)
                {
                    m_startPoint = m_sprPoint.transform.localPosition;
                }
            }

            public GameObject panel
            {
                get { return m_panel; }
            }

            public virtual void OnUpdate()
            {
                KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
                // Progress is capped at 1: at 30 of 120 the marker sits a quarter of the way
                // along, and at 150 of 120 it rests on the star.
                float percent = (float)mode.GetObjectiveNum(m_star) / (float)m_cond.completeValue;
                percent = Mathf.Min(percent, 1f);
                m_sprPoint.transform.localPosition = Vector3.Lerp(m_startPoint, m_sprStar.transform.localPosition, percent);

                // The first update of a timed-flight objective starts the shared quest timer with
                // its limit arg2; the show test keeps later frames from resetting it.
                if (m_cond.type == ObjectiveTypes.Fly_distance_time && !SingletonWindow<HUDWindow>.Instance.m_questTimer.show)
                {
                        SingletonWindow<HUDWindow>.Instance.m_questTimer.seconds = m_cond.arg2;
                        SingletonWindow<HUDWindow>.Instance.m_questTimer.show = true;
                }
            }
        }


        /// <summary>
        /// Objective shown with an icon and text; its star stays grey until CheckObjectiveStatus
        /// reports it met.
        /// </summary>
        private class Quest2 : Quest
        {
            private UILabel m_labDesc;
            private UISprite m_sprIcon;

            public Quest2(int star, GameObject panel)
                : base(star, panel)
            {
                m_labDesc = Utils.Find<UILabel>(m_panel, "lab_desc");
                m_sprIcon = Utils.Find<UISprite>(m_panel, "ico");
                m_sprStar.color = Color.gray;
                m_sprIcon.spriteName = m_cdd.GetIcon(star);
            }

            public override void OnUpdate()
            {
                KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
                Color oldColor = m_sprStar.color;
                if (mode.CheckObjectiveStatus(m_star))
                {
                    m_sprStar.color = Color.white;
                }
                else
                {
                    m_sprStar.color = Color.gray;
                }
                // Compares with the color from before this frame, so the effect plays only on the
                // switch from grey to white.
                if (m_sprStar.color != oldColor && m_sprStar.color == Color.white)
                {
                   Utils.PlayEffect(m_effect,true);
                }

                m_labDesc.text = m_cdd.GetTargetDes(m_star, mode.GetObjectiveNum(m_star));
            }
        }

    }

    #endregion

    /// <summary>
    /// Counts down the time left for a timed task, from a limit in seconds against
    /// KupaoData.gameSeconds; it shows only after a Quest has set its limit.
    /// </summary>
    private class QuestTimer
    {
        private GameObject m_panel;
        private UILabel m_labTime;
        private float m_seconds;
        /// <summary>
        /// Last second value at which the countdown sound played. Starting at 11 lets the first
        /// beep fire at 10 seconds or below, then once per whole second.
        /// </summary>
        private float m_lastPlayCountDownSndTime = 11;

        public QuestTimer(GameObject panel)
        {
            m_panel = panel;
            m_labTime = Utils.Find<UILabel>(m_panel, "lab_time");
        }

        public bool show
        {
            get { return m_panel.activeSelf; }
            set { m_panel.SetActive(value); }
        }

        public float seconds
        {
            set { m_seconds = value; }
        }

        /// <summary>
        /// Formats the remaining time: 75 s gives 01:15, 120 s gives 02:00 through the second
        /// branch since sec is 0, and 9.4 s gives 09. Under a minute it also beeps each second from
        /// 10 down.
        /// </summary>
        public void OnUpdate()
        {
            float second = m_seconds - Singleton<KupaoData>.Instance.gameSeconds;
            second = Mathf.Max(second, 0);

            int minute = (int)(second / 60);
            int sec = (int)(second - minute * 60);
            if (minute > 0 && sec > 0)
            {
                m_labTime.text = string.Format("{0:00}:{1:00}", minute, sec);
            }
            else if (minute > 0)
            {
                m_labTime.text = string.Format("{0:00}:00", minute);
            }
            else
            {
                m_labTime.text = string.Format("{0:00}", sec);

                if (sec <= 10 && m_lastPlayCountDownSndTime - sec >= 1)
                {
                    SoundManager.PlayAudio("sys_countdown2");
                    m_lastPlayCountDownSndTime = sec;
                }
            }
        }
    }

    /// <summary>
    /// One buff slot; the setter shows the icon and the rounded-up seconds left, or hides the slot
    /// for null.
    /// </summary>
    private class Status
    {
        private GameObject m_panel;
        private UISprite m_sprIcon;
        private UILabel m_labTime;
        private Buff m_buff;

        public Status(GameObject go)
        {
            m_panel = go;
            m_sprIcon = Utils.Find<UISprite>(m_panel, "spr_icon");
            m_labTime = Utils.Find<UILabel>(m_panel, "lab_time");
        }

        public Buff buff
        {
            get { return m_buff; }
            set
            {
                m_buff = value;
                Refresh();
            }
        }

        /// <summary>
        /// While a buff is set, this blanks the time label every frame, so the seconds written by
        /// Refresh last only until the next update.
        /// </summary>
        public void OnUpdate()
        {
            if (m_buff == null)
            {
                return;
            }

            m_labTime.text = string.Empty;
        }

        private void Refresh()
        {
            if (m_buff != null)
            {
                m_sprIcon.spriteName = m_buff.data.icon;
                // CeilToInt rounds up, so 2.1 seconds left shows as 3.
                m_labTime.text = Mathf.CeilToInt(m_buff.remainSeconds).ToString();
                m_panel.SetActive(true);
            }
            else
            {
                m_panel.SetActive(false);
            }
        }
    }

    #region 技能按钮
    /// <summary>
    /// Wraps a UI button: hooks its click and press events to virtual handlers and exposes enable
    /// and show, which call OnEnable or OnShow only when the state really changes.
    /// </summary>
    public class BaseButton
    {
        protected GameObject m_panel;
        protected UIButton m_button;

        public BaseButton(GameObject go)
        {
            m_panel = go;
            m_button = m_panel.GetComponent<UIButton>();
            // UIEventListener.Get fetches or adds the listener on the panel; assigning replaces
            // any earlier handler for these events.
            UIEventListener.Get(m_panel).onClick = OnClick;
            UIEventListener.Get(m_panel).onPress = OnPress;
        }

        public bool enable
        {
            get { return m_button.isEnabled; }
            set
            {
                if (m_button.isEnabled == value)
                {
                    return;
                }

                m_button.isEnabled = value;
                OnEnable(value);
            }
        }

        public bool show
        {
            get { return m_panel.activeSelf; }
            set
            {
                if (m_panel.activeSelf == value)
                {
                    return;
                }

                m_panel.SetActive(value);
                OnShow(value);
            }
        }

        protected virtual void OnClick(GameObject go)
        {
        }

        protected virtual void OnPress(GameObject go, bool press)
        {
        }

        protected virtual void OnEnable(bool enable)
        {
        }

        protected virtual void OnShow(bool show)
        {
        }
    }

    /// <summary>
    /// Skill button. Its icon fills with the player's energy and an overlay with the cooldown
    /// ratio, and a ready animation and effect play while the skill can be cast.
    /// </summary>
    public class SkillButton : BaseButton
    {
        private UISprite m_sprIcon;
        private UISprite m_sprEnergy;
        private UILabel m_labCd;
        private Skill m_skill;
        private GameObject m_effect;
        private GameObject m_tip;
        private UILabel m_labNum;
        private Animation m_ani;
        private UISprite m_sprIconBg;
        private bool m_playingAni;

        public SkillButton(GameObject go)
            : base(go)
        {
            m_sprIcon = Utils.Find<UISprite>(m_panel, "spr_icon");
            m_sprIconBg = Utils.Find<UISprite>(m_panel, "spr_icon_bg");
            m_sprEnergy = Utils.Find<UISprite>(m_panel, "spr_energy");
            m_labCd = Utils.Find<UILabel>(m_panel, "lab_cd");
            m_labNum = Utils.Find<UILabel>(m_panel, "lab_num");
            m_tip = Utils.Find(m_panel, "tip");
            m_ani = m_panel.GetComponent<Animation>();

            // The effect loads asynchronously, so m_effect stays null until the callback runs;
            // CanPlayAni treats null as not ready.
            Singleton<AssetMgr>.Instance.LoadEffect("ui_jinengzhunbei_effect01", (prefab) =>
            {
                m_effect = Utils.Instantiate(prefab, m_panel.transform);
                Utils.PlayEffect(m_effect, false);
            });
        }

        public Skill skill
        {
            get { return m_skill; }
            set
            {
                m_skill = value;
                Refresh();
            }
        }

        public void OnUpdate()
        {
            if (m_skill == null || Player.Instance == null)
            {
                return;
            }

            float energy = Player.Instance.playerInfo.energyPercent;
            m_sprIcon.fillAmount = energy;
            // cdSeconds divided by cooldown: 2 of 8 seconds gives a fill of 0.25.
            float cd = m_skill.cdSeconds / m_skill.data.cooldown;
            m_sprEnergy.fillAmount = cd;

            // m_playingAni makes the animation start once each time the skill becomes ready, and
            // makes the effect stop once when that state ends.
            if (CanPlayAni())
            {
                if (!m_playingAni)
                {
                    m_ani.Play();
                    // The effect starts after a delay of 150 in Scheduler units (the QTE code
                    // passes seconds × 1000). CanPlayAni is checked again at that moment, so a
                    // skill spent in between does not light up.
                    Scheduler.RegisterEvent(150f, delegate()
                    {
                        Utils.PlayEffect(m_effect, CanPlayAni());
                    })
;
                    m_playingAni = true;
                }
            }
            else
            {
                if (m_playingAni)
                {
                    if (m_effect != null && m_effect.activeSelf)
                    {
                        Utils.PlayEffect(m_effect, false);
                    }
                    m_playingAni = false;
                }
            }
        }

        /// <summary>
        /// Ready means: a skill is assigned, the effect has loaded, the skill is off cooldown and
        /// energy is full.
        /// </summary>
        private bool CanPlayAni()
        {
            return m_skill != null && m_effect != null && !m_skill.isCD && Player.Instance.playerInfo.energyFull;
        }

        /// <summary>
        /// Casts on press-down only, after checking that the skill is idle and off cooldown, the
        /// player is alive and neither jumping nor rolling, and energy is full. Casting spends 100
        /// energy and refreshes every skill button.
        /// </summary>
        protected override void OnPress(GameObject go, bool press)
        {
            if (!press)
            {
                return;
            }

            if (m_skill == null || m_skill.isCasting || m_skill.isCD)
            {
                return;
            }

            if (Player.Instance.isDead || Player.Instance.isJump || Player.Instance.isRoll)
            {
                return;
            }

            if (!Player.Instance.playerInfo.energyFull)
            {
                return;
            }

            Player.Instance.playerInfo.AddEnergy(-100);
            m_skill.Cast();
            SoundManager.PlayAudio("player_skill");

            Player.Instance.PlaySkillVoice();
            SingletonWindow<HUDWindow>.Instance.RefreshSkills();
        }

        protected override void OnEnable(bool enable)
        {
            base.OnEnable(enable);
        }

        /// <summary>
        /// Simulates a tap; the release half returns at once, so only the press matters.
        /// </summary>
        public void Click()
        {
            OnPress(null, true);
            OnPress(null, false);
        }

        /// <summary>
        /// Expects a non-null skill; the count label shows how many of item 21005 are held.
        /// </summary>
        private void Refresh()
        {
            m_sprIcon.spriteName = m_skill.data.icon;
            m_sprIconBg.spriteName = m_skill.data.icon;
            m_labNum.text = string.Format("{0}", GameData.GetItemNum(21005));
        }
    }
    #endregion

    /// <summary>
    /// Function button. Once shown, five taps within three seconds remove buff 14097 and add buff
    /// 14091; otherwise the button hides itself when the three seconds run out.
    /// </summary>
    private class FuncButton : BaseButton
    {
        private int m_tapCount;
        private float m_tapTime;

        public FuncButton(GameObject go)
            : base(go)
        {
        }

        public void OnUpdate()
        {
            // Tested before the timeout, so a fifth tap on the last frame still counts.
            if (m_tapCount >= 5)
            {
                Player.Instance.RemoveBuff((Buff buff) => { return buff.buffId == 14097; });
                Player.Instance.AddBuff(14091);
                show = false;
            }
            else if (Time.time - m_tapTime > 3f)
            {
                show = false;
            }
        }

        protected override void OnClick(GameObject go)
        {
            base.OnClick(go);
            // The window is measured from the moment the button was shown, not from the last tap.
            if (Time.time - m_tapTime < 3f)
            {
                ++m_tapCount;
            }
        }

        /// <summary>
        /// Resets the counters each time the button becomes visible; hiding leaves them as they
        /// are.
        /// </summary>
        protected override void OnShow(bool show)
        {
            base.OnShow(show);
            if (show)
            {
                m_tapCount = 0;
                m_tapTime = Time.time;
            }
        }
    }

    #region 复活操作
    /// <summary>
    /// Revive or add-time dialog shown after a failed run. A 6.9-second countdown in real time, not
    /// affected by time scale, offers one set of buttons and then replaces them with an exit
    /// button. m_lastTime doubles as a run flag: zero freezes the countdown, and diff_Time keeps
    /// the elapsed time so a shop detour can resume it.
    /// </summary>
    private class ReviveDialog : DialogBase
    {
        private const float TimeMax = 6.9f;//复活界面倒计时
        private UILabel m_labTime;
        private UISprite m_sprTime;
        private UILabel m_labContent;
        private GameObject m_btnFreeRevive;
        private GameObject m_btnDiamondRevive;
        private GameObject m_btnTehuiRevive;
        private GameObject m_btnPurchaseTime;
        private GameObject m_btnExit;
        /// <summary>
        /// Real time at which the countdown started, shifted forward on resume; 0 means stopped.
        /// </summary>
        private float m_lastTime;
        /// <summary>
        /// Seconds skipped by tapping the background mask, one per tap.
        /// </summary>
        private float m_advanceTime;
        private float m_tick;
        private int m_tick_2;
        /// <summary>
        /// Number of diamond revive offers shown so far; GetDiamondReviveCost is based on it.
        /// </summary>
        private int m_diamondReviveCount;
        private float diff_Time;
        private UISlider m_progress;
        private bool m_purchaseTime;

        public ReviveDialog(GameObject go)
            : base(go)
        {
            Register("BackgroundMask").onClick = OnClickMask;
            Register("btn_free").onClick = OnClickFree;
            Register("btn_revive").onClick = OnClickRevive;
            Register("btn_tehui").onClick = OnClickTehui;
            Register("btn_exit").onClick = OnClickExit;
            Register("btn_addtime").onClick = OnClickPurchaseTime;
            m_labTime = Find<UILabel>("lab_time");
            m_sprTime = Find<UISprite>("spr_time");
            m_labContent = Find<UILabel>("lab_content");
            m_btnFreeRevive = Find("btn_free");
            m_btnDiamondRevive = Find("btn_revive");
            m_btnTehuiRevive = Find("btn_tehui");
            m_btnPurchaseTime = Find("btn_addtime");
            m_btnExit = Find("btn_exit");
            m_progress = Find<UISlider>("ProgressBar");
        }

        public bool purchaseTime
        {
            get { return m_purchaseTime; }
            set { m_purchaseTime = value; }
        }

        /// <summary>
        /// Resets the countdown, writes the content label and picks the visible buttons before
        /// opening: add-time when purchaseTime is set, the free revive while reviveCount is above
        /// zero, and otherwise the diamond revive.
        /// </summary>
        public override void Open()
        {
            m_tick = TimeMax;
            m_tick_2 = Mathf.FloorToInt(TimeMax);
            m_advanceTime = 0f;
            m_labTime.text = m_tick.ToString();
            m_lastTime = Time.realtimeSinceStartup;
            m_btnExit.SetActive(false);
            if (m_progress != null)
            {
                // Progress counts 7 as full, so 6.9 seconds shows as about 0.99.
                m_progress.value = m_tick * 1f / 7;
            }

            if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
                ConfigDungeonData.Condition condition = mode.dungeonData.GetConditionByStar(0);
                // Distance left to the first star's completeValue, never negative: 1000 needed
                // with 820 run gives 180.
                int value = condition.completeValue - (int)Singleton<KupaoData>.Instance.GetTotalDistance();
                value = Mathf.Max(value, 0);
                if (m_purchaseTime)
                {
                    m_labContent.text = string.Format("离终点只差{0}米了，快点加时吧！", value);
                }
                else
                {
                    m_labContent.text = string.Format("离终点只差{0}米了！", value);
                }
            }
            else
            {
                // A positive value means the last high score is still ahead; otherwise the label
                // shows by how much it was beaten.
                int score = GameData.resultData.LastKuapoHighScore - Singleton<KupaoData>.Instance.GetTotalScore(true);
                if (score > 0)
                {
                    m_labContent.text = string.Format("差{0}分可超越历史最佳", score);
                }
                else
                {
                    m_labContent.text = string.Format("已超越历史最佳{0}分", -score);
                }
            }

            bool needDiamondRevive = false;

            KupaoModeInfinite km = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
            if (m_purchaseTime)
            {
                m_btnFreeRevive.SetActive(false);
                m_btnDiamondRevive.SetActive(false);
                m_btnTehuiRevive.SetActive(false);
                m_btnPurchaseTime.SetActive(true);
                ConfigConstantData configConstantData = ConfigConstantDataMgr.Get("kupao_revive_time");
                Utils.Find<UILabel>(m_btnPurchaseTime, "dec").text = string.Format("增加{0}秒时间", configConstantData.value);
                configConstantData = ConfigConstantDataMgr.Get("kupao_revive_cost");
                Utils.Find<UILabel>(m_btnPurchaseTime, "num").text = string.Format("{0}", configConstantData.value);
            }
            else if (km.reviveCount > 0)
            {
                m_btnFreeRevive.SetActive(true);
                m_btnDiamondRevive.SetActive(false);
                m_btnTehuiRevive.SetActive(false);
                m_btnPurchaseTime.SetActive(false);
            }
            else if (!needDiamondRevive)
            {
                // Counted on each diamond offer, so the second offer costs 40 and the fifth
                // reaches the cap of 100.
                m_diamondReviveCount++;
                m_btnFreeRevive.SetActive(false);
                m_btnDiamondRevive.SetActive(true);
                m_btnTehuiRevive.SetActive(false);
                m_btnPurchaseTime.SetActive(false);
                Utils.Find<UILabel>(m_btnDiamondRevive, "lab_cost").text = GetDiamondReviveCost().ToString();
            }
            else
            {
                m_btnFreeRevive.SetActive(false);
                m_btnDiamondRevive.SetActive(false);
                m_btnTehuiRevive.SetActive(true);
                m_btnPurchaseTime.SetActive(false);
            }

            base.Open();
        }

        /// <summary>
        /// Moves the countdown forward in real time while m_lastTime is positive. Elapsed time is
        /// now − start + skipped seconds, capped at 6.9, and the label and fills show what is left.
        /// At the end the revive buttons are swapped for the exit button, only once, guarded by the
        /// exit button's active state.
        /// </summary>
        public void OnUpdate()
        {
            if (m_lastTime > 0)
            {
                float time = Time.realtimeSinceStartup - m_lastTime + m_advanceTime;
                time = Mathf.Min(time, TimeMax);
                if (time < TimeMax)
                {
                    float value = TimeMax - time;
                    int t = Mathf.FloorToInt(value);
                    if (m_tick != value)
                    {
                        m_tick = value;
                    }
                    // OnTickSound fires once per whole-second boundary, for example when the
                    // remaining 5.02 drops to 4.98.
                    if (m_tick_2 != t)
                    {
                        m_tick_2 = t;
                        OnTickSound();
                    }

                    m_labTime.text = m_tick.ToString();
                    m_sprTime.fillAmount = value / TimeMax;
                    if (m_progress != null)
                    {
                        m_progress.value = m_tick * 1f / 7;
                    }
                }
                else
                {
                    if (!m_btnExit.activeSelf)
                    {
                        m_labTime.text = "0";
                        m_sprTime.fillAmount = 0; m_btnFreeRevive.SetActive(false);
                        m_btnDiamondRevive.SetActive(false);
                        m_btnTehuiRevive.SetActive(false);
                        m_btnExit.SetActive(true);
                        m_btnPurchaseTime.SetActive(false);
                        if (m_progress != null)
                        {
                            m_progress.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when no purchase time is stored, or when the current month or day number is
        /// greater than the stored one. For example, stored on the 5th, it is true again from the
        /// 6th of the same month.
        /// </summary>
        public bool IsShowPurchaseTimestamp()
        {
            string key = string.Format("purchase_timestamp_{0}", SystemInfo.deviceUniqueIdentifier);
            if (PlayerPrefs.HasKey(key))
            {
                Logger.Debug("key == " + key);
                int timestamp = PlayerPrefs.GetInt(key);
                DateTime oldTime = Singleton<Clock>.Instance.GetTime(timestamp);
                int now = Utils.UnixNowTicksInSecond();
                DateTime nowTime = Singleton<Clock>.Instance.GetTime(now);

                return nowTime.Month > oldTime.Month || nowTime.Day > oldTime.Day;
            }
            else
            {
                return true;
            }
        }

        // MASK
        private void OnClickMask(GameObject go)
        {
            // Each tap on the mask skips one second of the countdown.
            ++m_advanceTime;
        }

        // 免费复活
        private void OnClickFree(GameObject go)
        {
            // A free revive uses up one of the mode's revive counts and resumes play; clicks are
            // ignored when none remain.
            KupaoModeInfinite km = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
            if (km.reviveCount <= 0)
            {
                return;
            }
            km.reviveCount -= 1;
            km.ReviveContinuePlay();
        }

        // 钻石复活
        private void OnClickRevive(GameObject go)
        {
            // With enough diamonds, the countdown stops, play resumes, and the cost is deducted
            // and reported. Otherwise the countdown is frozen and either a bound purchase offer
            // (inside the bind time, with a valid id and data) or a prompt to open the diamond
            // shop is shown. Closing either, or coming back from the shop, restarts the countdown
            // from the frozen point.
            int cost = GetDiamondReviveCost();
            if (cost <= GameData.diamond)
            {
                m_lastTime = 0f;
                Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().ReviveContinuePlay();
                GameData.diamond -= cost;
                PluginRequest.Instance.ConsumeItem("1", "钻石", cost, "游戏中复活");
            }
            else
            {
                diff_Time = Time.realtimeSinceStartup - m_lastTime;
                m_lastTime = 0f;

                // Looks up a purchase bound to the missing amount: a cost of 60 with 25 diamonds
                // asks for 35.
                int purchId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, cost - GameData.diamond);
                ConfigPurchaseData curpurchdata = ConfigPurchaseDataMgr.Get(purchId);
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchId != 0 && curpurchdata != null)
                {
                    ConfigTipsData config = ConfigTipsDataMgr.Get(10029);
                    // The price is in hundredths and integer-divided for display, so 600 shows as
                    // 6.
                    MessageBox.Open(config.caption, string.Format(config.content, curpurchdata.name), string.Format("{0}元", (curpurchdata.price / 100)),
                        null, MessageBox.Mode.Ok, (args) =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = curpurchdata;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
                            PluginRequest.Instance.Purchase(curpurchdata, string.Empty);
                        }, null, () =>
                        {
                            // Restores the start time so that the elapsed time equals diff_Time
                            // again and the countdown continues where it froze.
                            m_lastTime = Time.realtimeSinceStartup - diff_Time;
                        });
                }
                else
                {
                    ConfigTipsData config = ConfigTipsDataMgr.Get(10004);
                    MessageBox.Open(config.caption, config.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, (args) =>
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, () =>
                            {
                                m_lastTime = Time.realtimeSinceStartup - diff_Time;
                            }, false);
                    }, null, () =>
                    {
                        m_lastTime = Time.realtimeSinceStartup - diff_Time;
                    });
                }

            }
        }

        private void OnClickTehui(GameObject go)
        {
        }

        /// <summary>
        /// Add-time counterpart of OnClickRevive: the price comes from the kupao_revive_cost
        /// constant, success calls PurchaseTimeAndPlay, and a platform purchase is tagged
        /// Action_PurchaseRevive instead of Action_Revive.
        /// </summary>
        private void OnClickPurchaseTime(GameObject go)
        {
            ConfigConstantData configConstantData = ConfigConstantDataMgr.Get("kupao_revive_cost");
            int cost = int.Parse(configConstantData.value);
            if (cost <= GameData.diamond)
            {
                m_lastTime = 0f;
                Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().PurchaseTimeAndPlay();
                GameData.diamond -= cost;
                PluginRequest.Instance.ConsumeItem("1", "钻石", cost, "游戏中复活");
            }
            else
            {
                diff_Time = Time.realtimeSinceStartup - m_lastTime;
                m_lastTime = 0f;

                int purchId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, cost - GameData.diamond);
                ConfigPurchaseData curpurchdata = ConfigPurchaseDataMgr.Get(purchId);
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchId != 0 && curpurchdata != null)
                {
                    ConfigTipsData config = ConfigTipsDataMgr.Get(10029);
                    MessageBox.Open(config.caption, string.Format(config.content, curpurchdata.name), string.Format("{0}元", (curpurchdata.price / 100)),
                        null, MessageBox.Mode.Ok, (args) =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = curpurchdata;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_PurchaseRevive;
                            PluginRequest.Instance.Purchase(curpurchdata, string.Empty);
                        }, null, () =>
                        {
                            m_lastTime = Time.realtimeSinceStartup - diff_Time;
                        });
                }
                else
                {
                    ConfigTipsData config = ConfigTipsDataMgr.Get(10004);
                    MessageBox.Open(config.caption, config.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, (args) =>
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, () =>
                        {
                            m_lastTime = Time.realtimeSinceStartup - diff_Time;
                        }, false);
                    }, null, () =>
                    {
                        m_lastTime = Time.realtimeSinceStartup - diff_Time;
                    });
                }

            }
        }

        // 退出
        private void OnClickExit(GameObject go)
        {
            // Closes first. Turning down extra time hands control back to the task mode; any other
            // exit stops all audio and music, restores time scale and opens the result window for
            // the current mode.
            Close();
            if (m_purchaseTime)
            {
                Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().RejectPurchaseTime();
            }
            else
            {
                SoundManager.StopLoopAudioPlay();
                SoundManager.StopLoopAudioPlay2();
                SoundManager.StopMusic();
                KupaoModeInfinite.DisableSceneObjects(true);
                Time.timeScale = 1;

                if (Module<KupaoModeMgr>.Instance.infiniteMode)
                {
                    SingletonWindow<KupaoResultWindow>.Instance.OpenOffReward(false);
                }
                else if (Module<KupaoModeMgr>.Instance.taskMode)
                {
                    SingletonWindow<LevelResultWindow>.Instance.OpenOffReward(false);
                }
            }
        }

        /// <summary>
        /// 20 diamonds per offer shown so far, capped at 100: 1 offer costs 20, 3 cost 60, and 7
        /// reach the cap of 100.
        /// </summary>
        public int GetDiamondReviveCost()
        {
            int cost = 20 * m_diamondReviveCount;

            cost = Mathf.Min(cost, 100);

            return cost;
        }

        private void OnTickSound()
        {
        }
        /// <summary>
        /// Resumes the countdown from diff_Time, as happens after closing a purchase prompt.
        /// </summary>
        public void RefreshReviveCountTime()
        {
            m_lastTime = Time.realtimeSinceStartup - diff_Time;
        }
    }
    #endregion

    #region 暂停对话框
    /// <summary>
    /// Pause menu listing up to three daily tasks with their in-run progress; it mutes audio on
    /// open and resumes through the ready countdown.
    /// </summary>
    private class PauseDialog : DialogBase
    {
        public PauseDialog(GameObject go)
            : base(go)
        {
            Register("btn_resume").onClick = OnClickResume;
            Register("btn_quit").onClick = OnClickQuit;
        }

        /// <summary>
        /// Refreshes the three task rows each time the dialog opens. Rows without a task are
        /// hidden, and the empty note shows only when there are no tasks at all.
        /// </summary>
        void Init()
        {
            GameObject m_giftItem1 = Find("QuestInfos/GiftItem1");
            GameObject m_giftItem2 = Find("QuestInfos/GiftItem2");
            GameObject m_giftQuest3 = Find("QuestInfos/GiftItem3");
            RefleshItem(m_giftItem1, GameData.GetTaskNum() <= 0 ? null : GameData.GetTask(0));
            RefleshItem(m_giftItem2, GameData.GetTaskNum() <= 1 ? null : GameData.GetTask(1));
            RefleshItem(m_giftQuest3, GameData.GetTaskNum() <= 2 ? null : GameData.GetTask(2));

            Find("Bg/None").gameObject.SetActive(GameData.GetTaskNum() <= 0);
            Find("Bg/None").gameObject.GetComponent<UILabel>().text = ConfigTipsDataMgr.Get(10030).content;
        }

        /// <summary>
        /// Uses the temporary in-run count: the slider takes num/max, and the count text is clamped
        /// to max, so 7 of 5 reads 5/5. The flag shows once num reaches max.
        /// </summary>
        private void RefleshItem(GameObject giftItem, TaskItemData taskItemData)
        {
            giftItem.SetActive(taskItemData != null);
            if (taskItemData == null)
                return;
            int num = taskItemData.GetTemporaryNum();
            ConfigDailyQuestData configDailyQuestData = ConfigDailyQuestDataMgr.Get(taskItemData.id);
            giftItem.transform.Find("desc").gameObject.GetComponent<UILabel>().text = configDailyQuestData.desc;
            giftItem.transform.Find("Slider/Sprite").gameObject.GetComponent<UISlider>().value = num * 1f / taskItemData.max;
            giftItem.transform.Find("Slider/num").gameObject.GetComponent<UILabel>().text = string.Format("{0}/{1}", num <= taskItemData.max ? num : taskItemData.max, taskItemData.max);
            giftItem.transform.Find("flag").gameObject.SetActive(num >= taskItemData.max);
            giftItem.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(configDailyQuestData.reward_baseid).icon;
            giftItem.transform.Find("num").gameObject.GetComponent<UILabel>().text = string.Empty + configDailyQuestData.reward_num;
        }

        public override void Open()
        {
            base.Open();

            Init();
            // Muted after base.Open; ReadyDialog.Open and the quit path set the volume back to
            // full.
            AudioListener.volume = 0f;
        }

        /// <summary>
        /// Resume does not restart play directly; it opens the ready countdown, whose Close calls
        /// Play.
        /// </summary>
        private void OnClickResume(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();
            SingletonWindow<HUDWindow>.Instance.m_readyDlg.Open();
            Close();
        }

        private void OnClickQuit(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();

            ConfigTipsData config = ConfigTipsDataMgr.Get(10030);
            // The first callback acts like resume. The last one leaves the run: it reports the
            // exit to the plugin according to the mode, restores volume and time scale, clears the
            // result-window return flags and switches to the main game state.
            MessageBox.Open(config.caption, config.content.Replace("\\n", "\n"), "取消", "退出", MessageBox.Mode.OkCancel, (args) =>
            {
                SingletonWindow<HUDWindow>.Instance.m_readyDlg.Open();
                Close();
            }, null, () =>
            {
                Close();
                if (Module<KupaoModeMgr>.Instance.infiniteMode)
                {
                    PluginRequest.Instance.OnEvent("无尽模式退出");
                }
                else if (Module<KupaoModeMgr>.Instance.taskMode)
                {
                    PluginRequest.Instance.CancelLevel(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id.ToString());
                }

                AudioListener.volume = 1f;
                Time.timeScale = 1f;
                LevelResultWindow.ReturnToMap = false;
                KupaoResultWindow.ReturnToMain = false;
                Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
                GuideWindow.CheckPauseQuit();
            });
        }
    }
    #endregion

    #region 准备操作
    /// <summary>
    /// Three-second countdown before play resumes. It runs at 1.5 times real time, so it lasts
    /// about two real seconds, and closing it starts play.
    /// </summary>
    private class ReadyDialog : DialogBase
    {
        private const float TimeMax = 3f;//开始倒计时
        private UILabel m_labTime;
        private float m_lastTime;

        public ReadyDialog(GameObject go)
            : base(go)
        {
            m_labTime = Find<UILabel>("lab_num");
        }

        /// <summary>
        /// Restores the volume muted by the pause dialog, shows 3 and beeps once.
        /// </summary>
        public override void Open()
        {
            AudioListener.volume = 1f;
            m_labTime.text = Mathf.CeilToInt(TimeMax).ToString();
            m_lastTime = Time.realtimeSinceStartup;

            SoundManager.PlayAudio("sys_countdown2");
            base.Open();
        }

        /// <summary>
        /// Every close, including the automatic one at the end of the countdown, calls Play on the
        /// mode and stops the countdown by zeroing m_lastTime.
        /// </summary>
        public override void Close()
        {
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Play();
            m_lastTime = 0;
            base.Close();
            AudioListener.volume = 1f;
        }

        public void OnUpdate()
        {
            if (m_lastTime > 0)
            {
                // Real seconds times 1.5: after 0.4 s the value is 0.6, so the label shows
                // ceil(2.4) = 3. A beep plays only when the shown digit changes.
                float time = (Time.realtimeSinceStartup - m_lastTime) * 1.5f;
                time = Mathf.Min(time, TimeMax);
                if (time < TimeMax)
                {
                    string value = Mathf.CeilToInt(TimeMax - time).ToString();
                    if (m_labTime.text != value)
                    {
                        m_labTime.text = value;
                        SoundManager.PlayAudio("sys_countdown2");
                    }
                }
                else
                {
                    Close();
                }
            }
        }
    }
    #endregion

    #region 购买对话框
    /// <summary>
    /// Pauses the mode while open and calls Play on the mode when closed.
    /// </summary>
    private class PurchaseDialog : DialogBase
    {
        private int m_itemId;
        private bool m_sync = true;

        public PurchaseDialog(GameObject go) : base(go)
        {
            Register("btn_close").onClick = OnClickClose;
            Register("btn_purchase").onClick = OnClickPurchase;
        }

        public int itemId
        {
            get { return m_itemId; }
            set
            {
                m_itemId = value;
                Refresh();
            }
        }

        private void OnClickClose(GameObject go)
        {
            Close();
        }

        private void OnClickPurchase(GameObject go)
        {
        }

        public override void Open()
        {
            m_sync = true;
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Pause(true,true);
            base.Open();
        }

        public override void Close()
        {
            base.Close();
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Play();
        }

        protected override void Refresh()
        {
        }

        /// <summary>
        /// Replays the Tips alpha and position tweens from the start and makes the node visible.
        /// </summary>
        public void ShowTips()
        {
            GameObject go = Find("Tips");
            TweenAlpha alpha = go.GetComponent<TweenAlpha>();
            alpha.ResetToBeginning();
            alpha.PlayForward();
            TweenPosition position = go.GetComponent<TweenPosition>();
            position.ResetToBeginning();
            position.PlayForward();
            go.SetActive(true);
        }
    }
    #endregion

    #region 闪屏
    /// <summary>
    /// Full-screen fade used around a change of scene: it fades in, runs the handle, then clears.
    /// Its coroutines run on the HUD window, because this helper is not a component.
    /// </summary>
    private class Transition : DialogBase
    {
        private const float AlphaValMin = 0.01f;
        private UISprite m_sprTransition;
        private Utils.VoidHandle m_handle;

        public Transition(GameObject go)
            : base(go)
        {
            m_sprTransition = Find<UISprite>("spr_transition");
        }

        public Utils.VoidHandle handle
        {
            set { m_handle = value; }
        }

        public override void Open()
        {
            base.Open();
            SingletonWindow<HUDWindow>.Instance.StartCoroutine(Job());
        }

        public void Open2() 
        {
            base.Open();
            SingletonWindow<HUDWindow>.Instance.StartCoroutine(Job2());
        }

        /// <summary>
        /// Fades in at 1 alpha per second of scaled time (about one second), runs the handle, then
        /// fades out at 2 per second (about half a second) and closes.
        /// </summary>
        private IEnumerator Job()
        {
            m_sprTransition.alpha = AlphaValMin;
            while (m_sprTransition.alpha < 1f)
            {
                m_sprTransition.alpha += Time.deltaTime;
                m_sprTransition.alpha = Mathf.Min(m_sprTransition.alpha, 1f);
                yield return null;
            }

            // The handle runs inside try/catch, so an exception is logged and the fade-out and
            // Close still happen.
            try
            {
                if (m_handle != null)
                {
                    m_handle();
                }
            }
            catch (Exception e)
            {
                Logger.Error("Transition exception {0}", e.Message);
            }

            while (m_sprTransition.alpha > AlphaValMin)
            {
                m_sprTransition.alpha -= Time.deltaTime * 2f;
                m_sprTransition.alpha = Mathf.Max(m_sprTransition.alpha, AlphaValMin);
                yield return null;
            }

            Close();
        }

        /// <summary>
        /// Slower fade-in at 0.5 per second, about two seconds. The finally block resets alpha and
        /// closes right after the handle, with no fade-out.
        /// </summary>
        private IEnumerator Job2() 
        {
            m_sprTransition.alpha = AlphaValMin;
            while (m_sprTransition.alpha < 1f)
            {
                m_sprTransition.alpha += Time.deltaTime * 0.5f;
                m_sprTransition.alpha = Mathf.Min(m_sprTransition.alpha, 1f);
                yield return null;
            }

            try
            {
                if (m_handle != null)
                {
                    m_handle();
                }
            }
            catch (Exception e)
            {
                Logger.Error("Transition exception {0}", e.Message);
            }finally 
            {
                AfterJobTwo();
            }

           
        }

        private  void AfterJobTwo() 
        {
             m_sprTransition.alpha = AlphaValMin;
             Close();
        }
    }
    #endregion

    #region 友情钥匙对话框
    /// <summary>
    /// Shows the offer for the character given by PlayerId, with the bonuses of ItemId. Both must
    /// be set before Open, and Close resumes play.
    /// </summary>
    private class FriendShipDialog : DialogBase
    {
        private int playerId;
        private int itemId;
	
        public FriendShipDialog(GameObject go) : base(go)
        {
            Register("btn_save").onClick = OnClickSave;
            Register("btn_close").onClick = OnClickQuit;
        }

        public int PlayerId 
        {
            set { playerId = value; }
            get { return playerId;}
        }

        public int ItemId
        {
            set { itemId = value; }
            get { return itemId; }
        }

        /// <summary>
        /// Fills the dialog from config: the rich-text note, the first skill listed for PlayerId's
        /// job, a tips text with ItemId's gold and hp bonuses, the price, and the portrait.
        /// </summary>
        void Init()
        {
            //设置富文本
            ConfigConstantData configConstantData = ConfigConstantDataMgr.Get("save_info");
            if (configConstantData != null)
            {
                Find<UILabel>("sp/Label").text = configConstantData.value;
            }

            //填充技能面板资料
            ConfigSkillData skilldata = ConfigSkillDataMgr.GetByJob(PlayerId)[0];
            Find<UISprite>("skill/skillicon").spriteName = skilldata.icon;
            Find<UILabel>("skill/lb_name").text = skilldata.name;
            configConstantData = ConfigConstantDataMgr.Get("save_skill_info");
            if (configConstantData != null)
            {
                (Find<UILabel>("skill/lb_tips") as TextPicture_UILabel).srcText = string.Format(configConstantData.value,
                    ConfigItemDataMgr.Get(ItemId).gold_add, ConfigItemDataMgr.Get(ItemId).hp_add);
            }
 
            //填充获取本次物品价格
            ConfigPlayerData playerdata = ConfigPlayerDataMgr.Get(PlayerId);
            // save_cost holds a flag, an item id and an amount; when the flag is 1 the price shows
            // that item's icon and amount, and any other flag hides the price.
            if (playerdata.save_cost[0] == 1)
            {
                Find<UISprite>("sp_price").spriteName = ConfigItemDataMgr.Get(playerdata.save_cost[1]).icon;
                Find<UILabel>("sp_price/lb_price").text = string.Format("{0}", playerdata.save_cost[2]);
                Find<UISprite>("sp_price").gameObject.SetActive(true);
            }
            else
            {
                Find<UISprite>("sp_price").gameObject.SetActive(false);
            }
            Utils.SetUITexture(Find<UITexture>("PlayerIcon"), playerdata.save_icon, false); 
        }

        public override void Open()
        {
                base.Open();
                Init();
        }

        public override void Close()
        {
            base.Close();
            Logger.Debug("Close");
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Play();
        }

        private void OnClickSave(GameObject go) 
        {
        }

        private void OnClickQuit(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();
            Close();
        }

        public void BuySuc()
        {
        }
    }
    #endregion

    /// <summary>
    /// Boss health bar; opening resets it to full (100%), and Hit shows the foreground bar and
    /// notes when the hit landed.
    /// </summary>
    private class BossBloodDialog : DialogBase
    {
        private UISlider progress_blood_bg;
        private UISlider progress_blood;
        private UISprite spr_time;
        private UILabel lb_spr_time;
        private float m_lastTime;
        private float m_advanceTime;
        private float TimeMax = 1.0f;
        private float m_tick;
        private int m_tick_2;
        private float cur_blood;
        private float m_init_bloodpresent = 1f;
        private float max_blood = 3f;

        public BossBloodDialog(GameObject go) : base(go)
        {
            progress_blood_bg = Find<UISlider>("progress_blood_bg");
            progress_blood = Find<UISlider>("progress_blood");
            spr_time =  Find<UISprite>("progress_blood/spr_time");
            lb_spr_time = Find<UILabel>("progress_blood_bg/Progress");
        }

        public override void Open()
        {
            base.Open();
            Init();
        }

        private void Init()
        {
            m_tick = TimeMax;
            m_tick_2 = Mathf.FloorToInt(TimeMax);
            m_init_bloodpresent = 1f;
            cur_blood = max_blood;
            m_advanceTime = 0f;
            progress_blood.gameObject.SetActive(false);
            if (progress_blood_bg != null)
            {
                progress_blood_bg.value = 1.0f;
            }
            lb_spr_time.text = "100%";
        }

        public void OnUpdate()
        {
        }

        /// <summary>
        /// Records the real time of the hit, resets the whole-second tick and shows the foreground
        /// bar.
        /// </summary>
        public void Hit()
        {
            m_lastTime = Time.realtimeSinceStartup;
            m_tick_2 = Mathf.FloorToInt(TimeMax);
            if (progress_blood != null)
            {
                progress_blood.gameObject.SetActive(true);
            }
        }

        public override void Close()
        {
            base.Close();
        }
    }

    #region 连击
    /// <summary>
    /// Shows the combo count briefly after each hit. Each call restarts the tweens, so the panel
    /// hides about 0.3 seconds after the last call.
    /// </summary>
    private class ComboText
    {
        private GameObject m_panel;
        private UILabel m_labCombo;
        private UILabel m_labNum;

        public ComboText(GameObject panel)
        {
            m_panel = panel;
            m_panel.SetActive(false);
            m_labCombo = Utils.Find<UILabel>(m_panel, "lab_combo");
            m_labNum = Utils.Find<UILabel>(m_panel, "lab_num");
        }

        public Vector3 position
        {
            get { return m_labCombo.transform.position; }
        }

        public void OnUpdate()
        {
        }

        public void ShowCombo(int combo, int score)
        {
            // The combo caption is tweened only when the panel was hidden, so a running streak
            // does not restart it.
            if (!m_panel.activeSelf)
            {
                m_panel.SetActive(true);
                m_labCombo.transform.DOKill(false);
                m_labCombo.transform.localScale = Vector3.one;
                m_labCombo.transform.DOScale(1, 0.2f);
            }
            m_labNum.text = string.Format("{0}", combo);
            m_labNum.transform.DOKill(false);
            m_labNum.transform.localScale = Vector3.one;
            // The 0.2 s scale and the 0.1 s move to the current position act as a timer before
            // hiding; DOKill on the next call cancels the chain.
            m_labNum.transform.DOScale(1.0f, 0.2f).OnComplete(() =>
            {
                Vector3 pos = m_labNum.transform.position;
                m_labNum.transform.DOMove(pos, 0.1f).OnComplete(() =>
                {
                    m_panel.SetActive(false);
                });
            });
        }
    }
    #endregion

    #region QTE
    /// <summary>
    /// Quick-time event: a row of up to six left/right arrows answered with the steering buttons
    /// against a time limit, with the game slowed to 0.3. Success, meaning every shown arrow was
    /// answered correctly, adds score and a propeller buff. A wrong answer or a timeout closes the
    /// dialog and restores time scale.
    /// </summary>
    private class QTEDialog : DialogBase
    {
        private GameObject m_panel { get { return panel; } }
        private UISprite m_sprBar;
        private UITable m_tblArrow;
        private List<Arrow> m_arrows = new List<Arrow>();
        /// <summary>
        /// Index of the next arrow to answer, which also equals the number of arrows answered.
        /// </summary>
        private int m_curArrow;
        private float m_duration;
        /// <summary>
        /// Remaining time in real seconds, counting down from m_duration; a value above zero means
        /// the QTE accepts input.
        /// </summary>
        private float m_elapsed;

        public QTEDialog(GameObject go)
            : base(go)
        {
            m_sprBar = Utils.Find<UISprite>(m_panel, "time/bar");
            m_tblArrow = Utils.Find<UITable>(m_panel, "arrows");
            for (int i = 0; i < 6; ++i)
            {
                m_arrows.Add(new Arrow(Utils.Find(m_panel, "arrows/arrow" + (i + 1))));
            }
        }

        public bool startQTE
        {
            get
            {
                return m_elapsed > 0;
            }
        }

        /// <summary>
        /// Each frame this updates the time bar, then checks for a wrong answer, for all arrows
        /// being answered, or for a timeout.
        /// </summary>
        public void OnUpdate()
        {
            if (m_duration <= 0)
            {
                return;
            }

            m_sprBar.fillAmount = m_elapsed / m_duration;

            bool wrong = false;
            for (int i = 0; i < m_curArrow; ++i)
            {
                if (m_arrows[i].status == Arrow.Status.Wrong)
                {
                    wrong = true;
                    break;
                }
            }

            if (wrong)
            {
                if (m_elapsed > 0)
                {
                    // Zeroing m_elapsed stops SetQTE and makes this branch run only once. The
                    // close waits 0.7 seconds of scaled time (0.21 at scale 0.3) or the time left,
                    // whichever is smaller, then restores time scale and plays the failure effect.
                    float delay = Mathf.Min(0.7f * Time.timeScale, m_elapsed);
                    m_elapsed = 0;
                    // 等待寿命补偿的音效播完再关闭
                    Scheduler.RegisterEvent(delay * 1000, delegate()
                    {
                        Time.timeScale = 1;
                        Close();

                        Singleton<AssetMgr>.Instance.LoadEffect("ui_qtetiaozhanshibai_effect001", (prefab) =>
                        {
                            var go = Singleton<CachePools>.Instance.Alloc(prefab, Utils.Find("GUI").transform);
                            go.transform.localScale = Vector3.one;
                            Utils.BindAutoFreePools(go, 3);
                        });

                    });
                }
            }
            else
            {
                // All shown arrows were answered with none wrong, so the QTE succeeds. Score is 50
                // per answered arrow; 4 arrows give 200.
                if (m_curArrow >= m_arrows.Count || !m_arrows[m_curArrow].show)
                {
                    m_elapsed = 0;
                    Time.timeScale = 1;
                    Close();

                    OnQTESuccess();
                    // QTE表演
                    Player.Instance.Stunt();
                    // QTE得分
                    Player.Instance.playerInfo.AddScore(m_curArrow * 50);

                    Player.Instance.AddBuff(Buff.Types.Propeller, 2);

                    Singleton<AssetMgr>.Instance.LoadEffect("ui_qtetiaozhanchengong_effect001", (prefab) =>
                    {
                        var go = Singleton<CachePools>.Instance.Alloc(prefab, Utils.Find("GUI").transform);
                        go.transform.localScale = Vector3.one;
                        Utils.BindAutoFreePools(go, 3);
                    });
                }
                else
                {
                    float timeScale = Time.timeScale;
                    if (timeScale > 0)
                    {
                        // deltaTime is scaled, so dividing by the time scale counts real seconds:
                        // at 0.3 a scaled 0.003 becomes 0.01.
                        m_elapsed -= Time.deltaTime / timeScale;
                    }
                    m_elapsed = Mathf.Max(m_elapsed, 0);
                    if (m_elapsed <= 0)
                    {
                        Time.timeScale = 1;
                        Close();
                    }
                }
            }
        }


        /// <summary>
        /// Accepts counts from 1 up to one less than the six arrows; other counts return without
        /// starting. Guide 3050 always uses three arrows: left, left, right. The first arrow is
        /// then selected and time slows to 0.3.
        /// </summary>
        public void StartQTE(int num, float duration)
        {
            if (num >= m_arrows.Count || num <= 0)
            {
                return;
            }

            if (GuideWindow.CurrentNewbieGuideId == 3050)
            {
                // Fixed pattern in which true means left.
                bool[] bs = new bool[3] { true, true, false };
                for (int i = 0; i < m_arrows.Count; ++i)
                {
                    if (i < bs.Length)
                    {
                        m_arrows[i].show = true;
                        m_arrows[i].status = Arrow.Status.Normal;
                        m_arrows[i].arrowLeft = bs[i];
                    }
                    else
                    {
                        m_arrows[i].show = false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_arrows.Count; ++i)
                {
                    if (i < num)
                    {
                        m_arrows[i].show = true;
                        m_arrows[i].status = Arrow.Status.Normal;
                        m_arrows[i].arrowLeft = Utils.RndBool();
                    }
                    else
                    {
                        m_arrows[i].show = false;
                    }
                }
            }

            // Repositioning lets the table close up around the hidden arrows.
            m_tblArrow.Reposition();

            m_duration = duration;
            m_elapsed = duration;
            m_curArrow = 0;
            m_arrows[m_curArrow].status = Arrow.Status.Select;
            Time.timeScale = 0.3f;
        }

        /// <summary>
        /// 用户输入
        /// </summary>
        public bool SetQTE(bool left)
        {
            // Returns false, so the press steers as usual, when no QTE time is left or no shown
            // arrow remains. Otherwise it marks the current arrow Right or Wrong, moves on and
            // returns true.
            if (m_elapsed <= 0)
            {
                return false;
            }

            if (m_curArrow >= m_arrows.Count)
            {
                return false;
            }

            if (!m_arrows[m_curArrow].show)
            {
                return false;
            }

            if (m_arrows[m_curArrow].arrowLeft == left)
            {
                m_arrows[m_curArrow].status = Arrow.Status.Right;
            }
            else
            {
                m_arrows[m_curArrow].status = Arrow.Status.Wrong;
            }

            ++m_curArrow;
            return true;
        }

        private void OnQTESuccess()
        {
            SoundManager.PlayAudio("sys_qtesuccess");
            Player.Instance.PlayQTESuccessVoice();
        }

        #region Arrow
        /// <summary>
        /// One arrow node; the status and direction setters redraw its ring, selection frame and
        /// arrow sprite.
        /// </summary>
        private class Arrow
        {
            public enum Status
            {
                Normal,//箭头默认颜色（没有烟圈）
                Select,//箭头高亮（没有烟圈）
                Right,//箭头高亮，旁边有烟圈
                Wrong,//箭头黯淡，旁边烟圈红
            }

            private GameObject m_panel;
            private Status m_status;
            private bool m_arrowLeft = true;

            public Arrow(GameObject go)
            {
                m_panel = go;
            }

            public bool show
            {
                get { return m_panel.activeSelf; }
                set { m_panel.SetActive(value); }
            }

            public Status status
            {
                get { return m_status; }
                set
                {
                    m_status = value;
                    Refresh();
                }
            }

            public bool arrowLeft
            {
                get { return m_arrowLeft; }
                set
                {
                    m_arrowLeft = value;
                    Refresh();
                }
            }

            //根据状态切换烟圈图片、选中框是否显示及箭头图片
            private void Refresh()
            {
                // The child sprites are looked up on each refresh instead of being cached.
                UISprite spr = Utils.Find<UISprite>(m_panel, "status");
                UISprite select = Utils.Find<UISprite>(m_panel, "select");

                switch (m_status)
                {
                    case Status.Normal:
                        spr.gameObject.SetActive(false);
                        select.gameObject.SetActive(false);
                        break;
                    case Status.Select:
                        spr.gameObject.SetActive(false);
                        select.gameObject.SetActive(true);
                        break;
                    case Status.Right:
                        spr.gameObject.SetActive(true);
                        spr.spriteName = "bg-qte003";
                        select.gameObject.SetActive(false);
                        break;
                    case Status.Wrong:
                        spr.gameObject.SetActive(true);
                        spr.spriteName = "bg-qte002";
                        select.gameObject.SetActive(false);
                        break;
                }

                // The direction is drawn on the node's own sprite whatever the status.
                m_panel.GetComponent<UISprite>().spriteName = m_arrowLeft ? "btn-move001" : "btn-move002";
            }
        }
        #endregion
    }
    #endregion
}
