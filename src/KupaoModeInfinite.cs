/*
 * Runs the endless mode on top of the base state machine. Prepare resets KupaoData and comes
 * before Start, which picks the terrain scene and the skybox. When OnEndAppearTitles is called,
 * the run begins: the bless buff and start items are applied, revives are granted, the HUD opens
 * and keyboard input is wired. Each game-loop frame counts play time and, when the HUD is idle and
 * the player is alive, compares the transmit request with the current scene to start a HUD
 * transition into or out of the rainbow and boss stages. On death the mode either respawns through
 * the Appear state or pauses and shows the revive dialog, and Free unhooks input, sound and scene
 * layers.
 */
using UnityEngine;

public class KupaoModeInfinite : IKupaoMode
{
    /// <summary>
    /// Free respawns left in this run. It is set from everyGameCanReFullLife when the run starts
    /// and spent by OnDead before the revive dialog would open.
    /// </summary>
    int m_reviveCount = 0;
    /// <summary>
    /// Character spawned on Appear; Prepare sets it from the current player id.
    /// </summary>
    int m_activeRoleId = 0;
    protected bool m_kupaoStarted = false;
    /// <summary>
    /// True only between OnBossEnter and OnBossLeave.
    /// </summary>
    bool m_invertTouch;

    public override IKupaoMode.Types type
    {
        get { return Types.Infinite; }
    }
    public int reviveCount
    {
        get { return m_reviveCount; }
        set { m_reviveCount = value; }
    }
    public bool isStarted { get { return m_kupaoStarted; } }
    public int activeRoleId
    {
        get { return m_activeRoleId; }
        set { m_activeRoleId = value; }
    }
    public bool invertTouch { get { return m_invertTouch; } }
    /// <summary>
    /// These overridable settings let a derived mode change the start items, title prefab, start
    /// scene, bless buff storage, skybox and end condition.
    /// </summary>
    protected virtual bool canUseInitItems { get { return true; } }
    protected virtual string appearTitles { get { return "AppearTitles"; } }
    public virtual SceneController.Types startScene { get { return SceneController.Types.Terrain; } }
    protected virtual int blessBuffId
    {
        get { return GameData.globalData.bless_infinite; }
        set { GameData.globalData.bless_infinite = value; }
    }
    protected virtual string skyboxName { get { return "skybox_day"; } }
    public virtual bool isEnd { get { return false; } }

