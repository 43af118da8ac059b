/*
 * Runs a lucky-wheel window with 8 prize slots and a 16-light ring. OnUpdate shows the free-spin
 * countdown, animates the lights and turns the wheel. A spin starts in WheelStartResp, which picks
 * the cost mode, draws a slot and sets the target angle. The wheel speeds up for befRotateTime
 * seconds, then slows down until it lands on the slot, and UnlockUI then pays the reward. The
 * canClickGo and rotateState flags tie these steps together and block another spin or closing
 * until UnlockUI runs.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class LuckyWheelWindow : SingletonWindow<LuckyWheelWindow>
{
    private bool _rotateState = false;

    /// <summary>
    /// Each change restarts the light timing. Turning the spin off runs every queued handler once
    /// and then empties the queue.
    /// </summary>
    private bool rotateState
    {
        set
        {
            _rotateState = value;
            //光效显示设置
            lightStartTime = Time.time;
            lightMoveCount = 0;
            if (!_rotateState)
            {
                foreach (var handle in handlerList)
                {
                    if (handle != null)
                    {
                        handle();
                    }
                }
                handlerList.Clear();
            }
        }

        get
        {
            return _rotateState;
        }
    }

    /// <summary>
    /// True only when the window exists, is open and is spinning.
    /// </summary>
    public static bool RotateState
    {
        get
        {
            return SingletonWindow<LuckyWheelWindow>.Instance != null
           && SingletonWindow<LuckyWheelWindow>.Instance.IsOpened
           && SingletonWindow<LuckyWheelWindow>.Instance.rotateState;
        }
    }
    
    /// <summary>
    /// Light animation clock: lightStartTime is the reference time and lightMoveCount counts the
    /// steps taken since that time.
    /// </summary>
    float lightStartTime;
    int lightMoveCount;
    float startRotateTime;
    /// <summary>
    /// Set on the first frame after the speed-up phase, once the slow-down target has been
    /// computed.
    /// </summary>
    bool firstGetRsp;
    /// <summary>
    /// ZNeedRotateValue is the total number of degrees for the slow-down phase, ZRotateValue is the
    /// offset taken from the drawn slot, and ZCurrentRotateValue is the number of degrees turned so
    /// far.
    /// </summary>
    float ZNeedRotateValue;
    float ZRotateValue;
    float ZCurrentRotateValue;
    bool hasReached;

    int luckywheel_useitem;
    int luckywheel_useitem_num;
    int luckywheel_free_hour;
    int luckywheel_need_use_quan_times;
    GameObject ButtonClose;
    GameObject Wheel;
    GameObject GoButton;
    GameObject lightsParentGo;
    GameObject TimeTips;
    UILabel timeTipLabel;

    UILabel CostLabel;
    UISprite GoldIcon;
    UILabel FreeLabel;

    int index = 0;
    /// <summary>
    /// Speed-up lasts 3 s and ramps to 900 degrees/s. The slow-down adds 3 full turns and never
    /// goes below 30 degrees/s.
    /// </summary>
    float befRotateTime = 3f;
    float rotateSpeed = 900;
    int integerMultiples = 3;
    bool canClickGo = true;
    float minSpeed = 30;

    /// <summary>
    /// Callbacks run once when a spin ends.
    /// </summary>
    List<Utils.VoidHandle> handlerList = new List<Utils.VoidHandle>();

    public LuckyWheelWindow()
        : base(WindowDef.LayerType.Panel2)
    {

    }

    public override string Bundle
    {
        get
        {
            return "LuckyWheelWindow";
        }
    }

    /// <summary>
    /// Each time the window becomes active, it plays the pop-up sound and refreshes the owned
    /// count.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            SoundManager.PlayAudio("sys_winpop");
            Reflesh();
        }
    }

    public void Reflesh()
    {
        RefleshQuanNum();
    }

    /// <summary>
    /// Copies the Go button's cost icon to the left panel and shows how many of the spin item the
    /// player owns.
    /// </summary>
    void RefleshQuanNum()
    {
        Find<UISprite>("AnchorCenter/MainUI_Big/Left/GoldIcon").spriteName = Find<UISprite>("AnchorCenter/MainUI_Big/GoButton/GoldIcon").spriteName;
        Find<UILabel>("AnchorCenter/MainUI_Big/Left/CostLabel").text = string.Empty + GameData.GetItemNum(luckywheel_useitem);
    }

    public override void Close()
    {
        base.Close();
    }

    protected override void OnStart()
    {
        base.OnStart();
        luckywheel_useitem = ConfigConstantDataMgr.GetInt("luckywheel_useitem");
        luckywheel_useitem_num = ConfigConstantDataMgr.GetInt("luckywheel_useitem_num");
        luckywheel_free_hour = ConfigConstantDataMgr.GetInt("luckywheel_free_hour");
        luckywheel_need_use_quan_times = ConfigConstantDataMgr.GetInt("luckywheel_need_use_quan_times");
        ButtonClose = Find("AnchorCenter/CloseButton");
        Wheel = Find("AnchorCenter/MainUI_Big/Wheel");
        GoButton = Find("AnchorCenter/MainUI_Big/GoButton");
        lightsParentGo = Find("AnchorCenter/MainUI_Big/Light");
        TimeTips = Find("AnchorCenter/MainUI_Big/TimeTips");
        timeTipLabel = TimeTips.Find<UILabel>("Label");
        CostLabel = Find<UILabel>("AnchorCenter/MainUI_Big/GoButton/CostLabel");
        GoldIcon = Find<UISprite>("AnchorCenter/MainUI_Big/GoButton/GoldIcon");
        FreeLabel = Find<UILabel>("AnchorCenter/MainUI_Big/GoButton/FreeLabel");
        // Wheel child i shows the lucky-wheel config entry i+1, which is the same mapping UnlockUI
        // uses when it pays out.
        for (int i = 0; i < 8; i++)
        {
            ConfigLuckyWheelData data = ConfigLuckyWheelDataMgr.Get(i + 1);
            Wheel.transform.GetChild(i).Find<UILabel>("Label").text = "x" + data.item_num;
            Wheel.transform.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.item_id).icon;
        }        
        Find<UISprite>("AnchorCenter/MainUI_Big/GoButton/GoldIcon").spriteName = ConfigItemDataMgr.Get(luckywheel_useitem).icon;
        Find<UILabel>("AnchorCenter/MainUI_Big/GoButton/CostLabel").text = string.Empty + luckywheel_useitem_num;
        Register(ButtonClose).onClick = OnClickClose;
        Register(GoButton).onClick = OnClickStartWheel;
        // Subscribed here and unsubscribed in OnDestroy, so the owned count follows item changes
        // while the window exists.
        RegisterCb(true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        RegisterCb(false);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Seconds left until a free spin. For example, with 4 free hours, last spin at 1000 and
        // now at 5000: 14400 - 5000 + 1000 = 10400, shown as 2:53:20.
        int countDown = luckywheel_free_hour*60*60 - (int)Singleton<Clock>.Instance.seconds + GameData.wheelData.Last_Wheel_TimeStamp;
        // Without a synchronized clock the countdown stays at the full period, so the free label
        // never shows.
        if (!Singleton<Clock>.Instance.IsTimeSynchronized())
        {
            countDown = luckywheel_free_hour * 60 * 60;
        }
        if (countDown > 0)
        {
            timeTipLabel.text = string.Format("{0}后免费", GetFormatTime(countDown));
            this.timeTipLabel.transform.parent.gameObject.SetActive(true);
            this.GoldIcon.gameObject.SetActive(true);
            this.CostLabel.gameObject.SetActive(true);
            this.FreeLabel.gameObject.SetActive(false);
        }
        else
        {
            this.timeTipLabel.transform.parent.gameObject.SetActive(false);
            this.GoldIcon.gameObject.SetActive(false);
            this.CostLabel.gameObject.SetActive(false);
            this.FreeLabel.gameObject.SetActive(true);
        }

        //光效
        if (rotateState)
        {
            // While spinning, three timers share lightMoveCount. This one lights the 4 lights
            // whose index matches sel modulo 4.
            if (Time.time > lightStartTime + lightMoveCount * 0.2f)
            {
                lightMoveCount++;
                int sel = lightMoveCount % 16;
                for (int i = 0; i < 16; i++)
                {
                    if ((16 + i - sel) % 4 == 0)
                    {
                        lightsParentGo.transform.GetChild(i).gameObject.SetActive(true);
                    }
                    else
                    {
                        lightsParentGo.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }

            // This timer shows an alternating pattern: lights with an even index plus count are
            // on, and the others are off.
            if (Time.time > lightStartTime + lightMoveCount * 0.3f)
            {
                lightMoveCount++;
                for (int i = 0; i < 16; i++)
                {
                    int k = i + lightMoveCount;
                    if (k % 2 == 1)
                    {
                        lightsParentGo.transform.GetChild(i).gameObject.SetActive(false);
                    }
                    else
                    {
                        lightsParentGo.transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
            }

            // Repeats the wheel's degrees-per-frame step from below so that the light speed
            // follows the wheel speed.
            float rotateValue = 0;
            if (Time.time <= startRotateTime + befRotateTime)
            {
                rotateValue = rotateSpeed * Time.deltaTime * (Time.time - startRotateTime) / befRotateTime;
            }
            else
            {
                if (ZCurrentRotateValue < ZNeedRotateValue && !hasReached)
                {
                    float weight = Mathf.Clamp((ZNeedRotateValue - ZCurrentRotateValue) / ZNeedRotateValue, 0, 1);
                    rotateValue = Mathf.Max(rotateSpeed * weight, minSpeed) * Time.deltaTime;
                }
            }
            // The step interval shrinks as the wheel speeds up: 0.4/rotateValue, clamped to
            // 0.02–0.5 s. A 10-degree frame gives 0.04 s, and a stopped wheel gives 0.02 s.
            float nextLightPassTime = Mathf.Clamp(rotateValue > 0 ? (0.4f / rotateValue) : 0.02f, 0.02f, 0.5f);
            if (Time.time > lightStartTime + nextLightPassTime)
            {
                lightMoveCount++;
                lightStartTime = Time.time;
                int sel = lightMoveCount % 16;
                for (int i = 0; i < 16; i++)
                {
                    if ((i - sel) % 4 == 0 || (16 + i - sel) % 4 == 0)
                    {
                        lightsParentGo.transform.GetChild(i).gameObject.SetActive(true);
                    }
                    else
                    {
                        lightsParentGo.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }

        }
        else
        {
            // While idle and no reward window is open, the alternating pattern flips every 0.6 s.
            if (!SingletonWindow<RewardWindow>.Instance.IsOpened && Time.time > lightStartTime + 0.6f)
            {
                lightMoveCount++;
                lightStartTime = Time.time;
                for (int i = 0; i < 16; i++)
                {
                    int k = i + lightMoveCount;
                    if (k % 2 == 1)
                    {
                        lightsParentGo.transform.GetChild(i).gameObject.SetActive(false);
                    }
                    else
                    {
                        lightsParentGo.transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
            }
        }

        if (!rotateState)
        {
            return;
        }
        //转盘
        if (Time.time <= startRotateTime + befRotateTime)
        {
            // The per-frame step grows linearly with elapsed time and reaches 900 degrees/s at 3
            // s.
            Wheel.transform.Rotate(Vector3.back, rotateSpeed * Time.deltaTime * (Time.time - startRotateTime) / befRotateTime);
        }
        else
        {
            if (!firstGetRsp)
            {
                firstGetRsp = true;
                float tmpEulerAngleZ = Wheel.transform.eulerAngles.z;
                // Adding the current z cancels the starting angle, because rotating about
                // Vector3.back lowers z. Final z = z0 - 1080 - (360 - 45·index) - z0 ≡ 45·index.
                // For index 2 from z0 = 100, the target is 1450 degrees and the wheel ends at 90.
                ZNeedRotateValue = 360 * integerMultiples + ZRotateValue + tmpEulerAngleZ;
                ZCurrentRotateValue = 0;
            }
            if (ZCurrentRotateValue < ZNeedRotateValue && !hasReached)
            {
                // Speed scales with the share still to go, for example 725 of 1450 left gives 450
                // degrees/s, and it is floored at 30 so the wheel always arrives.
                float weight = Mathf.Clamp((ZNeedRotateValue - ZCurrentRotateValue) / ZNeedRotateValue, 0, 1);
                float rotateValue = Mathf.Max(rotateSpeed * weight, minSpeed) * Time.deltaTime;
                ZCurrentRotateValue += rotateValue;
                //最后一次到位的判断标志
                float diffCurAndNeed = ZCurrentRotateValue - ZNeedRotateValue;
                // An overshoot is cut from this frame's step, so the wheel stops exactly on the
                // target. hasReached then sends the next frame to UnlockUI.
                if (diffCurAndNeed > 0)
                {
                    rotateValue -= diffCurAndNeed;
                    hasReached = true;
                }

                Wheel.transform.Rotate(Vector3.back, rotateValue);
            }
            else
            {
                UnlockUI();
            }
        }
    }

    /// <summary>
    /// Ends a spin: it re-enables clicks and clears the spin flags, which also runs the queued
    /// handlers. It then pays the slot's config entry, adds the item locally, opens the reward
    /// window and reports the gain through PluginRequest.
    /// </summary>
    public void UnlockUI()
    {
        canClickGo = true;
        rotateState = false;
        firstGetRsp = false;

        hasReached = false;
        List<ItemData> reward = new List<ItemData>();
        ConfigLuckyWheelData data = ConfigLuckyWheelDataMgr.Get(index + 1);
        int item_id = data.item_id;
        int item_num = data.item_num;
        reward.Add(new ItemData(item_id, item_num));
        SingletonWindow<RewardWindow>.Instance.Open(reward);
        GameData.AddItem(item_id, item_num);
        PluginRequest.Instance.GetItem(item_id.ToString(), ConfigItemDataMgr.Get(item_id).name, item_num, "转盘抽奖获得");
    }

    public void WheelStartResp()
    {
        ConfigLuckyWheelDataMgr.Flag flag = ConfigLuckyWheelDataMgr.Flag.Free;
        index = 0;
        // Positive means the free spin is not ready yet, so the spin is paid with one spin item.
        int countDown = luckywheel_free_hour * 60 * 60 - (int)Singleton<Clock>.Instance.seconds + GameData.wheelData.Last_Wheel_TimeStamp;
        if (countDown > 0)
        {
            // With no spin item, the spin is refused with a config tip and no state changes.
            if (GameData.GetItemNum(luckywheel_useitem) <= 0)
            {
                ConfigTipsData data2 = ConfigTipsDataMgr.Get(10019);
                MessageBox.Open(data2.caption, string.Format(data2.content, ConfigItemDataMgr.Get(luckywheel_useitem).name), MessageBox.Mode.Ok);
                return;
            }
            //只消耗代币券
            {
                // When the counter is used up, one spin draws from Quan_Dozen and refills the
                // counter. With a refill of 10, the next 10 paid spins use Quan, and the eleventh
                // uses Quan_Dozen.
                if (GameData.wheelData.Need_use_quan_left_times <= 0)
                {
                    flag = ConfigLuckyWheelDataMgr.Flag.Quan_Dozen;
                    GameData.wheelData.Need_use_quan_left_times = luckywheel_need_use_quan_times;
                }
                else
                {
                    flag = ConfigLuckyWheelDataMgr.Flag.Quan;
                    GameData.wheelData.Need_use_quan_left_times -= 1;
                }
                GameData.AddItem(luckywheel_useitem, -1);
                PluginRequest.Instance.ConsumeItem(luckywheel_useitem.ToString(), ConfigItemDataMgr.Get(luckywheel_useitem).name, 1, "转盘抽奖");
            }
        }
        else
        {
            // A free spin stamps the current time, which restarts the countdown.
            flag = ConfigLuckyWheelDataMgr.Flag.Free;
            GameData.wheelData.Last_Wheel_TimeStamp = (int)Singleton<Clock>.Instance.seconds;
        }
        //通用(禁掉点击)
        canClickGo = false;
        // The drawn value is expected to be between 1 and 8. Other values are clamped, so any
        // value of 0 or below lands on slot 0 after the error log.
        int item = ConfigLuckyWheelDataMgr.GetRandomItem(flag);
        if (item <= 0)
            Logger.Error("错误"+item);
        index = Mathf.Clamp(item, 1, 8) - 1;
        Logger.Debug("{0} {1}", flag, item);
        // Each slot is 45 degrees. See OnUpdate for how this offset becomes the final angle.
        ZRotateValue = 360 - index * 45;
        // Starting the spin resets the light timing, and startRotateTime begins the speed-up
        // phase.
        rotateState = true;
        startRotateTime = Time.time;
        SoundManager.PlayAudio("sys_turntable");
    }

    void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // The click sound plays even while a spin blocks closing.
        if (!canClickGo)
        {
            return;
        }
        Close();
    }

    void OnClickStartWheel(GameObject go)
    {
        if (!canClickGo)
        {
            return;
        }
        // The cost choice depends on the server clock, so spins wait for synchronization.
        if (!Singleton<Clock>.Instance.IsTimeSynchronized())
        {
            ConfigTipsData data2 = ConfigTipsDataMgr.Get(10018);
            MessageBox.Open(data2.caption, data2.content, MessageBox.Mode.Ok);
            return;
        }
        WheelStartResp();
    }

    /// <summary>
    /// For example, 3725 seconds becomes 1:02:05. Hours are neither padded nor capped.
    /// </summary>
    string GetFormatTime(int seconds)
    {
        int h = seconds / 3600;
        int m = (seconds - h * 3600) / 60;
        int s = seconds % 60;
        return string.Format("{0}:{1:D2}:{2:D2}", h, m, s);
    }

    void RegisterCb(bool register)
    {
        if (register)
        {
            GameAction.itemChangeAction += ItemChangeCb;
        }
        else
        {
            GameAction.itemChangeAction -= ItemChangeCb;
        }
    }
    void ItemChangeCb(int itemId, int num)
    {
        if (luckywheel_useitem == itemId)
        {
            RefleshQuanNum();
        }
    }
}
