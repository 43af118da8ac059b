/*
 * Receives payment and channel results as string messages and routes them into the game. Before a
 * purchase starts, the caller sets purchaseAction on the single instance. PurchaseSuc then looks
 * up the purchase row by the id at the front of the message, lets the window tied to that action
 * grant the reward, reports a real payment, and closes the busy and message windows. PurchaseFail
 * closes the busy window and shows a failure tip, and ClassifyChannelId stores the channel id and
 * passes it to DCAgent. Instance is set in Awake, so it is null until this component has awoken.
 */
using System;
using UnityEngine;

/// <summary>
/// 更改类名称
/// 原始类名：PluginResponse
///分包接口调用出现问题，由于java层方法调用头不一样，所以导致找不到相应的方法。
///加入ngui的回调函数具体到哪个方法需要找相应游戏的Java层代码。
/// </summary>
public class PluginResponse : MonoBehaviour
{
    /// <summary>
    /// PurchaseSuc handles only some of these values; the others reach its default branch, where no
    /// window is told but the payment report and window closing still run.
    /// </summary>
    public enum PurchaseAction
    {
        Action_Purchase = 1,
        Action_BuyPlayer = 2,
        Action_LevelUp = 3,
        Action_LevelUpMax = 4,
        Action_BuyPorp = 5,
        Action_TreasureBox = 6,
        Action_Strengthen = 7,
        Action_StarGame = 8,
        Action_BuySkill = 9,
        Action_Revive = 10,
        Action_BuyGiftBag = 11,
        Action_BuyFriendShip = 12,
        Action_TreasureBoxAll = 13,
        Action_BuyPlayerBag = 14,
        Action_PurchaseRevive = 15,
        Action_MonthCardReward = 16,
        Action_BuyPlayerClothes = 17,
        Action_BuyPermanentGift = 18,
    }

