/*
 * Singleton bridge between the game, a platform SDK and analytics calls. Awake stores the
 * instance, initialises the gift config and the SDK, and routes the SDK's login, logout and
 * payment results to private handlers; payment results go on to PluginResponse. Purchase builds
 * the SDK payment parameters from a purchase config entry. The tracking methods log locally and
 * forward to analytics only when GameDef.isRelease is true, except CancelLevel.
 */
using UnityEngine;

public class PluginRequest : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so Instance is null until this component has woken.
    /// </summary>
    private static PluginRequest _instance;
    public static PluginRequest Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        ConfigGiftDefaultDataMgr.InitConfig();
        SolravioSDKInterface.Instance.Init();
        LEESDKCallBack.InitCallback();
        // The SDK callbacks are wired after Init, and each lambda forwards to a handler below.
        SolravioSDKInterface.Instance.OnLoginSuc = result => OnLoginSuc(result);
        SolravioSDKInterface.Instance.OnLogout = () => OnLogout();
        SolravioSDKInterface.Instance.OnPaySuc = result => OnPayResult(result);
    }

    void OnDestory()
    {
        _instance = null;
        if (SolravioSDKInterface.Instance.IsSupportLogout())
        {
            SolravioSDKInterface.Instance.Logout();
        }
        Logger.Debug("haha OnDestory");
    }

    #region sdk

    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="m_cpd"></param>
    /// <param name="orderId"></param>
    public void Purchase(ConfigPurchaseData m_cpd, string orderId = "")
    {
        // In non-release builds, success is also reported at once through PluginResponse with the
        // config id.
        Debug.Log("GameDef.isRelease === " + GameDef.isRelease);
        if (!GameDef.isRelease)
        {
            PluginResponse.Instance.PurchaseSuc(m_cpd.id.ToString());
        }
        SolravioPayparams pay = new SolravioPayparams();
        pay.productId = m_cpd.id.ToString();
        pay.productName = m_cpd.name;
        pay.productDesc = m_cpd.desc;
        pay.payMode = 1;
        pay.price = m_cpd.price;
        // The order id is the text form of Clock.Instance.seconds.
        pay.orderID = Clock.Instance.seconds.ToString();
        // For example, app_product_id "7" gives "TOOL7".
        pay.egameCode = string.Format("TOOL{0}", m_cpd.app_product_id);
        // The operator codes are zero-padded to three digits: "7" gives "007" and "42" gives
        // "042". Ids of 100 or more leave them unset, and a non-numeric id makes int.Parse throw.
        if (int.Parse(m_cpd.app_product_id) >= 1 && int.Parse(m_cpd.app_product_id) < 10)
        {
            pay.meegoCode = string.Format("00{0}", m_cpd.app_product_id);
            pay.unicomCode = string.Format("00{0}", m_cpd.app_product_id);
            pay.mmCode = string.Format("00{0}", m_cpd.app_product_id);
        }
        else if (int.Parse(m_cpd.app_product_id) >= 10 && int.Parse(m_cpd.app_product_id) < 100)
        {
            pay.meegoCode = string.Format("0{0}", m_cpd.app_product_id);
            pay.unicomCode = string.Format("0{0}", m_cpd.app_product_id);
            pay.mmCode = string.Format("0{0}", m_cpd.app_product_id);
        }

        SolravioSDKInterface.Instance.Pay(pay);
    }



    /// <summary>
    /// Hands exiting to the SDK.
    /// </summary>
    public void ExitGame()
    {
        SolravioSDKInterface.Instance.SDKExit();
    }


    public void ShowMoreGame()
    {

    }

    /// <summary>
    /// Passes the pause to the SDK.
    /// </summary>
    public void OnGamePause()
    {
        SolravioSDKInterface.Instance.OnGamePause();
    }

    /// <summary>
    /// Only logs the outcome; a failure returns before the account-switch check.
    /// </summary>
    void OnLoginSuc(SolravioLoginResult result)
    {
        if (!result.isSuc)
        {
            Logger.Debug("登录失败");
            return;
        }

        if (result.isSwitchAccount)
        {
            Logger.Debug("切换帐号成功");
        }
        else
        {
            Logger.Debug("登录成功");
        }

    }

    void OnLogout()
    {
        Logger.Debug("未登录");
    }


    /// <summary>
    /// Every result that reaches this handler is passed to PluginResponse as a successful purchase
    /// of result.productID.
    /// </summary>
    void OnPayResult(SolravioPayResult result)
    {
        Logger.Debug("支付成功，商品id： " + result.productID);
        PluginResponse.Instance.PurchaseSuc(result.productID);
    }

    #endregion
    #region data collect

    /// <summary>
    /// 开始关卡
    /// </summary>
    /// <param name="levelId">关卡id</param>
    public void BeginLevel(string levelId)
    {
        // Always logs, but sends the level start to analytics only in release builds.
        Logger.Debug("关卡 " + levelId + " 开始");
        if (GameDef.isRelease)
            DCLevels.begin(levelId);
    }

    public void CompleteLevel(string levelId)
    {
        Logger.Debug("关卡 " + levelId + " 完成");
        if (GameDef.isRelease)
            DCLevels.complete(levelId);
    }

    public void FailLevel(string levelId, string reason)
    {
        Logger.Debug("关卡 " + levelId + " 失败原因： " + reason);
        if (GameDef.isRelease)
            DCLevels.fail(levelId, reason);
    }
    //退出游戏时调用
    public void CancelLevel(string levelId)
    {
        // Unlike the other tracking methods, this sends its event with no GameDef.isRelease check.
        Logger.Debug("关卡 " + levelId + " 取消");
        DCEvent.onEvent("玩家退出", "关卡id：" + levelId);
    }

    /// <summary>
    /// The task type defaults to DC_Daily.
    /// </summary>
    public void BeginTask(string taskId, DCTaskType type = DCTaskType.DC_Daily)
    {
        if (GameDef.isRelease)
            DCTask.begin(taskId, type);
    }

    public void CompleteTask(string taskId)
    {
        if (GameDef.isRelease)
            DCTask.complete(taskId);
    }

    public void FailTask(string taskId, string reason)
    {
        if (GameDef.isRelease)
            DCTask.fail(taskId, reason);
    }

    /// <summary>
    /// 用户在游戏中购买的消耗型道具
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="itemType"></param>
    /// <param name="itemCnt"></param>
    /// <param name="vituralCurrency"></param>
    /// <param name="currencyType"></param>
    /// <param name="consumePoint"></param>
    public void BuyItem(string itemId, string itemType, int itemCnt, int vituralCurrency, string currencyType, string consumePoint)
    {
        // Logs every argument, and forwards them to analytics only in release builds.
        Logger.Debug("物品购买: id = " + itemId + " name = " + itemType + " 数量 = " + itemCnt + " 消耗虚拟币数量 = " + vituralCurrency + " 消耗虚拟币类型 = " + currencyType + " 途径 = " + consumePoint);
        if (GameDef.isRelease)
            DCItem.buy(itemId, itemType, itemCnt, vituralCurrency, currencyType, consumePoint);
    }

    /// <summary>
    /// 游戏系统赠送给玩家的消耗型道具
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="itemType"></param>
    /// <param name="itemCnt"></param>
    /// <param name="reason"></param>
    public void GetItem(string itemId, string itemType, int itemCnt, string reason)
    {
        Logger.Debug("物品获得: id = " + itemId + " name = " + itemType + " 数量 = " + itemCnt + " 途径 = " + reason);
        if (GameDef.isRelease)
            DCItem.get(itemId, itemType, itemCnt, reason);
    }

    /// <summary>
    /// ClothesWindow calls this with item id "2" for gold and "1" for diamonds after buying an
    /// outfit.
    /// </summary>
    public void ConsumeItem(string itemId, string itemType, int itemCnt, string reason)
    {
        Logger.Debug("物品消耗: id = " + itemId + " name = " + itemType + " 数量 = " + itemCnt + " 途径 = " + reason);
        if (GameDef.isRelease)
            DCItem.consume(itemId, itemType, itemCnt, reason);
    }

    /// <summary>
    /// The currency is always "CNY" with a fixed payment-type label.
    /// </summary>
    public void paymentSuccess(string orderId, string iapId, double currencyAmount)
    {
        Logger.Debug("付费统计: 订单号 = " + orderId + " 计费点id = " + iapId + " 价格: " + currencyAmount);
        if (GameDef.isRelease)
            DCVirtualCurrency.paymentSuccess(orderId, iapId, currencyAmount, "CNY", "短代支付");
    }

    /// <summary>
    /// 设置某游戏币类型的总量
    /// </summary>
    /// <param name="coinNum"></param>
    /// <param name="coinType"></param>
    public void SetCoinNum(long coinNum, string coinType)
    {
        // The coin methods log nothing and forward only in release builds.
        if (GameDef.isRelease)
            DCCoin.setCoinNum(coinNum, coinType);
    }

    /// <summary>
    /// 游戏币收入
    /// </summary>
    /// <param name="reason"></param>
    /// <param name="coinType"></param>
    /// <param name="gain"></param>
    /// <param name="left"></param>
    public void GainCoin(string reason, string coinType, long gain, long left)
    {
        if (GameDef.isRelease)
            DCCoin.gain(reason, coinType, gain, left);
    }

    /// <summary>
    /// 游戏币支出
    /// </summary>
    /// <param name="reason"></param>
    /// <param name="coinType"></param>
    /// <param name="lost"></param>
    /// <param name="left"></param>
    public void LostCoin(string reason, string coinType, long lost, long left)
    {
        if (GameDef.isRelease)
            DCCoin.lost(reason, coinType, lost, left);
    }

    /// <summary>
    /// Both OnEvent overloads log, then forward only in release builds.
    /// </summary>
    public void OnEvent(string eventId)
    {
        Logger.Debug("自定义事件 " + eventId);
        if (GameDef.isRelease)
            DCEvent.onEvent(eventId);
    }

    public void OnEvent(string eventId, string label)
    {
        Logger.Debug("自定义事件 " + eventId + " label == " + label);
        if (GameDef.isRelease)
            DCEvent.onEvent(eventId, label);
    }

    /// <summary>
    /// Reports the SDK channel id to PluginResponse, calls SDK login only if the SDK says it is
    /// supported, and in release builds records the account by SystemInfo.deviceUniqueIdentifier.
    /// </summary>
    public void Login()
    {
        Logger.Debug("玩家登入");
        //登录
        bool loginSupport = SolravioSDKInterface.Instance.IsSuportLogin();
        Debug.LogError("[LoginSupport]" + loginSupport);
        int channel = SolravioSDKInterface.Instance.GetChannelId();
        Debug.LogError("Channel geted: " + channel);
        PluginResponse.Instance.ClassifyChannelId(channel.ToString());
        if (loginSupport)
        {
            SolravioSDKInterface.Instance.Login();
        }
        if (GameDef.isRelease)
            DCAccount.login(SystemInfo.deviceUniqueIdentifier);
    }
    #endregion
}
