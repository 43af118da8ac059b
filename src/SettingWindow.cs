/*
 * Runs a settings dialog with three sub-panels: sound and vibration toggles, an about page and an
 * exchange page. OnStart caches the scene objects and wires the click handlers. Each time the
 * window becomes active, InitData returns to the settings panel and copies the current
 * SoundManager flags onto the toggle buttons. Each toggle pair shows one button at a time and
 * writes its flag straight to SoundManager. OnClickExchange only sends a request, and the exchange
 * page is drawn by the public OpenExchange, which SetExchangeNumber also calls after recording a
 * new code and deducting its cost.
 */
using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 设置窗口
/// </summary>

public class SettingWindow : SingletonWindow<SettingWindow>
{
    /// <summary>
    /// Each setting has an Open/Close button pair, and OpenMusic, OpenMusicEff and OpenShock keep
    /// exactly one of each pair visible.
    /// </summary>
    private GameObject m_musicOpen;
    private GameObject m_musicClose;
    private GameObject m_musicEffOpen;
    private GameObject m_musicEffClose;

    //2015.06.18震动功能
    private GameObject m_shockOpen;
    private GameObject m_shockClose;

    private UILabel lb_music;
    private UILabel lb_musicEffect;

    private UILabel lb_title;

    private GameObject m_SetPanel;
    private GameObject m_AboutPanel;
    private GameObject m_ExchangePanel;
    /// <summary>
    /// True only while the about panel is shown, so that OnClickClose goes back to the settings
    /// panel instead of closing the window; InitData resets it.
    /// </summary>
    private bool isOpenAbout = false;

    public SettingWindow() : base(WindowDef.LayerType.Panel2) { }

    public override string Bundle { get { return "SettingWindow"; } }

    public override void Open()
    {
        base.Open();
    }

