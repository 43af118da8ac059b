using System.Collections;
using System.Reflection;
using UnityEngine;
using CodeTitans.JSon;

/// <summary>
/// Newbie guide. Progress is CurrentNewbieGuideId, a ConfigGuideData step; GameData.guideData.guide_id
/// keeps the last checkpoint (0 before the first) and is where the guide resumes on the next launch
/// and after a quit run. A step shows over its trigger_wnd window, either when that window asks
/// (DoGuiGuide with its Bundle) or, in a run, from GuideStep and HUDPrepareWindow (DoFlyingGuide).
/// A tap on the step's Target (or anywhere, when trigger_type is not 0) completes it: the award is
/// granted, record_id becomes the checkpoint, next_id the current step, and trigger_func is called
/// on the trigger_wnd window. The guide is over once the current id reaches the largest next_id.
/// </summary>
public class GuideWindow : SingletonWindow<GuideWindow>
{
    // ConfigGuideData.type of the steps that belong to a run; GuideStep fires only on these.
    private const int FlyingGuideType = 2;

    /// <summary>
    /// True while a step is shown and waits for its tap.
    /// </summary>
    public static bool isActive;

    private ConfigGuideData m_config;
    private GameObject m_target;
    private UISprite m_cursor;
    private GameObject m_dialog;
    private UILabel m_dialogLabel;

    public GuideWindow() : base(WindowDef.LayerType.Message1)
    {
    }

    public override string Bundle
    {
        get { return "GuideWindow"; }
    }

    public static int CurrentNewbieGuideId { get; set; }

    public static bool HasNewbieGuide
    {
        get { return CurrentNewbieGuideId < ConfigGuideDataMgr.NewbieGuideCeilId; }
    }

    /// <summary>
    /// False only while a shown step keeps the player from steering (player_can_move 0).
    /// </summary>
    public static bool CanPlayerMove { get; set; } = true;

    /// <summary>
    /// True while the current step is a run step and none is shown, so GuideStep may start one.
    /// </summary>
    public static bool IsFlyingGuide
    {
        get
        {
            if (!HasNewbieGuide || isActive)
            {
                return false;
            }
            ConfigGuideData config = ConfigGuideDataMgr.Get(CurrentNewbieGuideId);
            return config != null && config.type == FlyingGuideType;
        }
    }

    public static void Init()
    {
        int guideId = GameData.guideData.guide_id;
        CurrentNewbieGuideId = guideId != 0 ? guideId : ConfigGuideDataMgr.GetFirstGuide().id;
        isActive = false;
        CanPlayerMove = true;
        Logger.Debug("GuideWindow.Init: guide {0}", CurrentNewbieGuideId);
    }

    public static bool IsTheFirstGuide()
    {
        return HasNewbieGuide && CurrentNewbieGuideId == ConfigGuideDataMgr.GetFirstGuide().id;
    }

    /// <summary>
    /// Shows the current step if it belongs to the window named bundle. A step whose ignore rule
    /// already holds is passed over (its checkpoint saved) and the next one is tried.
    /// </summary>
    public static void DoGuiGuide(string bundle)
    {
        if (!HasNewbieGuide || isActive)
        {
            return;
        }
        ConfigGuideData config = ConfigGuideDataMgr.Get(CurrentNewbieGuideId);
        while (config != null && config.trigger_wnd == bundle && IsIgnored(config))
        {
            Logger.Debug("GuideWindow: step {0} skipped", config.id);
            SaveCheckpoint(config);
            CurrentNewbieGuideId = config.next_id;
            config = ConfigGuideDataMgr.Get(CurrentNewbieGuideId);
        }
        if (config == null || config.trigger_wnd != bundle)
        {
            return;
        }
        SingletonWindow<GuideWindow>.Instance.ShowStep(config);
    }

    /// <summary>
    /// Shows a run step at once.
    /// </summary>
    public void DoFlyingGuide(ConfigGuideData config)
    {
        if (config == null)
        {
            return;
        }
        ShowStep(config);
    }

    /// <summary>
    /// Leaving a run mid-guide: the shown step is dropped and the guide goes back to the saved
    /// checkpoint, so the run's steps are played again.
    /// </summary>
    public static void CheckPauseQuit()
    {
        if (!HasNewbieGuide)
        {
            return;
        }
        SingletonWindow<GuideWindow>.Instance.m_config = null;
        SingletonWindow<GuideWindow>.Instance.Close();
        Init();
        ShowWhenOpened(CurrentNewbieGuideId);
    }

