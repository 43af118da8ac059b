/*
 * Drives the game's shop screens end to end through UI clicks, then checks the resulting currency,
 * item, stamina and purchase records in GameData. Each test runs inside Fresh.Run and starts from
 * LaunchWith or OpenKupaoShop, which fix the diamond and gold balances. It then clicks paths built
 * from the prefix constants and asserts on labels, window state and stored data. Real-money offers
 * go through the SDK flag TestPaid: before a test sets it to true a payment ends unpaid and grants
 * nothing, and afterwards the same click grants the reward. Waits after payment clicks let the
 * answer land before the asserts.
 */
using Xunit;
using static Play;

// ShopWindow, PurchaseWindow, KupaoShopWindow and the payment path.
public class ShopTests
{
    /// <summary>
    /// Path prefixes into the UI hierarchy. Rows and KRows address the first item row of the shop
    /// lists, and Offers the purchase window's list, where each ItemN holds a first and a second
    /// entry.
    /// </summary>
    const string Top = "GUI/AnchorCenter/MainFrameTopWindow/AnchorTL/";
    const string Shop = "GUI/AnchorCenter/ShopWindow/AnchorCenter/";
    const string Rows = Shop + "SCV_Items/Item/";
    const string Pur = "GUI/AnchorCenter/PurchaseWindow/";
    const string Offers = Pur + "AnchorCenter/SCV_Items/";
    const string Kupao = "GUI/AnchorCenter/KupaoShopWindow/";
    const string KRows = Kupao + "AnchorL/SCV_Items/Item/";

    /// <summary>
    /// Launches through Play.LaunchReturning and then overwrites the diamond and gold counts, so
    /// the tests can compute expected balances from the numbers they pass in.
    /// </summary>
    static void LaunchWith(int diamonds, int gold)
    {
        Play.LaunchReturning();
        GameData.SetItemNum(KupaoDefine.ITEM_ID_DIAMOND, diamonds);
        GameData.SetItemNum(KupaoDefine.ITEM_ID_GOLD, gold);
    }

    // The endless run is open once the highest stage passes wujing_can_play_level.
    static void OpenKupaoShop(int diamonds, int gold)
    {
        // Stars on stages 1001001 and 1001002 unlock the endless shop; the assert stops a test
        // early if the unlock did not take.
        LaunchWith(diamonds, gold);
        GameData.SetDungeonStar(1001001, 1, 0, 0);
        GameData.SetDungeonStar(1001002, 1, 0, 0);
        Play.OpenEndlessShop();
        Assert.True(Opened("KupaoShopWindow"));
    }

    static bool InEndlessRun()
    {
        // The null check makes this return false instead of throwing when no KupaoModeMgr instance
        // exists. It is true only while the current mode is KupaoModeInfinite.
        return Module<KupaoModeMgr>.Instance != null && Module<KupaoModeMgr>.Instance.KupaoMode is KupaoModeInfinite;
    }