    protected override void OnStart()
    {
        base.OnStart();
        
        // The button objects are cached rather than looked up per click because every InitData
        // toggles them again.
        m_musicOpen = Find("AnchorCenter/SetPanel/Music/BTN_Open");
        m_musicClose = Find("AnchorCenter/SetPanel/Music/BTN_Close");

        m_musicEffOpen = Find("AnchorCenter/SetPanel/MusicEffect/BTN_Open");
        m_musicEffClose = Find("AnchorCenter/SetPanel/MusicEffect/BTN_Close");

        //2015.06.18震动功能
        m_shockOpen = Find("AnchorCenter/SetPanel/Shock/BTN_Open");
        m_shockClose = Find("AnchorCenter/SetPanel/Shock/BTN_Close");

        lb_music = Find("AnchorCenter/SetPanel/Music/Label").GetComponent<UILabel>();
        lb_musicEffect = Find("AnchorCenter/SetPanel/MusicEffect/Label").GetComponent<UILabel>();

        lb_title = Find("AnchorCenter/BG/title").GetComponent<UILabel>();

        m_SetPanel = Find("AnchorCenter/SetPanel");
        m_AboutPanel = Find("AnchorCenter/AboutPanel");
        m_ExchangePanel = Find("AnchorCenter/ExchangePanel");

        this.Register("AnchorCenter/BG/btn_close").onClick = OnClickClose;
        this.Register("AnchorCenter/SetPanel/btn_about").onClick = OnClickAbout;
        this.Register("AnchorCenter/SetPanel/btn_change").onClick = OnClickExchange;
        this.Register("AnchorCenter/ExchangePanel/btn").onClick = OnClickExchangeGet;
        this.Register("AnchorCenter/ExchangePanel/btn2").onClick = OnClickExchangePlayer;
        this.Register("AnchorCenter/ExchangePanel/btn3").onClick = OnClickExchangeCode;
        this.Register("AnchorCenter/ExchangePanel/BG/btn_close").onClick = OnClickExchangeClose;
        
        this.Register(m_musicOpen).onClick = OnClickMusicOpen;
        this.Register(m_musicClose).onClick = OnClickMusicClose;
        
        this.Register(m_musicEffOpen).onClick = OnClickMusicEffOpen;
        this.Register(m_musicEffClose).onClick = OnClickMusicEffClose;
        
        //震动功能
        this.Register(m_shockOpen).onClick = OnClickShockOpen;
        this.Register(m_shockClose).onClick = OnClickShockClose;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            // Rebuilding state on every activation means the window always reopens on the settings
            // panel, whatever panel was showing when it closed.
            SoundManager.PlayAudio("sys_winpop");
            InitData();
        }
    }

    private void InitData()
    {
        m_SetPanel.SetActive(true);
        m_AboutPanel.SetActive(false);
        m_ExchangePanel.SetActive(false);
        isOpenAbout = false;

        // Passing the current flag writes the same value back to SoundManager; the real effect
        // here is bringing button visibility in line with the stored setting.
        OpenMusic(SoundManager.MusicEnable);
        OpenMusicEff(SoundManager.AudioEnable);
        //震动功能
        OpenShock(SoundManager.ShockEnable);
        
        // Label texts come from multilingual config entries by id, so translations change without
        // code changes.
        ConfigMultilingualData data = ConfigMultilingualDataMgr.Get(46);
        lb_music.text = data.value;

        data = ConfigMultilingualDataMgr.Get(47);
        lb_musicEffect.text = data.value;

        data = ConfigMultilingualDataMgr.Get(44);
        lb_title.text = data.value;

        // The tanhao badge follows GameData.CanGetExchangeNum() and is refreshed on every
        // InitData, including the one after closing the exchange page.
        Find("AnchorCenter/SetPanel/btn_change/tanhao").SetActive(GameData.CanGetExchangeNum());
    }

    /// <summary>
    /// Shows the Open button when music is on and the Close button when it is off, then stores the
    /// flag.
    /// </summary>
    private void OpenMusic(bool isActive)
    {
        m_musicOpen.gameObject.SetActive(isActive);
        m_musicClose.gameObject.SetActive(!isActive);

        SoundManager.MusicEnable = isActive;
    }

    private void OpenMusicEff(bool isActive)
    {
        m_musicEffOpen.gameObject.SetActive(isActive);
        m_musicEffClose.gameObject.SetActive(!isActive);

        SoundManager.AudioEnable = isActive;
    }

    //震动功能
    private void OpenShock(bool isActive)
    {
        m_shockOpen.gameObject.SetActive(isActive);
        m_shockClose.gameObject.SetActive(!isActive);

        SoundManager.ShockEnable = isActive;
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        // The close button doubles as a back button: from the about page it restores the settings
        // panel, and only from the settings panel does it close the window.
        if (isOpenAbout)
        {
            InitData();
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// The Open button is visible only while music is on, so clicking it turns music off;
    /// OnClickMusicClose does the reverse.
    /// </summary>
    private void OnClickMusicOpen(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        OpenMusic(false);
    }

    private void OnClickMusicClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        OpenMusic(true);
    }

    private void OnClickMusicEffOpen(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        OpenMusicEff(false);
    }

    private void OnClickMusicEffClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        OpenMusicEff(true);
    }

    //震动功能 
    private void OnClickShockOpen(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        OpenShock(false);
    }

    private void OnClickShockClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        OpenShock(true);
    }    

    private void OnClickAbout(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        OpenAbout();
    }

    /// <summary>
    /// Shows only the about panel, sets its title and fills the text from the about config for the
    /// current channel.
    /// </summary>
    private void OpenAbout()
    {
        m_SetPanel.SetActive(false);
        m_AboutPanel.SetActive(true);
        m_ExchangePanel.SetActive(false);
        isOpenAbout = true;
        ConfigMultilingualData data = ConfigMultilingualDataMgr.Get(45);
        lb_title.text = data.value;
        UILabel label = Find<UILabel>("AnchorCenter/AboutPanel/Label");
        ConfigAboutData aboutData = ConfigAboutDataMgr.GetAboutData(GameDef.ChannelId);
        // With no entry for this channel, the entry with id 1 is the fallback.
        if (aboutData == null)
        {
            aboutData = ConfigAboutDataMgr.Get(1);
        }
        string str = string.Format(aboutData.content, GameDef.GetVersion() + "." + GameDef.ChannelId + "." + AssetMgr.Instance.ResourceVersion).Replace('^', '\n');
        label.text = str;
        // Spacing and position come from the same entry so each channel's text can be laid out
        // differently.
        label.spacingX = aboutData.Xspacing;
        label.spacingY = aboutData.Yspacing;
        label.transform.localPosition = new Vector3(aboutData.initX, aboutData.initY, 0);
    }

    private void OnClickExchange(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // Only sends the info request; the panel appears when OpenExchange runs.
        SendAgent.SendGetExchangeInfoReq();
    }

    public void OpenExchange()
    {
        m_SetPanel.SetActive(false);
        m_AboutPanel.SetActive(false);
        m_ExchangePanel.SetActive(true);

        ConfigMultilingualData mData = ConfigMultilingualDataMgr.Get(51);
        Find<UILabel>("AnchorCenter/ExchangePanel/BG/title").text = mData.value;

        // The description holds the two characters backslash and n, which are turned into real
        // line breaks.
        Find<UILabel>("AnchorCenter/ExchangePanel/Label").text = GameData.exchangeData.desc.Replace("\\n", "\n");
        Find<UILabel>("AnchorCenter/ExchangePanel/need").text = "" + GameData.exchangeData.cost_num;
        Find<UILabel>("AnchorCenter/ExchangePanel/left/num").text = "" + GameData.exchangeData.rest_num;

        UISprite sp = Find<UISprite>("AnchorCenter/ExchangePanel/number/icon");
        // This constant names the item spent on exchanges; its count is compared against cost_num
        // in OnClickExchangeGet.
        int itemId = ConfigConstantDataMgr.GetInt("luckywheel_canexchange_usequan");
        sp.spriteName = ConfigItemDataMgr.Get(itemId).icon;
        Find<UILabel>("AnchorCenter/ExchangePanel/number/cur").text = "" + GameData.GetItemNum(itemId);

        Find<UILabel>("AnchorCenter/ExchangePanel/btn/Label").text = ConfigMultilingualDataMgr.Get(52).value;
        // The page always opens in code-list mode.
        RefleshExchangePanel(true);
    }

    /// <summary>
    /// True shows the get button, remaining count, btn2 and item count, and fills the scroll text
    /// with the player's codes; false shows only btn3 and the prize description.
    /// </summary>
    private void RefleshExchangePanel(bool active)
    {
        Find("AnchorCenter/ExchangePanel/btn").SetActive(active);
        Find("AnchorCenter/ExchangePanel/left").SetActive(active);
        Find("AnchorCenter/ExchangePanel/btn2").SetActive(active);
        Find("AnchorCenter/ExchangePanel/number").SetActive(active);
        Find("AnchorCenter/ExchangePanel/btn3").SetActive(!active);

        if (active)
        {
            Find<UILabel>("AnchorCenter/ExchangePanel/MapScroll/Label").text = GameData.GetExchangeCodeStr();
        }
        else
        {
            Find<UILabel>("AnchorCenter/ExchangePanel/MapScroll/Label").text = GameData.exchangeData.prize_desc.Replace("\\n", "\n");
        }
        // Resetting after the text changes makes the scroll view fit the new content.
        Find<UIScrollView>("AnchorCenter/ExchangePanel/MapScroll").ResetPosition();
    }

    private void OnClickExchangeGet(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        int itemId = ConfigConstantDataMgr.GetInt("luckywheel_canexchange_usequan");
        // Checks run in order: enough items, then the time window, then the code limit, and only
        // then a confirmation. Holding 3 with a cost of 5 gives -2 and shows tip 10021.
        int leftNum = GameData.GetItemNum(itemId) - GameData.exchangeData.cost_num;
        if (leftNum < 0)
        {
            ConfigTipsData data0 = ConfigTipsDataMgr.Get(10021);
            MessageBox.Open(data0.caption, data0.content, MessageBox.Mode.Ok, null, null, null);
        }
        else if (Clock.Instance.seconds < GameData.exchangeData.begin_time ||
                Clock.Instance.seconds > GameData.exchangeData.end_time)
        {
            // Times before begin_time or after end_time are rejected; both bounds themselves are
            // allowed.
            ConfigTipsData data1 = ConfigTipsDataMgr.Get(10022);
            MessageBox.Open(data1.caption, data1.content, MessageBox.Mode.Ok, null, null, null);
        }
        else
        {
            // times caps how many codes the player may hold; reaching it shows tip 10025 and
            // stops.
            if (GameData.GetExchangeCodeList().Count >= GameData.exchangeData.times)
            {
                ConfigTipsData data2 = ConfigTipsDataMgr.Get(10025);
                MessageBox.Open(data2.caption, data2.content, MessageBox.Mode.Ok, null, null, null);
                return;
            }

            ConfigTipsData data = ConfigTipsDataMgr.Get(10020);
            // Only OK sends SendExchangeReq; the cancel handler does nothing.
            MessageBox.Open(data.caption, data.content, MessageBox.Mode.OkCancel, new Action<Array>(delegate(Array args)
            {
                SendAgent.SendExchangeReq();
            }), null, new Utils.VoidHandle(delegate()
            {
                
            }));
        }
    }

    /// <summary>
    /// btn3 switches back to the code list and btn2 switches to the prize description.
    /// </summary>
    private void OnClickExchangeCode(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        RefleshExchangePanel(true);
    }

    private void OnClickExchangePlayer(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        RefleshExchangePanel(false);
    }

    private void OnClickExchangeClose(GameObject go)
    {
        // Closing the exchange page returns to the settings panel through InitData, which also
        // refreshes the badge.
        m_ExchangePanel.SetActive(false);
        InitData();
    }

    /// <summary>
    /// Handles a successful exchange by storing the code and deducting cost_num from the exchange
    /// item.
    /// </summary>
    public void SetExchangeNumber(string number)
    {
        GameData.AddExchangeCode(number);
        int itemId = ConfigConstantDataMgr.GetInt("luckywheel_canexchange_usequan");
        int leftNum = GameData.GetItemNum(itemId) - GameData.exchangeData.cost_num;
        // The clamp keeps the count from going negative: holding 3 with a cost of 5 stores 0.
        leftNum = Mathf.Clamp(leftNum, 0, int.MaxValue);
        GameData.SetItemNum(itemId, leftNum);

        // The exchange page is redrawn only while the window is open, so the new code and count
        // appear at once.
        if (IsOpened)
        {
            OpenExchange();
        }
    }
}