    /// <summary>
    /// Refers to the last instance whose Awake ran; a later instance replaces an earlier one.
    /// </summary>
    static public PluginResponse Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// There is a single field for the whole instance, so only one purchase can be pending: setting
    /// it for a second purchase before the first result arrives changes how the first result is
    /// handled.
    /// </summary>
    public PurchaseAction purchaseAction
    {
        set { _purchaseAction = value; }
        get { return _purchaseAction; }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// The message is split on '#' and only the first part is used, as an integer purchase id; e.g.
    /// "1005#abc" looks up purchase 1005. int.Parse throws when that part is not a number.
    /// </summary>
    public void PurchaseSuc(string responseMsg)
    {
        string[] split = responseMsg.Split(new char[] { '#' });
        int purchaseId = int.Parse(split[0]);

        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
        // When the id is unknown, only an error is logged; the busy window and any message box
        // stay open.
        if (data != null)
        {
            switch (purchaseAction)
            {
                case PurchaseAction.Action_Purchase:
                    {
                        // The two shop windows are checked separately, so each one that is open is
                        // rewarded.
                        if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<ShopWindow>.Instance.RewardForPurchase(data);
                        }
                        if (SingletonWindow<PurchaseWindow>.Instance != null && SingletonWindow<PurchaseWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<PurchaseWindow>.Instance.RewardForPurchase(data);
                        }
                    }
                    break;
                case PurchaseAction.Action_BuyPlayer:
                    {
                        // The windows are tried in this order and only the first open one handles
                        // the new player.
                        if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<LevelResultWindow>.Instance.SucceedCreatePlayer(data);
                        }
                        else if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<KupaoResultWindow>.Instance.SucceedCreatePlayer(data);
                        }
                        else if (SingletonWindow<LevelupWindow>.Instance != null && SingletonWindow<LevelupWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<LevelupWindow>.Instance.SucceedCreatePlayer(data);
                        }
                        else if (SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<LevelupWindow>.Instance.SucceedCreatePlayer(data);
                        }
                    }
                    break;
                case PurchaseAction.Action_LevelUp:
                    {
                        if (SingletonWindow<LevelupWindow>.Instance != null && SingletonWindow<LevelupWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<LevelupWindow>.Instance.SucceedLevelup(data);
                        }
                    }
                    break;
                case PurchaseAction.Action_LevelUpMax:
                    {
                        // Called on the type, so it runs whether or not a level-up window is open.
                        LevelupWindow.SucceedLevelupMax(data);
                    }
                    break;
                case PurchaseAction.Action_BuyPorp:
                    {
                        if (SingletonWindow<KupaoShopWindow>.Instance != null && SingletonWindow<KupaoShopWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<KupaoShopWindow>.Instance.RewardForPurchase(data);
                        }
                    }
                    break;
                case PurchaseAction.Action_Strengthen:
                    {
                        if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<StrengthenWindow>.Instance.RewardForPurchase(data);
                        }
                    }
                    break;
                case PurchaseAction.Action_Revive:
                    {
                        if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<HUDWindow>.Instance.ReviveForPurchase(data);
                        }
                    }
                    break;
                case PurchaseAction.Action_BuyGiftBag:
                    {
                        if (SingletonWindow<GiftBagWindow>.Instance != null && SingletonWindow<GiftBagWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<GiftBagWindow>.Instance.BuyGiftBagSuc();
                            SingletonWindow<GiftBagWindow>.Instance.Close();
                        }
                    }
                    break;
                case PurchaseAction.Action_MonthCardReward:
                    {
                        // Tip 10032 is shown with the purchase name filled into its content; this
                        // box is why the closing step below skips this action.
                        ConfigTipsData tips = ConfigTipsDataMgr.Get(10032);
                        MessageBox.Open(tips.caption, string.Format(tips.content, data.name));

                        if (SingletonWindow<MonthcardWindow>.Instance != null && SingletonWindow<MonthcardWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<MonthcardWindow>.Instance.ReviveForPurchase(data);
                        }
                    }
                    break;
                case PurchaseAction.Action_PurchaseRevive:
                    {
                        if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<HUDWindow>.Instance.RevivePurchaseTime(data);
                        }
                    }
                    break;
                case PurchaseAction.Action_BuyPlayerClothes:
                    {
                        if (SingletonWindow<ClothesWindow>.Instance != null && SingletonWindow<ClothesWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<ClothesWindow>.Instance.SucceedAddAndSetClothes(data);
                        }
                    }
                    break;
                case PurchaseAction.Action_BuyPermanentGift:
                    {
                        if (SingletonWindow<GiftBagMainWindow>.Instance != null && SingletonWindow<GiftBagMainWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<GiftBagMainWindow>.Instance.BuyGiftBagSuc(data);
                        }
                    }
                    break;
                default:
                    break;
            }
            // 真实支付
            if (data.price_type == 1)
            {

                // Only rows with price_type 1 are reported as real payments, with the clock
                // seconds, the row name and the price; price is stored in hundredths, so 600 is
                // sent as 6.0.
                PluginRequest.Instance.paymentSuccess(
                    Singleton<Clock>.Instance.seconds.ToString(),  //time
                    data.name.ToString(),// name  
                    ((float)data.price) / 100               // price yuan 
                    );
            }
            //取消等待
            BusyWindow.Instance.Close();

            //取消提示框
            if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened &&
                purchaseAction != PurchaseAction.Action_MonthCardReward &&
                purchaseAction != PurchaseAction.Action_LevelUpMax)
            {
                // Every open message box is closed except after MonthCardReward, which opened its
                // own tip above, or LevelUpMax.
                SingletonWindow<MessageBox>.Instance.Close();
            }
        }
        else
        {
            Logger.Error("the purchaseId {0} is not pass!", purchaseId);
        }
    }

    /// <summary>
    /// The message text is only logged; every failure shows tip 10037 in OkCancelMiddle mode.
    /// </summary>
    public void PurchaseFail(string msg)
    {
        Logger.Debug("msg = " + msg);
        //关闭等待中窗口。
        BusyWindow.Instance.Close();
        ConfigTipsData tipData = ConfigTipsDataMgr.Get(10037);

        MessageBox.Open(tipData.caption, tipData.content, MessageBox.Mode.OkCancelMiddle, (args) =>
        {
            // purchaseAction is read when the box's callback runs, not when the failure arrived,
            // so the HUD hears of a failed revive only if the action is still Revive then and the
            // HUD is open.
            if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened && purchaseAction == PurchaseAction.Action_Revive)
            {
                SingletonWindow<HUDWindow>.Instance.PurchaseForReviveFail();
            }
        });
    }
    /// <summary>
    /// Only logs the message.
    /// </summary>
    public void ClassifyDefaultInfo(string msg)
    {
        Logger.Debug("ClassifyDefaultInfo " + msg);
    }
    //分包接口
    public void ClassifyChannelId(string msg)
    {
        // long.Parse throws on a non-numeric message; the parsed id is stored on GameDef and then
        // handed to DCAgent as text.
        GameDef.ChannelId = long.Parse(msg);
        DCAgent.getInstance().initWithAppIdAndChannelId("YOUR_DC_APP_ID", GameDef.ChannelId.ToString());
    }

    private static PluginResponse _instance;
    private PurchaseAction _purchaseAction;
}