    [Fact]
    public void ShopDiamondRowTakesPriceOver100DiamondsAndGrantsThroughRewardWindow()
    {
        Fresh.Run(() =>
        {
            LaunchWith(100, 1000);
            // Stamina is read before the purchase so the grant can be checked as a difference.
            int tili = GameData.globalData.tili;
            Play.Click(Top + "tili/BTN-Add");
            Assert.Equal("体力商店", Text(Shop + "BG/title"));
            Assert.Equal("10仙桃", Text(Rows + "ShopItem/name"));
            Play.Click(Rows + "ShopItem/btn_buy");
            // 100 - 10 = 90: the first stamina row costs 10 diamonds and grants 10 stamina.
            Assert.Equal(90, GameData.diamond);
            Assert.Equal(tili + 10, GameData.globalData.tili);
            // The shop closes while the reward window shows, and it reopens with refreshed
            // counters after BtnOk.
            Assert.False(Opened("ShopWindow"));
            Assert.Equal("10", Text(Reward + "Item0/num"));
            Play.Click(Reward + "BtnOk");
            Assert.True(Opened("ShopWindow"));
            Assert.Equal("90", Text(Shop + "resurrection/num"));
            Assert.Equal((tili + 10).ToString(), Text(Shop + "tili/num"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void ShopShortOfDiamondsTipsAndSwitchesToTheDiamondTab()
    {
        Fresh.Run(() =>
        {
            // With 0 diamonds the gold row ShopItem#3 cannot be paid, so confirming the tip
            // switches ShopWindow to the diamond tab instead of buying.
            LaunchWith(0, 1000);
            Play.Click(Top + "gold/BTN-Add");
            Assert.Equal("金币商店", Text(Shop + "BG/title"));
            Assert.Equal("600000金币", Text(Rows + "ShopItem#3/name"));
            Play.Click(Rows + "ShopItem#3/btn_buy");
            Assert.Equal("钻石不足", Text(Box + "lab_title"));
            Play.Click(Box + "btn_sure");
            Assert.Equal("钻石商店", Text(Shop + "BG/title"));
            Assert.Equal("60钻石", Text(Rows + "ShopItem/name"));
            // The refused purchase leaves both balances unchanged and opens no reward window.
            Assert.Equal(0, GameData.diamond);
            Assert.Equal(1000, GameData.gold);
            Assert.False(Opened("RewardWindow"));
        });
    }

    [Fact]
    public void ShopRefusesStaminaWhenUnlimitedOrAtTheQuota()
    {
        Fresh.Run(() =>
        {
            LaunchWith(100, 1000);
            // Unlimited stamina blocks the first row, and the tip is cancelled before the second
            // check.
            GameData.globalData.tili_infinite = 1;
            Play.Click(Top + "tili/BTN-Add");
            Play.Click(Rows + "ShopItem/btn_buy");
            Assert.Equal("已拥有无限体力，无需购买", Text(Box + "lab_text"));
            Play.Click(Box + "btn_cancel");

            GameData.globalData.tili_infinite = 0;
            // Setting stamina to exactly the quota value shows that the refusal already triggers
            // at the limit, not only above it.
            GameData.globalData.tili = ConfigConstantDataMgr.GetInt("tili_quota_num");
            Play.Click(Rows + "ShopItem#2/btn_buy");
            Assert.Equal("体力已满，无需购买", Text(Box + "lab_text"));
            // Neither refusal changes anything: diamonds stay at 100 and stamina stays at the
            // quota.
            Assert.Equal(100, GameData.diamond);
            Assert.Equal(ConfigConstantDataMgr.GetInt("tili_quota_num"), GameData.globalData.tili);
            Assert.False(Opened("RewardWindow"));
        });
    }

    [Fact]
    public void PurchaseWindowTabsShowTheGoldAndPropOffers()
    {
        Fresh.Run(() =>
        {
            LaunchWith(100, 1000);
            Play.Click("GUI/AnchorCenter/MainWindow/AnchorTL/btns/BTN-Shop");
            Assert.Equal("商城", Text(Pur + "AnchorCenter/BG/title"));
            Assert.Equal("10000金币", Text(Offers + "Item0/first/name"));
            // The BG child of a tab button marks the selected tab, and it moves between gold and
            // prop as the tabs are clicked.
            Assert.True(Shown(Pur + "AnchorBottom/btn_gold/BG"));
            Play.Click(Pur + "AnchorBottom/btn_prop");
            Assert.Equal("磁铁礼包", Text(Offers + "Item0/first/name"));
            Assert.Equal("水娃礼包", Text(Offers + "Item3/first/name"));
            Assert.False(Shown(Pur + "AnchorBottom/btn_gold/BG"));
            Assert.True(Shown(Pur + "AnchorBottom/btn_prop/BG"));
            Play.Click(Pur + "AnchorBottom/btn_gold");
            Assert.Equal("10000金币", Text(Offers + "Item0/first/name"));
            // The gold tab lists fewer rows than the prop tab, so Item2 is hidden there.
            Assert.False(Shown(Offers + "Item2"));
            Play.Click(Pur + "AnchorCenter/BG/btn_back");
            Assert.False(Opened("PurchaseWindow"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void PurchaseWindowRecordsLimitedOffersAndShowsThemSoldOut()
    {
        Fresh.Run(() =>
        {
            LaunchWith(1000, 0);
            Play.Click("GUI/AnchorCenter/MainWindow/AnchorTL/btns/BTN-Shop");
            Play.Click(Pur + "AnchorBottom/btn_prop");

            // quota 0: bought, no record, still on sale
            Play.Click(Offers + "Item0/first/btn_buy");
            // 1000 - 30 = 970, and the offer adds 3 of item 20003.
            Assert.Equal(970, GameData.diamond);
            Assert.Equal(3, GameData.GetItemNum(20003));
            Assert.Null(GameData.GetPurchaseDataById(40060201));
            Assert.True(Shown(Offers + "Item0/first/btn_buy"));
            Play.Click(Reward + "BtnOk");

            // quota 2: once a day
            Play.Click(Offers + "Item2/first/btn_buy");
            // The stored buy_num is 1, and the row swaps its buy button for the sold-out one.
            Assert.Equal(1, GameData.GetPurchaseDataById(40060205).buy_num);
            Assert.True(Shown(Offers + "Item2/first/btn_sellout"));
            Assert.False(Shown(Offers + "Item2/first/btn_buy"));
            Play.Click(Reward + "BtnOk");

            // quota 1: once for ever
            Play.Click(Offers + "Item2/second/btn_buy");
            Assert.Equal(1, GameData.GetPurchaseDataById(40060206).buy_num);
            Assert.Equal(5, GameData.GetItemNum(20001));
            Assert.Equal(5000, GameData.gold);
            Assert.True(Shown(Offers + "Item2/second/btn_sellout"));
            // 1000 - 30 - 10 - 30 = 930 after the three offers. The one-time offer also added 5 of
            // item 20001 and 5000 gold.
            Assert.Equal(1000 - 30 - 10 - 30, GameData.diamond);
            Play.Click(Reward + "BtnOk");

            // The next day the daily offer is on sale again, the one-time offer is not.
            Clock.Instance.SetGameTime((int)Clock.Instance.seconds + 86400);
            Play.Click(Pur + "AnchorBottom/btn_gold");
            Play.Click(Pur + "AnchorBottom/btn_prop");
            Assert.True(Shown(Offers + "Item2/first/btn_buy"));
            Assert.True(Shown(Offers + "Item2/second/btn_sellout"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void PurchaseWindowRefusesDoubleGoldOnceOwned()
    {
        Fresh.Run(() =>
        {
            LaunchWith(500, 0);
            Play.Click("GUI/AnchorCenter/MainWindow/AnchorTL/btns/BTN-Shop");
            Play.Click(Pur + "AnchorBottom/btn_prop");
            Assert.Equal("永久双倍金币", Text(Offers + "Item1/second/name"));
            Play.Click(Offers + "Item1/second/btn_buy");
            // Permanent double gold sets doublegold_infinite to 2 and costs 200 diamonds: 500 -
            // 200 = 300.
            Assert.Equal(2, GameData.globalData.doublegold_infinite);
            Assert.Equal(300, GameData.diamond);
            Play.Click(Reward + "BtnOk");

            // A second click is refused with a tip, leaves diamonds at 300 and opens no reward
            // window.
            Play.Click(Offers + "Item1/second/btn_buy");
            Assert.Equal("已买过永久双倍金币", Text(Box + "lab_text"));
            Assert.Equal(300, GameData.diamond);
            Assert.False(Opened("RewardWindow"));
        });
    }

    [Fact]
    public void KupaoShopBuysWithGoldOrDiamondsAddsTheItemAndSwitchesItOn()
    {
        Fresh.Run(() =>
        {
            OpenKupaoShop(10, 1000);
            // The start-use flag of item 20001 is off before buying; the purchase adds one item
            // and turns the flag on.
            Assert.False(ItemShopDataMgr.InfiniteStartUsingItemDict[20001]);
            Play.Click(KRows + "ShopItem/btn_buy");
            // 1000 - 500 = 500 gold for the first row. ShopItem#3 is paid in diamonds instead: 10
            // - 5 = 5.
            Assert.Equal(500, GameData.gold);
            Assert.Equal(1, GameData.GetItemNum(20001));
            Assert.True(ItemShopDataMgr.InfiniteStartUsingItemDict[20001]);
            Assert.True(Shown(KRows + "ShopItem/BTN_Open/BG"));
            Assert.Equal("1", Text(KRows + "ShopItem/count"));

            Play.Click(KRows + "ShopItem#3/btn_buy");
            Assert.Equal(5, GameData.diamond);
            Assert.Equal(1, GameData.GetItemNum(20003));
            Assert.True(ItemShopDataMgr.InfiniteStartUsingItemDict[20003]);

            // BTN_Open toggles the flag back off and hides its BG marker.
            Play.Click(KRows + "ShopItem/BTN_Open");
            Assert.False(ItemShopDataMgr.InfiniteStartUsingItemDict[20001]);
            Assert.False(Shown(KRows + "ShopItem/BTN_Open/BG"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void KupaoShopShortOfGoldTipsAndOpensTheGoldShop()
    {
        Fresh.Run(() =>
        {
            // 100 gold is too little for ShopItem#2. Confirming the tip opens the gold tab of
            // ShopWindow, and nothing is deducted, added or switched on.
            OpenKupaoShop(10, 100);
            Play.Click(KRows + "ShopItem#2/btn_buy");
            Assert.Equal(Tip(10003), Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure");
            Assert.Equal("金币商店", Text(Shop + "BG/title"));
            Assert.Equal(100, GameData.gold);
            Assert.Equal(0, GameData.GetItemNum(20002));
            Assert.False(ItemShopDataMgr.InfiniteStartUsingItemDict[20002]);
        });
    }

    [Fact]
    public void KupaoShopStartWithoutStaminaOffersTheStaminaShopAndStartsNoRun()
    {
        Fresh.Run(() =>
        {
            OpenKupaoShop(10, 0);
            // Stamina is zeroed after the shop opens so the start button hits the empty case.
            GameData.globalData.tili = 0;
            Play.Click(Kupao + "AnchorBR/btn_start");
            Assert.Equal("体力不足", Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure2");
            Assert.Equal("体力商店", Text(Shop + "BG/title"));
            // Waiting two seconds gives any run time to start before InEndlessRun confirms that
            // none did.
            Play.Wait(2);
            Assert.False(InEndlessRun());
            Play.NoErrors();
        });
    }

    [Fact]
    public void RealMoneyOfferEndsUnpaidAndOnlyAPaidAnswerGrantsTheShopReward()
    {
        Fresh.Run(() =>
        {
            LaunchWith(0, 0);
            Play.Click(Top + "tili/BTN-Add");
            // ShopItem#3 on the stamina tab is a real-money row, priced by its button label.
            Assert.Equal("￥10元", Text(Rows + "ShopItem#3/btn_buy/Label"));
            Play.Click(Rows + "ShopItem#3/btn_buy");
            // The wait lets the SDK answer come back. Unpaid, it shows Tip(10037), hides the busy
            // window and records and grants nothing.
            Play.Wait(1);
            Assert.Equal(Tip(10037), Text(Box + "lab_text"));
            Assert.False(Shown("GUI/BusyWindow"));
            Assert.Equal(0, GameData.globalData.tili_infinite);
            Assert.Null(GameData.GetPurchaseDataById(40060303));
            Assert.False(Opened("RewardWindow"));
            Play.Click(Box + "btn_sure2");
            Assert.True(Shown(Rows + "ShopItem#3/btn_buy"));

            // With TestPaid on, the same click succeeds: unlimited stamina is set, buy_num 1 is
            // recorded and the row shows sold-out.
            SolravioSDKInterface.TestPaid = true;
            Play.Click(Rows + "ShopItem#3/btn_buy");
            Play.Wait(1);
            Assert.Equal(1, GameData.globalData.tili_infinite);
            Assert.Equal(1, GameData.GetPurchaseDataById(40060303).buy_num);
            Assert.True(Opened("RewardWindow"));
            Play.Click(Reward + "BtnOk");
            Assert.True(Shown(Rows + "ShopItem#3/btn_sellout"));
            // Once stamina is unlimited, the stamina counter shows multilingual entry 37.
            Assert.Equal(ConfigMultilingualDataMgr.Get(37).value, Text(Shop + "tili/num"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void PaidTopUpInTheShopAddsThePackAndBuysTheRow()
    {
        Fresh.Run(() =>
        {
            LaunchWith(5, 0);
            Play.SetHour(12);
            SolravioSDKInterface.TestPaid = true;
            int tili = GameData.globalData.tili;
            Play.Click(Top + "tili/BTN-Add");
            Play.Click(Rows + "ShopItem#2/btn_buy");
            // ShopItem#2 costs 25 diamonds with only 5 on hand, so the tip offers a 120-diamond
            // pack to cover the gap.
            Assert.Equal("购买120钻石，立即补足差额！", Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure2");
            Play.Wait(1);
            // 5 + 120 - 25 = 100: the paid pack is added, then the row is bought at once for 30
            // stamina, and no message box stays open.
            Assert.Equal(5 + 120 - 25, GameData.diamond);
            Assert.Equal(tili + 30, GameData.globalData.tili);
            Assert.False(Opened("MessageBox"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void PaidPurchaseWindowOfferGrantsItsGifts()
    {
        Fresh.Run(() =>
        {
            LaunchWith(0, 0);
            SolravioSDKInterface.TestPaid = true;
            Play.Click("GUI/AnchorCenter/MainWindow/AnchorTL/btns/BTN-Shop");
            Play.Click(Pur + "AnchorBottom/btn_prop");
            Play.Click(Offers + "Item3/first/btn_buy");
            Play.Wait(1);
            // The paid offer grants level 1 of entry 10005 and 50 diamonds, and records buy_num 1.
            Assert.Equal(1, GameData.GetPlayerLevel(10005));
            Assert.Equal(50, GameData.diamond);
            Assert.Equal(1, GameData.GetPurchaseDataById(40060305).buy_num);
            Play.Click(Reward + "BtnOk");
            // After BtnOk the purchase window is back, and clicking the prop tab again shows the
            // offer as sold out.
            Assert.True(Opened("PurchaseWindow"));
            Play.Click(Pur + "AnchorBottom/btn_prop");
            Assert.True(Shown(Offers + "Item3/first/btn_sellout"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void KupaoShopTopUpGoesToTheSdkAndOnlyAPaidAnswerBuysTheItem()
    {
        Fresh.Run(() =>
        {
            OpenKupaoShop(0, 0);
            Play.SetHour(12);
            // With 0 diamonds, ShopItem#3 asks for a top-up. The unpaid SDK answer leaves the
            // diamond and item counts at 0.
            Play.Click(KRows + "ShopItem#3/btn_buy");
            Play.Click(Box + "btn_sure2");
            Play.Wait(1);
            Assert.Equal(Tip(10037), Text(Box + "lab_text"));
            Assert.Equal(0, GameData.diamond);
            Assert.Equal(0, GameData.GetItemNum(20003));
            Play.Click(Box + "btn_sure2");

            SolravioSDKInterface.TestPaid = true;
            Play.Click(KRows + "ShopItem#3/btn_buy");
            Play.Click(Box + "btn_sure2");
            Play.Wait(1);
            // 120 - 5 = 115: the paid 120-diamond pack covers the 5-diamond price, and then the
            // item is added and switched on.
            Assert.Equal(120 - 5, GameData.diamond);
            Assert.Equal(1, GameData.GetItemNum(20003));
            Assert.True(ItemShopDataMgr.InfiniteStartUsingItemDict[20003]);
            Play.NoErrors();
        });
    }
}