    /// <summary>
    /// A pending bless buff is added once and then cleared from global data, so it applies to a
    /// single run. Every Props item flagged in the shop's start-use dictionary is then used, with
    /// its UI effect shown for 3 seconds and the consumption reported. Only the Infinite type reads
    /// those flags; for any other type, ready stays false and nothing is used.
    /// </summary>
    private void UseInitItems()
    {
        var type = Buff.Types.None;
        if (blessBuffId != 0)
        {
            type = (Buff.Types)(blessBuffId / 100);
            Player.Instance.AddBuff(blessBuffId);
            blessBuffId = 0;
        }
        ConfigItemDataMgr.Loop(delegate (ConfigItemData cid)
        {
            if (cid.type == (int)Item.Types.Props)
            {
                bool ready = false;

                switch (this.type)
                {
                    case Types.Infinite:
                        ready = ItemShopDataMgr.InfiniteStartUsingItemDict[cid.id];
                        break;
                }

                if (ready && ItemDef.Use(cid, true, true))
                {
                    if (!string.IsNullOrEmpty(cid.hit_ui_effect))
                    {
                        Item.LoadUIEffect(cid.hit_ui_effect, 3f);
                    }
                    PluginRequest.Instance.ConsumeItem(cid.id.ToString(), cid.name, 1, "开局道具使用");
                }
            }
            return false;
        });
    }
    public override void Prepare()
    {
        base.Prepare();
        // 这里必须先Reset()，再Prepare()的内容
        Singleton<KupaoData>.Instance.Reset();
        // Clearing the started flag stops AddGameSeconds until OnEndAppearTitles sets it again.
        m_kupaoStarted = false;
        m_activeRoleId = GameData.globalData.curPlayerId;
        // This undoes the far-distance flags that OnBossEnter raises.
        Piece.VeryFar = false;
        Item.VeryFar = false;
    }
    public override void Start()
    {
        // base.Start sets AppearTitles, so the next Update calls OnAppearTitles.
        base.Start();
        Singleton<SceneHelper>.Instance.type = startScene;
        Skyboxes.Instance.ActiveSkybox(skyboxName);
    }
    public override void Play()
    {
        base.Play();
        if (Player.Instance != null)
        {
            Player.Instance.SetPause(false);
        }
        if (CameraController.Instance != null)
        {
            CameraController.Instance.SetPause(false);
        }
    }
    /// <summary>
    /// The base call is skipped when the mode is already paused, but the player and camera flags
    /// below are still applied on every call.
    /// </summary>
    public override void Pause(bool pausePlayer, bool pauseCamera)
    {
        base.Pause(pausePlayer, pauseCamera);
        if (pausePlayer)
        {
            if (Player.Instance != null)
            {
                Player.Instance.SetPause(true);
            }
        }
        if (pauseCamera)
        {
            if (CameraController.Instance != null)
            {
                CameraController.Instance.SetPause(true);
            }
        }
    }
    public virtual void OnEndAppearTitles()
    {
        m_kupaoStarted = true;
        // Adds the God buff with value 1, as OnAppear does after each respawn.
        Player.Instance.AddBuff(Buff.Types.God, 1);
        Player.Instance.CastPassiveSkill(Skill.PassiveTypes.Appear);
        if (canUseInitItems)
        {
            // 开局使用道具
            UseInitItems();
        }
        // Revives are refilled here, so each run starts with the full global allowance.
        reviveCount = GameData.globalData.everyGameCanReFullLife;
        SingletonWindow<HUDWindow>.Instance.Open();
        SingletonWindow<HUDWindow>.Instance.Refresh();
        SoundManager.PlayMusic("bg_1");
        // Registers the keys that the handler below reacts to; Free clears them again.
        Singleton<InputMgr>.Instance.RegisterKeys(KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.P, KeyCode.I, KeyCode.Q, KeyCode.Space);
        Singleton<InputMgr>.Instance.SetKeyEvent(delegate (KeyCode code, InputMgr.KeyStatus status)
        {
            if (Player.Instance == null)
            {
                return;
            }
            // status is a flag set, so a single event can carry several of Up, Down and Press.
            bool up = (status & InputMgr.KeyStatus.Up) != 0;
            bool down = (status & InputMgr.KeyStatus.Down) != 0;
            bool press = (status & InputMgr.KeyStatus.Press) != 0;
            // A and D pass key down and key up to the HUD's left and right buttons as if they were
            // touched; other statuses for these keys reach no handler.
            if (code == KeyCode.A)
            {
                if (up || down)
                {
                    if (down)
                    {
                        SingletonWindow<HUDWindow>.Instance.OnPressLeft(null, true);
                        return;
                    }
                    else if (up)
                    {
                        SingletonWindow<HUDWindow>.Instance.OnPressLeft(null, false);
                        return;
                    }
                }
            }
            if (code == KeyCode.D)
            {
                if (up || down)
                {
                    if (down)
                    {
                        SingletonWindow<HUDWindow>.Instance.OnPressRight(null, true);
                        return;
                    }
                    else if (up)
                    {
                        SingletonWindow<HUDWindow>.Instance.OnPressRight(null, false);
                        return;
                    }
                }
            }
            if (code == KeyCode.W && down)
            {
                Player.Instance.AddBuff(Buff.Types.Propeller, 20);
            }
            // Test Boss
            else if (code == KeyCode.P && down)
            {
                Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().transmit = TransmitTypes.Boss;
            }
            // Test Rainbow
            else if (code == KeyCode.I && down)
            {
                Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().transmit = TransmitTypes.Rainbow;
            }
            // Test QTE
            else if (code == KeyCode.Q && down)
            {
                SingletonWindow<HUDWindow>.Instance.OpenQTE();
            }
            else if (code == KeyCode.Space)
            {
                if (down)
                    HUDWindow.OnApplicationPause(true);
            }
        });
        // Touch directions are ignored in this mode.
        Singleton<InputMgr>.Instance.SetTouchEvent(delegate (InputMgr.DirectionTypes type)
        {
        });
    }
    /// <summary>
    /// Closes both HUD windows, switches the camera to Normal and loads the title prefab by name,
    /// instantiating it at the root once it loads.
    /// </summary>
    protected override void OnAppearTitles()
    {
        SingletonWindow<HUDWindow>.Instance.Close();
        SingletonWindow<HUDPrepareWindow>.Instance.Close();
        CameraController.Instance.ChangeState("Normal");
        Singleton<AssetMgr>.Instance.LoadMap(appearTitles, delegate (GameObject prefab)
        {
            Utils.Instantiate(prefab, null);
        });
    }
    /// <summary>
    /// Respawns the character. Speed, tracks and position are copied from the old player, which is
    /// then freed and destroyed, and the new prefab takes those values once its asset loads.
    /// Player.Instance is null in between; OnGameLoop and the key handler both check for that.
    /// </summary>
    protected override void OnAppear()
    {
        int roleId = activeRoleId;
        Vector3 pos = new Vector3(0, 0, 0);
        float speed = 0;
        int targetTrack = 0;
        int curTrack = 0;
        if (Player.Instance != null)
        {
            speed = Player.Instance.speed;
            targetTrack = Player.Instance.targetTrack;
            curTrack = Player.Instance.curTrack;
            pos = Player.Instance.cachedTr.position;
            Player.Instance.Free();
            Object.Destroy(Player.Instance.gameObject);
            Player.Instance = null;
        }
        var def = ConfigPlayerDataMgr.Get(roleId);
        Singleton<AssetMgr>.Instance.LoadCharacter(def.model, delegate (GameObject prefab)
        {
            // The callback reads Player.Instance right after instantiating, so the spawned prefab
            // must leave itself there.
            Utils.Instantiate(prefab, LayerDefine.Instance.Roles);
            Player.Instance.cachedTr.position = pos;
            // A speed of 0 means there was no earlier player, so the prefab's own speed is kept
            // and copied back into the local.
            if (speed > 0)
            {
                Player.Instance.speed = speed;
            }
            else
            {
                speed = Player.Instance.speed;
            }
            Player.Instance.baseId = roleId;
            Player.Instance.targetTrack = targetTrack;
            Player.Instance.curTrack = curTrack;
            Player.Instance.Init();
            Player.Instance.AddBuff(Buff.Types.God, 1);
            Player.Instance.CastPassiveSkill(Skill.PassiveTypes.Appear);
            CameraController.Instance.target = Player.Instance.cachedTr;
            SingletonWindow<HUDWindow>.Instance.Refresh();
        });
    }
    protected override void OnDisapper()
    {
        base.OnDisapper();
    }
    /// <summary>
    /// PushArgs saves the scene arguments for OnRainbowLeave's PopArgs to restore. The player is
    /// moved to the origin at speed 30 with Propeller, WaterWall and Zoom removed, tilt control is
    /// turned on and the HUD control buttons are hidden.
    /// </summary>
    void OnRainbowEnter()
    {
        Singleton<SceneHelper>.Instance.PushArgs();
        Singleton<SceneHelper>.Instance.type = SceneController.Types.Rainbow;
        Player.Instance.speed = 30f;
        Player.Instance.cachedTr.position = Vector3.zero;
        Player.Instance.Reset();
        Player.Instance.RemoveBuff(Buff.Types.Propeller);
        Player.Instance.RemoveBuff(Buff.Types.WaterWall);
        Player.Instance.RemoveBuff(Buff.Types.Zoom);
        Player.Instance.isGSensor = true;
        CameraController.Instance.ChangeState("Reward");
        SingletonWindow<HUDWindow>.Instance.OpenControlButton(false);
        SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
    }
    void OnRainbowLeave()
    {
        Singleton<SceneHelper>.Instance.PopArgs();
        Singleton<SceneHelper>.Instance.type = SceneController.Types.Terrain;
        Player.Instance.Reset();
        Player.Instance.isGSensor = false;
        CameraController.Instance.ChangeState("Normal");
        SingletonWindow<HUDWindow>.Instance.OpenControlButton(true);
    }
    /// <summary>
    /// Like the rainbow entry, but it also locks the HUD buttons, opens the boss health bar,
    /// switches the camera to ToInvert, inverts touch, raises the far-distance flags and releases
    /// unused assets.
    /// </summary>
    void OnBossEnter()
    {
        Singleton<SceneHelper>.Instance.PushArgs();
        Singleton<SceneHelper>.Instance.type = SceneController.Types.Boss;
        Player.Instance.speed = 30f;
        Player.Instance.cachedTr.position = Vector3.zero;
        Player.Instance.Reset();
        Player.Instance.RemoveBuff(Buff.Types.WaterWall);
        Player.Instance.RemoveBuff(Buff.Types.Propeller);
        Player.Instance.RemoveBuff(Buff.Types.Zoom);
        SingletonWindow<HUDWindow>.Instance.SetLockedButtons(true);
        SingletonWindow<HUDWindow>.Instance.OpenBossBloodDialog();
        CameraController.Instance.ChangeState("ToInvert");
        Piece.VeryFar = true;
        Item.VeryFar = true;
        m_invertTouch = true;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    /// <summary>
    /// Reverses OnBossEnter; the two must stay paired so that PushArgs and PopArgs balance.
    /// </summary>
    void OnBossLeave()
    {
        Singleton<SceneHelper>.Instance.PopArgs();
        Player.Instance.Reset();
        Singleton<SceneHelper>.Instance.type = SceneController.Types.Terrain;
        SingletonWindow<HUDWindow>.Instance.SetLockedButtons(false);
        SingletonWindow<HUDWindow>.Instance.CloseBossBloodDialog();
        CameraController.Instance.ChangeState("Normal");
        Piece.VeryFar = false;
        Item.VeryFar = false;
        m_invertTouch = false;
    }
    protected override void OnGameLoop()
    {
        base.OnGameLoop();
        if (Player.Instance == null)
        {
            return;
        }
        // Play time counts only after the titles finish and while isEnd is false.
        if (m_kupaoStarted && !isEnd)
        {
            Singleton<KupaoData>.Instance.AddGameSeconds(Time.deltaTime);
        }
        // A transition starts only when the HUD is ready, open and not already transitioning, and
        // the player is alive, so a single request can't start a second transition mid-way.
        if (SingletonWindow<HUDWindow>.Instance.Done && SingletonWindow<HUDWindow>.Instance.IsOpened
            && !SingletonWindow<HUDWindow>.Instance.isTransition && !Player.Instance.isDead)
        {
            // The transmit request is compared with the current scene: from terrain, Rainbow or
            // Boss enters that stage, and from either stage, None leaves it. The request is not
            // cleared here, so the player stays in a stage until transmit is set back to None.
            if (Singleton<SceneHelper>.Instance.type == SceneController.Types.Terrain)
            {
                if (transmit == TransmitTypes.Rainbow)
                {
                    // The God buff with value 2 covers the player during the transition, and the
                    // scene switch itself runs in the HUD's callback.
                    Player.Instance.AddBuff(Buff.Types.God, 2);
                    SingletonWindow<HUDWindow>.Instance.StartTransition(() =>
                    {
                        OnRainbowEnter();
                    });
                }
                else if (transmit == TransmitTypes.Boss)
                {
                    Player.Instance.AddBuff(Buff.Types.God, 2);
                    SingletonWindow<HUDWindow>.Instance.StartTransition(() =>
                    {
                        OnBossEnter();
                    });
                }
            }
            else if (Singleton<SceneHelper>.Instance.rainbowType)
            {
                if (transmit == TransmitTypes.None)
                {
                    Player.Instance.AddBuff(Buff.Types.God, 2);
                    SingletonWindow<HUDWindow>.Instance.StartTransition(() =>
                    {
                        OnRainbowLeave();
                    });
                }
            }
            else if (Singleton<SceneHelper>.Instance.bossType)
            {
                if (transmit == TransmitTypes.None)
                {
                    Player.Instance.AddBuff(Buff.Types.God, 2);
                    SingletonWindow<HUDWindow>.Instance.StartTransition(() =>
                    {
                        OnBossLeave();
                    });
                }
            }
        }
    }
    protected override void OnDead()
    {
        Time.timeScale = 1f;
        SoundManager.PlayAudio("player_dead");
        Player.Instance.PlayDeadVoice();
        Player.Instance.ClearBuffs();
        SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
        SingletonWindow<HUDWindow>.Instance.warningTime = 0f;
        CameraController.Instance.target = null;
        // After the delay, a free revive is spent if any remain, and setting Appear makes the next
        // Update respawn the player. Otherwise the game pauses and the revive dialog opens. With
        // reviveCount 1, the first death respawns the player and the second shows the dialog.
        Scheduler.RegisterEvent(2000f, new FunctionPointer(delegate ()
        {
            if (m_reviveCount > 0)
            {
                m_reviveCount--;
                m_state = State.Appear;
            }
            else
            {
                Pause(true, true);
                SingletonWindow<HUDWindow>.Instance.OpenReviveDialog(true, false);
            }
        }));
    }
    /// <summary>
    /// Closes the revive dialog, unpauses and sets Appear so the next Update respawns the player;
    /// each call counts one revive in KupaoData.
    /// </summary>
    public void ReviveContinuePlay()
    {
        SingletonWindow<HUDWindow>.Instance.OpenReviveDialog(false, false);
        Play();
        m_state = State.Appear;
        Singleton<KupaoData>.Instance.numRevives += 1;
    }
    /// <summary>
    /// Unhooks what OnEndAppearTitles wired up (keys, key handler and touch handler), stops looping
    /// sounds and voice, clears the terrain offset and hides the scene layers. The player object is
    /// freed but not destroyed here.
    /// </summary>
    public override void Free()
    {
        base.Free();
        if (Player.Instance != null)
        {
            Player.Instance.Free();
        }
        SoundManager.StopLoopAudioPlay();
        SoundManager.StopLoopAudioPlay2();
        SoundManager.StopVoicePlay();
        DisableSceneObjects();
        Singleton<InputMgr>.Instance.ClearKeys();
        Singleton<InputMgr>.Instance.SetKeyEvent(null);
        Singleton<InputMgr>.Instance.SetTouchEvent(null);
        TerrainCurved.Instance.SetOffset(null);
    }
    /// <summary>
    /// With saveScene, the environment layer stays visible while roles, items and effects are
    /// hidden; otherwise the whole layer root is hidden. Terrain and skybox are hidden in both
    /// cases.
    /// </summary>
    public static void DisableSceneObjects(bool saveScene = false)
    {
        SingletonWindow<HUDWindow>.Instance.Close();
        if (saveScene)
        {
            LayerDefine.Instance.Roles.gameObject.SetActive(false);
            LayerDefine.Instance.Items.gameObject.SetActive(false);
            LayerDefine.Instance.Environments.gameObject.SetActive(true);
            LayerDefine.Instance.Effects.gameObject.SetActive(false);
            LayerDefine.Instance.Effects2.gameObject.SetActive(false);
        }
        else
        {
            LayerDefine.Instance.gameObject.SetActive(false);
        }
        TerrainController.Instance.gameObject.SetActive(false);
        Skyboxes.Instance.gameObject.SetActive(false);
    }
}
