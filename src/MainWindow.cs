/*
 * Runs the main menu screen. OnStart builds six sub-panel objects from anchor children, reads an
 * item id from config, places the scene camera and subscribes eight GameAction handlers; OnDestroy
 * removes them through the same RegisterCb. Each activation reclassifies default gift data and
 * calls Reflesh, which redraws the panels and opens at most one follow-up window: the Kupao shop,
 * the map or the sign gift window. Other methods play paired camera focus animations and, after a
 * delay, start a purchase if a message box is still open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainWindow : SingletonWindow<MainWindow>
{
    /// <summary>
    /// Item id read from config key luckywheel_canexchange_usequan; only count changes of this item
    /// refresh the top-right buttons.
    /// </summary>
    int exchangeNeedItemId;

    MainWindow_GM m_gm;
    public MainWindow_GM gm { get { return m_gm; } }
    MainWindow_Player m_player;
    public MainWindow_Player player { get { return m_player; } }
    MainWindow_Info m_info;
    public MainWindow_Info info { get { return m_info; } }

    MainWindow_Btns_BR   m_btns_br;
    public MainWindow_Btns_BR   btns_br   { get { return m_btns_br; } }
    MainWindow_Btns_TR m_btns_tr;
    public MainWindow_Btns_TR   btns_tr   { get { return m_btns_tr; } }
    MainWindow_Btns_TL   m_btns_tl;
    public MainWindow_Btns_TL btns_tl { get { return m_btns_tl; } }

    public MainWindow() : base(WindowDef.LayerType.Panel1)
    {
    }

    public override string Bundle { get { return "MainWindow"; } }

    protected override void OnStart()
    {
        base.OnStart();
        m_gm = new MainWindow_GM(Find("AnchorC/GM"));
        m_player = new MainWindow_Player(Find("AnchorL/player"));
        m_info = new MainWindow_Info(Find("AnchorR/info"));
        m_btns_br = new MainWindow_Btns_BR(Find("AnchorBR/btns"));
        m_btns_tr = new MainWindow_Btns_TR(Find("AnchorTR/btns"));
        m_btns_tl = new MainWindow_Btns_TL(Find("AnchorTL/btns"));

        exchangeNeedItemId = ConfigConstantDataMgr.GetInt("luckywheel_canexchange_usequan");

        // Sets the local position, Euler rotation, field of view and near and far clip planes of
        // roles/Camera.
        SetCamera(new Vector3(-1.43f, 5.16f, 25.61f), new Vector3(8.789482f, 179.9999f, 0.00000002f), 10, 4f, 4000f);

        RegisterCb(true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        RegisterCb(false);
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            ConfigGiftDefaultDataMgr.ClassifyDefaultGiftBagData();
            Reflesh();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Unity also reports the Android back button as Escape, so releasing either one exits the
        // game from the main menu.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            PluginRequest.Instance.ExitGame();
        }
    }

    public void Reflesh()
    {
        gm.Reflesh();
        // The second argument is true only when returning from neither the Kupao result nor the
        // level result.
        m_player.RefleshPlayer(true, !KupaoResultWindow.ReturnToMain && !LevelResultWindow.ReturnToMap);
        m_btns_br.Reflesh();
        m_btns_tr.Reflesh();
        m_btns_tl.Reflesh();

        // At most one of these windows opens per Reflesh, in this priority order. The return flags
        // are cleared after use so a later activation does not reopen the same window.
        if (KupaoResultWindow.ReturnToMain)
        {
            SingletonWindow<KupaoShopWindow>.Instance.Open();
            KupaoResultWindow.ReturnToMain = false;
        }
        else if (LevelResultWindow.ReturnToMap)
        {
            SingletonWindow<MapWindow>.Instance.Open();
            LevelResultWindow.ReturnToMap = false;
        }
        else if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0 && SingletonWindow<SignGiftWindow>.Instance.CanOpenSignWindow())
        {
            SingletonWindow<SignGiftWindow>.Instance.Open();
        }

        // During newbie guide step 2000, the configured default player is set to its configured
        // default level.
        if (GuideWindow.HasNewbieGuide && GuideWindow.CurrentNewbieGuideId == 2000)
        {
            GameData.SetPlayerLevel(ConfigConstantDataMgr.GetInt("main_default_player_id"), ConfigConstantDataMgr.GetInt("main_default_player_level"));
        }

        // Starts the guide for this window's bundle unless a guide is already active.
        if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            GuideWindow.DoGuiGuide(Bundle);
        }
    }

    public void DelayClickBuyPlayer()
    {
        StartCoroutine(ClickBuyPlayer());
    }

    /// <summary>
    /// Waits 1.6 seconds, then purchases only if a MessageBox is still open, setting purchaseAction
    /// before calling Purchase. ClickLevelUp and ClickLevelUpMax follow the same pattern and differ
    /// only in that action value.
    /// </summary>
    IEnumerator ClickBuyPlayer()
    {
        yield return new WaitForSeconds(1.6f);

        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData);
        }
    }

    public void DelayClickLevelUp()
    {
        StartCoroutine(ClickLevelUp());
    }

    IEnumerator ClickLevelUp()
    {
        yield return new WaitForSeconds(1.6f);

        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUp;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData);
        }
    }

    public void DelayClickLevelUpMax()
    {
        StartCoroutine(ClickLevelUpMax());
    }

    IEnumerator ClickLevelUpMax()
    {
        yield return new WaitForSeconds(1.6f);

        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUpMax;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData);
        }
    }

    public void SetCamera(Vector3 pos, Vector3 rot, int fov, float near, float far)
    {
        Camera cm = GameObject.Find("roles/Camera").GetComponent<Camera>();
        cm.transform.localPosition = pos;
        cm.transform.localRotation = Quaternion.Euler(rot);
        cm.fieldOfView = fov;
        cm.nearClipPlane = near;
        cm.farClipPlane = far;
    }

    /// <summary>
    /// Stops, then plays a matching clip on both roles/Camera and CameraMgr's model camera so the
    /// two move together. Passing true selects the start clips and false the end clips; stopping
    /// first cuts off any clip still running.
    /// </summary>
    public void MainCameraFocusAt(bool start)
    {
        Animation am = GameObject.Find("roles/Camera").gameObject.GetComponent<Animation>();
        am.Stop();
        if (start)
        {
            am.Play("main_focus_at_start");
        }
        else
        {
            am.Play("main_focus_at_end");
        }
        am = SingletonMonoBehaviour<CameraMgr>.Instance.ModelCamera.gameObject
             .gameObject.GetComponent<Animation>();
        am.Stop();
        if (start)
        {
            am.Play("main_focus_at_start2");
        }
        else
        {
            am.Play("main_focus_at_end2");
        }
    }

    /// <summary>
    /// Same pattern as MainCameraFocusAt, using the wujing clip set.
    /// </summary>
    public void MainCameraFocusAtKupao(bool start)
    {
        Animation am = GameObject.Find("roles/Camera").gameObject.GetComponent<Animation>();
        am.Stop();
        if (start)
        {
            am.Play("main_focus_at_wujing_start");
        }
        else
        {
            am.Play("main_focus_at_wujing_end");
        }
        am = SingletonMonoBehaviour<CameraMgr>.Instance.ModelCamera.gameObject
             .gameObject.GetComponent<Animation>();
        am.Stop();
        if (start)
        {
            am.Play("main_focus_at_wujing_start2");
        }
        else
        {
            am.Play("main_focus_at_wujing_end2");
        }
    }

    /// <summary>
    /// Both branches must list the same handlers; a handler added only to the first would stay
    /// subscribed after the window is destroyed.
    /// </summary>
    void RegisterCb(bool register)
    {
        if (register)
        {
            GameAction.switchPlayerAction += SwitchPlayerCb;
            GameAction.playerChangeAction += PlayerChangeCb;
            GameAction.taskChangeAction += TaskChangeCb;
            GameAction.dungeonChangeAction += DungeonChangeCb;
            GameAction.wheelAction += WheelChangeCb;
            GameAction.itemChangeAction += ItemChangeChangeCb;
            GameAction.clothesAction += ClothesChangeCb;
            GameAction.mainMenuSubWindowBtnClickAction += mainMenuSubWindowBtnClickCB;
        }
        else
        {
            GameAction.switchPlayerAction -= SwitchPlayerCb;
            GameAction.playerChangeAction -= PlayerChangeCb;
            GameAction.taskChangeAction -= TaskChangeCb;
            GameAction.dungeonChangeAction -= DungeonChangeCb;
            GameAction.wheelAction -= WheelChangeCb;
            GameAction.itemChangeAction -= ItemChangeChangeCb;
            GameAction.clothesAction -= ClothesChangeCb;
            GameAction.mainMenuSubWindowBtnClickAction -= mainMenuSubWindowBtnClickCB;
        }
    }

    void ItemChangeChangeCb(int itemId, int num)
    {
        if (exchangeNeedItemId == itemId)
        {
            btns_tr.Reflesh();
        }
    }

    void DungeonChangeCb()
    {
    }

    /// <summary>
    /// Last shown player and its level, cached so SwitchPlayerCb can detect a real switch and
    /// PlayerChangeCb can detect an unlock.
    /// </summary>
    int m_playerId     = 0;
    int m_playerLevel = 0;
    void SwitchPlayerCb(int playerId, bool sound)
    {
        if (m_playerId != playerId)
        {
            if (sound)
            {
                // The voice clip uses the last digit of the id, so player 23 plays "role3_1". It
                // plays only on an actual switch with sound requested.
                SoundManager.PlayVoice("role" + (playerId % 10) + "_1");
            }
        }

        m_playerId = playerId;
        player.RefleshUI();
        info.RefleshUI();
        // Read after the UI refresh and kept as the baseline that PlayerChangeCb compares against.
        m_playerLevel = GameData.GetPlayerLevel(m_playerId);
    }

    void PlayerChangeCb(int playerId, int level)
    {
        if (m_playerId == playerId)
        {
            int tempLevel = GameData.GetPlayerLevel(m_playerId);
            player.RefleshUI();
            info.RefleshUI();

            // The unlock effect shows only on a change from level 0 or below to above 0, such as 0
            // to 1, never on 1 to 2.
            if (m_playerLevel <= 0 && tempLevel > 0)
            {
                player.ShowUnlockEff();
            }
            m_playerLevel = tempLevel;
        }
    }

    void ClothesChangeCb(int playerId)
    {
        // Only clothes changes for the current player refresh the info panel.
        if (playerId == GameData.globalData.curPlayerId)
        {
            info.RefleshUI();
        }
    }

    void TaskChangeCb()
    {
        // Without a window object the refresh is skipped; WheelChangeCb and
        // mainMenuSubWindowBtnClickCB use the same guard.
        if (Wnd)
        {
            btns_tl.Reflesh();
        }
    }

    void WheelChangeCb()
    {
        if (Wnd)
        {
            btns_tl.Reflesh();
        }
    }

    void mainMenuSubWindowBtnClickCB()
    {
        if (Wnd)
        {
            // Any sub-window button click on the main menu calls Up on the top-right buttons.
            btns_tr.Up();
        }
    }

    /// <summary>
    /// Guide entry points that invoke button handlers as if clicked, passing null as the sender.
    /// </summary>
    public void GuideClickMapWindow()
    {
        btns_br.OnClickLevelStart(null);
    }

    public void GuideClickLevelup()
    {
        player.OnClickLevelup(null);
    }
}