    protected override void OnStart()
    {
        base.OnStart();
        m_target = Find("Target");
        m_cursor = Find<UISprite>("Cursor");
        m_dialog = Find("Dialog");
        m_dialogLabel = Find<UILabel>("Dialog/Label");

        Register("Mask").onClick = OnClickMask;
        Register(m_target).onClick = OnClickTarget;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active && m_config != null)
        {
            Refresh();
        }
    }

    private void ShowStep(ConfigGuideData config)
    {
        Logger.Debug("GuideWindow: step {0} on {1}", config.id, config.trigger_wnd);
        m_config = config;
        CurrentNewbieGuideId = config.id;
        isActive = true;
        CanPlayerMove = config.player_can_move != 0;
        IKupaoMode mode = RunningMode();
        if (config.pause != 0 && mode != null)
        {
            mode.Pause(true, true);
        }
        Open();
    }

    /// <summary>
    /// The target is put over the widget named by mask in the trigger window, the cursor on it;
    /// the dialog shows conversation at msg_tr.
    /// </summary>
    private void Refresh()
    {
        Transform hole = null;
        WindowBase wnd = Window(m_config.trigger_wnd);
        if (wnd != null && wnd.Wnd != null && !string.IsNullOrEmpty(m_config.mask))
        {
            hole = wnd.Wnd.transform.Find(m_config.mask);
        }
        if (hole != null)
        {
            m_target.transform.position = hole.position;
        }

        m_cursor.gameObject.SetActive(!string.IsNullOrEmpty(m_config.cursor));
        m_cursor.spriteName = m_config.cursor;
        m_cursor.transform.position = m_target.transform.position;

        m_dialog.SetActive(!string.IsNullOrEmpty(m_config.conversation));
        m_dialogLabel.text = m_config.conversation;
        if (m_config.msg_tr != null && m_config.msg_tr.Length >= 2)
        {
            m_dialog.transform.localPosition = new Vector3(m_config.msg_tr[0], m_config.msg_tr[1], 0f);
        }
    }

    private void OnClickTarget(GameObject go)
    {
        Complete();
    }

    private void OnClickMask(GameObject go)
    {
        if (m_config != null && m_config.trigger_type != 0)
        {
            Complete();
        }
    }

    /// <summary>
    /// The guide moves on before trigger_func runs, so a window that the call opens or refreshes
    /// already finds the next step. With next_step_delay_time (ms) set, the next step is also shown
    /// by itself after that delay if its window is open then.
    /// </summary>
    private void Complete()
    {
        if (!isActive || m_config == null)
        {
            return;
        }
        ConfigGuideData config = m_config;
        m_config = null;
        Logger.Debug("GuideWindow: step {0} done, next {1}", config.id, config.next_id);

        IKupaoMode mode = RunningMode();
        if (config.pause != 0 && mode != null)
        {
            mode.Play();
        }
        CanPlayerMove = true;
        GiveAward(config.award);
        SaveCheckpoint(config);
        CurrentNewbieGuideId = config.next_id;
        isActive = false;
        Close();

        CallTrigger(config);

        if (config.next_step_delay_time > 0)
        {
            StartCoroutine(ShowNext(config.next_step_delay_time / 1000f, config.next_id));
        }
    }

    private IEnumerator ShowNext(float delay, int stepId)
    {
        yield return new WaitForSeconds(delay);
        ShowWhenOpened(stepId);
    }

    /// <summary>
    /// Shows step stepId if it is still the current one and its window is open.
    /// </summary>
    private static void ShowWhenOpened(int stepId)
    {
        if (isActive || CurrentNewbieGuideId != stepId)
        {
            return;
        }
        ConfigGuideData config = ConfigGuideDataMgr.Get(stepId);
        WindowBase wnd = config != null ? Window(config.trigger_wnd) : null;
        if (wnd != null && wnd.IsOpened)
        {
            DoGuiGuide(config.trigger_wnd);
        }
    }

    private static void SaveCheckpoint(ConfigGuideData config)
    {
        if (config.record_id != 0)
        {
            GameData.guideData.guide_id = config.record_id;
        }
    }

    /// <summary>
    /// ignore_type 1/4: character ignore_id at level ignore_count or more; 2/5: ignore_count or more
    /// of item ignore_id; 3: ignore_count or more stars on dungeon ignore_id; 6: ignore_count or more
    /// stars in all.
    /// </summary>
    private static bool IsIgnored(ConfigGuideData config)
    {
        switch (config.ignore_type)
        {
            case 1:
            case 4:
                return GameData.GetPlayerLevel(config.ignore_id) >= config.ignore_count;
            case 2:
            case 5:
                return GameData.GetItemNum(config.ignore_id) >= config.ignore_count;
            case 3:
                return GameData.GetDungeonTotalStar(config.ignore_id) >= config.ignore_count;
            case 6:
                return GameData.GetAllDungeonStar() >= config.ignore_count;
        }
        return false;
    }

    /// <summary>
    /// award is a JSON array of {base_id, num}, as the star rewards are written.
    /// </summary>
    private static void GiveAward(string award)
    {
        if (string.IsNullOrEmpty(award))
        {
            return;
        }
        IJSonObject awardJson = new JSonReader().ReadAsJSonObject(award);
        for (int i = 0; i < awardJson.Count; i++)
        {
            GameData.AddItem(awardJson[i]["base_id"].Int32Value, awardJson[i]["num"].Int32Value);
        }
    }

    private static IKupaoMode RunningMode()
    {
        KupaoModeMgr mgr = Module<KupaoModeMgr>.Instance;
        return mgr != null ? mgr.KupaoMode : null;
    }

    /// <summary>
    /// Calls trigger_func on the trigger_wnd window, private hooks too (MapWindow's are), with no
    /// argument or a null GameObject for a click handler.
    /// </summary>
    private static void CallTrigger(ConfigGuideData config)
    {
        if (string.IsNullOrEmpty(config.trigger_func))
        {
            return;
        }
        WindowBase wnd = Window(config.trigger_wnd);
        if (wnd == null)
        {
            return;
        }
        MethodInfo hook = null;
        foreach (MethodInfo method in wnd.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            int count = method.GetParameters().Length;
            if (method.Name == config.trigger_func && count <= 1 && (hook == null || count == 0))
            {
                hook = method;
            }
        }
        if (hook == null)
        {
            Logger.Error("GuideWindow: {0} has no {1}", config.trigger_wnd, config.trigger_func);
            return;
        }
        hook.Invoke(wnd, hook.GetParameters().Length == 0 ? null : new object[] { null });
    }

    private static WindowBase Window(string bundle)
    {
        return string.IsNullOrEmpty(bundle) ? null : Singleton<WindowManager>.Instance.GetWindow(bundle);
    }
}
