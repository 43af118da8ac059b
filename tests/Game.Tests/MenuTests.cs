/*
 * Exercises the main menu through its buttons in fresh launches: switching characters, the unlock,
 * level-up, strengthen and clothes panels opened from the player panel, the level-up show after a
 * paid max level, the sliding sub-menu with settings and about, and the hub's other buttons.
 * Switch and OpenPanel click and then wait out the walk and slide animations, so the asserts after
 * them see a settled screen. Gold, diamonds, items and levels are written straight into GameData,
 * and real-money offers stay unpaid unless a test sets TestPaid. Two tests run two launches on one
 * data folder to check what the first left behind.
 */
using UnityEngine;
using Xunit;
using static Play;

// The main menu: characters, unlock, level up, level-up show, strengthen, clothes, settings and the
// hub's other buttons, each from its buttons.
public class MenuTests
{
    const string Main = "GUI/AnchorCenter/MainWindow/";
    const string Player = Main + "AnchorL/player/";
    const string Info = Main + "AnchorR/info/";
    const string Sub = Main + "AnchorTR/btns/";
    const string Levelup = "GUI/AnchorCenter/LevelupWindow/AnchorR/content/";
    const string Rows = "GUI/AnchorCenter/StrengthenWindow/AnchorRight/BG/";
    const string Clothes = "GUI/AnchorCenter/ClothesWindow/AnchorR/content/";
    const string Outfit = Clothes + "MapScroll/grid/";
    const string Setting = "GUI/AnchorCenter/SettingWindow/AnchorCenter/";
    const string LevelupShow = "GUI/AnchorCenter/LevelupShowWindow/AnchorC/levelup/";

    // Another character by a button under the player panel: the old model walks out and the new one
    // in before switching is allowed again.
    static void Switch(string button)
    {
        Play.Click(Player + button);
        // The 2.5 seconds cover both walks; a click made during them does not switch again, so two
        // quick clicks still land on 10002.
        Play.Wait(2.5f);
    }

    static void Next()
    {
        Switch("switch/BTN-Right");
    }

    // A hub sub-panel button: the info block slides aside, the panel slides in.
    static void OpenPanel(string button)
    {
        Play.Click(Player + "down/" + button);
        // The 3 second wait lets both slides finish before the panel is read.
        Play.Wait(3);
    }

    [Fact]
    public void BrowsingCyclesThroughTheCharactersAndRefreshesThePanels()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // A returning player starts on 10001; BTN-Right moves to 10002, which is not owned, so
            // the panel offers BTN-Create and hides BTN-Levelup.
            Assert.Equal("小飞", Text(Info + "name"));
            Next();
            Assert.Equal(10002, GameData.globalData.curPlayerId);
            Assert.Equal("阿虎", Text(Info + "name"));
            Assert.True(Shown(Player + "down/BTN-Create"));
            Assert.False(Shown(Player + "down/BTN-Levelup"));

            // Two steps left from 10002 pass 10001 and wrap to 10007; thumbnails count from 0 for
            // 10001, so index 6 is 10007 and turns white while index 0 is black.
            Switch("switch/BTN-Left");
            Switch("switch/BTN-Left");
            Assert.Equal(10007, GameData.globalData.curPlayerId);
            Assert.Equal("女神", Text(Info + "name"));
            Assert.Equal(Color.white, At(Player + "drag/grid/6").GetComponent<UISprite>().color);
            Assert.Equal(Color.black, At(Player + "drag/grid/0").GetComponent<UISprite>().color);
            Play.NoErrors();
        });
    }

    [Fact]
    public void SwitchingWaitsForTheModelToEnterAndThumbnailsPickDirectly()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            Play.Click(Player + "switch/BTN-Right");
            Next();
            Assert.Equal(10002, GameData.globalData.curPlayerId);

            // Thumbnail 4 picks 10005 directly, and after the wait its model reports LoadDone.
            Switch("drag/grid/4");
            Assert.Equal(10005, GameData.globalData.curPlayerId);
            Assert.Equal("水娃", Text(Info + "name"));
            Assert.True(MainWindow.Instance.player.LoadDone);
        });
    }

    [Fact]
    public void UnlockingACharacterWithGoldSpendsItAfterTheConfirmation()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // Gold is set to 6000 so the 5000 price leaves 1000.
            GameData.gold = 6000;
            Next();
            OpenPanel("BTN-Create");
            Assert.Equal("5000", Text(Levelup + "Bg/buy/Btn_buy2/label/num"));
            Play.Click(Levelup + "Bg/buy/Btn_buy2");
            Assert.Equal("是否花费5000[pic=icon_gold]购买？", Text(Box + "lab_text"));
            // Gold is taken only on the confirmation: after btn_sure 1000 remains, 10002 is level
            // 1 and the buy button gives way to the level-up one.
            Play.Click(Box + "btn_sure");

            Assert.Equal(1000, GameData.gold);
            Assert.Equal(1, GameData.GetPlayerLevel(10002));
            Assert.True(Shown(Player + "ui_buycar_unlock"));
            Assert.True(Shown(Player + "down/BTN-Levelup"));
            Assert.True(Shown(Levelup + "Bg/levelup/Btn_levelup"));
            Assert.False(Shown(Levelup + "Bg/buy/Btn_buy2"));
        });
    }

    [Fact]
    public void StartingWithAnUnownedCharacterShortOfGoldOffersAPurchaseThatStaysUnpaid()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // The hour is set with SetHour; at 12 starting with the unowned 10002 opens a purchase
            // box, while at 23 the unlock shows tip 10003 and opens the gold shop.
            Play.SetHour(12);
            Next();
            Play.Click(Main + "AnchorBR/btns/BTN-LevelStart");
            Assert.False(Opened("MapWindow"));
            Assert.Equal("购买角色", Text(Box + "lab_title"));
            // Accepting the offer ends at tip 10037 with nothing bought: level 0 and the launch's
            // 1000 gold.
            Play.Click(Box + "btn_sure2");
            Play.Wait(1);

            Assert.Equal(Tip(10037), Text(Box + "lab_text"));
            Assert.Equal(0, GameData.GetPlayerLevel(10002));
            Assert.Equal(1000, GameData.gold);
            Play.NoErrors();
        });
    }

    [Fact]
    public void UnlockingShortOfGoldOutsideTheOfferHoursTipsAndOpensTheGoldShop()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            Play.SetHour(23);
            Next();
            OpenPanel("BTN-Create");
            Play.Click(Levelup + "Bg/buy/Btn_buy2");
            Assert.Equal(Tip(10003), Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure");
            Assert.Equal("金币商店", Text("GUI/AnchorCenter/ShopWindow/AnchorCenter/BG/title"));
            Assert.Equal(1000, GameData.gold);
            Assert.Equal(0, GameData.GetPlayerLevel(10002));
            Play.NoErrors();
        });
    }

    [Fact]
    public void TheOtherWayFollowsTheGetWaySignInTipOrFragments()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // Thumbnail 3 is 10004; its other way shows tip 10028 and, on cancel, it stays locked.
            Switch("drag/grid/3");
            OpenPanel("BTN-Create");
            Play.Click(Levelup + "Bg/buy/Btn_buy1");
            Assert.Equal(Tip(10028), Text(Box + "lab_text"));
            Play.Click(Box + "btn_cancel");
            Assert.Equal(0, GameData.GetPlayerLevel(10004));

            // 12 of item 25006 against the need of 10 unlock 10006 through Btn_buy1 and leave 12 -
            // 10 = 2.
            GameData.SetItemNum(25006, 12);
            Switch("drag/grid/5");
            Assert.Equal("12/10", Text(Levelup + "Bg/buy/Btn_buy1/label/num"));
            Play.Click(Levelup + "Bg/buy/Btn_buy1");
            Assert.Equal(1, GameData.GetPlayerLevel(10006));
            Assert.Equal(2, GameData.GetItemNum(25006));
            Play.NoErrors();
        });
    }

    [Fact]
    public void LevelingUpWithGoldRaisesTheLevelAndTheNextPrice()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            OpenPanel("BTN-Levelup");
            Assert.Equal("Lv1", Text(Levelup + "Bg/name/lv"));
            // Level 1 to 2 costs 500 of the launch's 1000 gold, leaving 500; the next price then
            // reads 1000 and the oil value 115.
            Assert.Equal("500", Text(Levelup + "Bg/levelup/Btn_levelup/num"));
            Play.Click(Levelup + "Bg/levelup/Btn_levelup");

            Assert.Equal(2, GameData.GetPlayerLevel(10001));
            Assert.Equal(500, GameData.gold);
            Assert.Equal("Lv2", Text(Levelup + "Bg/name/lv"));
            Assert.Equal("Lv2", Text(Info + "name/LV"));
            Assert.Equal("1000", Text(Levelup + "Bg/levelup/Btn_levelup/num"));
            Assert.Equal("115", Text(Levelup + "value/oil/cur"));

            // Returning waits 3 seconds so the window closes, the mask hides and the button scale
            // is back to one.
            Play.Click(Levelup + "Bg/Btn_return");
            Play.Wait(3);
            Assert.False(Opened("LevelupWindow"));
            Assert.False(Shown(Player + "mask"));
            Assert.Equal(Vector3.one, At(Player + "down/BTN-Levelup").transform.localScale);
            Play.NoErrors();
        });
    }

    [Fact]
    public void LevelingUpWithItemsNeedsTheFullCountAndStopsAtTheTop()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // 10002 is put at level 4 with 2 of item 21005 against a need of 3: the first try
            // shows tip 10010 and keeps level 4; one more item makes 3, which raises it to 5, uses
            // all three and leaves gold at 1000.
            GameData.SetPlayerLevel(10002, 4);
            GameData.SetItemNum(21005, 2);
            Next();
            OpenPanel("BTN-Levelup");
            Assert.Equal("2/3", Text(Levelup + "Bg/levelup/Btn_levelup/num"));
            Play.Click(Levelup + "Bg/levelup/Btn_levelup");
            Assert.Equal(Tip(10010), Text(Box + "lab_text"));
            Assert.Equal(4, GameData.GetPlayerLevel(10002));

            Play.Click(Box + "btn_sure2");
            GameData.AddItem(21005, 1);
            Play.Click(Levelup + "Bg/levelup/Btn_levelup");
            Assert.Equal(5, GameData.GetPlayerLevel(10002));
            Assert.Equal(0, GameData.GetItemNum(21005));
            Assert.Equal(1000, GameData.gold);
            // At level 5 neither level-up button is shown.
            Assert.False(Shown(Levelup + "Bg/levelup/Btn_levelup"));
            Assert.False(Shown(Levelup + "Bg/levelup/Btn_maxlevelup"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void RealMoneyOffersOnTheLevelUpPanelStayUnpaid()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            Play.SetHour(12);
            // 100 gold is short of the 500 price, so the level-up button opens the one-key box;
            // both paid routes end at tip 10037 and leave level, gold and diamonds as they were.
            GameData.gold = 100;
            OpenPanel("BTN-Levelup");
            Play.Click(Levelup + "Bg/levelup/Btn_levelup");
            Assert.Equal("一键升级", Text(Box + "lab_title"));
            Assert.Equal("购买20000金币，补足金币，角色立即升一级！", Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure2");
            Play.Wait(1);
            Assert.Equal(Tip(10037), Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure2");

            Play.Click(Levelup + "Bg/levelup/Btn_maxlevelup");
            Play.Wait(1);
            Assert.Equal(Tip(10037), Text(Box + "lab_text"));
            Assert.Equal(1, GameData.GetPlayerLevel(10001));
            Assert.Equal(100, GameData.gold);
            Assert.Equal(10, GameData.diamond);
            Play.NoErrors();
        });
    }

    [Fact]
    public void APaidMaxLevelFromTheMapShowsTheGainsAnimated()
    {
        Fresh.Run(() =>
        {
            // TestPaid is set inside the body, so it lives only in this fresh load and does not
            // carry into other tests.
            SolravioSDKInterface.TestPaid = true;
            Play.LaunchReturning();
            GameData.SetDungeonStar(1001001, 1, 0, 0);
            GameData.SetDungeonStar(1001002, 1, 0, 0);
            // Playing stage 003 with the two before it starred brings up the box whose btn_sure
            // here raises 10001 straight to level 5.
            Play.PlayStage("003");
            Play.Click(Box + "btn_sure");
            Assert.Equal(5, GameData.GetPlayerLevel(10001));
            Assert.True(Opened("LevelupShowWindow"));
            // A tap on the mask before the count-up ends leaves the show open; after a second it
            // reads +40 oil to 145, from 105 before, and +8 speed to 38, and the next tap closes
            // it.
            Play.Click(LevelupShow + "mask");
            Assert.True(Opened("LevelupShowWindow"));

            Play.Wait(1);
            Assert.Equal(ConfigMultilingualDataMgr.Get(63).value, Text(LevelupShow + "title"));
            Assert.Equal("+40", Text(LevelupShow + "oil/add"));
            Assert.Equal("+8", Text(LevelupShow + "speed/add"));
            Assert.Equal("145", Text(LevelupShow + "oil/cur"));
            Assert.Equal("38", Text(LevelupShow + "speed/cur"));
            Play.Click(LevelupShow + "mask");
            Assert.False(Opened("LevelupShowWindow"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void StrengtheningSpendsTheItemAndRaisesThePropUpToTheTop()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            GameData.gold = 3000;
            OpenPanel("BTN-Stronger");
            // Row 1, prop 21003, costs 1000 then 2000, so 3000 gold covers both buys and leaves 0;
            // level 2 is its top, where the upgrade button hides and the lock label shows.
            Assert.Equal("1000", Text(Rows + "StrengthenItem1/btn_upgrade/lb_price"));
            Play.Click(Rows + "StrengthenItem1/btn_upgrade");
            Assert.Equal(2000, GameData.gold);
            Assert.Equal(1, GameData.GetPropStrengthenLv(21003, 10001));
            Assert.Equal("2000", Text(Rows + "StrengthenItem1/btn_upgrade/lb_price"));
            Assert.Equal("现有2000", Text(Rows + "StrengthenItem1/num"));

            // Right after a success a further tap is ignored without a box, so the wait lets the
            // second buy count.
            Play.Wait(2);
            Play.Click(Rows + "StrengthenItem1/btn_upgrade");
            Assert.Equal(0, GameData.gold);
            Assert.Equal(2, GameData.GetPropStrengthenLv(21003, 10001));
            Assert.False(Shown(Rows + "StrengthenItem1/btn_upgrade"));
            Assert.Equal("已满级", Text(Rows + "StrengthenItem1/btn_lock/lb_tips"));
            Assert.Equal(0, GameData.GetPropStrengthenLv(21004, 10001));
            Play.NoErrors();
        });
    }

    [Fact]
    public void StrengtheningIsRefusedWithoutTheItemsOrTheCharacterAndPausesAfterASuccess()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            OpenPanel("BTN-Stronger");
            // The first tap spends the launch's 1000 gold on row 1; the row 2 tap right after it
            // is ignored with no box and no level.
            Play.Click(Rows + "StrengthenItem1/btn_upgrade");
            Play.Click(Rows + "StrengthenItem2/btn_upgrade");
            Assert.False(Opened("MessageBox"));
            Assert.Equal(0, GameData.GetPropStrengthenLv(21004, 10001));

            Play.Wait(2);
            // After the wait row 2 answers with tip 10034 and stays at level 0.
            Play.Click(Rows + "StrengthenItem2/btn_upgrade");
            Assert.Equal(Tip(10034), Text(Box + "lab_text"));
            Assert.Equal(0, GameData.GetPropStrengthenLv(21004, 10001));
            Play.Click(Box + "btn_sure2");

            // On the unowned 10002, row 1 is refused with tip 10035 even with 5000 gold, and no
            // gold is spent.
            GameData.gold = 5000;
            Next();
            Play.Click(Rows + "StrengthenItem1/btn_upgrade");
            Assert.Equal(Tip(10035), Text(Box + "lab_text"));
            Assert.Equal(0, GameData.GetPropStrengthenLv(21003, 10002));
            Assert.Equal(5000, GameData.gold);
            Play.NoErrors();
        });
    }

    [Fact]
    public void BuyingAnOutfitWithGoldWearsItAndOwnedOnesAreWornAtOnce()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            GameData.gold = 6000;
            OpenPanel("BTN-Choth");
            Assert.Equal("1/3", Text(Clothes + "Bg/levelname"));
            // Outfit 2 costs 5000 of the 6000 gold; once bought it is worn, the count reads 2/3,
            // the gold bonus +6% and skin mesh 1 is active.
            Play.Click(Outfit + "2/btn");
            Assert.Equal(Tip(10013), Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure");

            Assert.Equal(1000, GameData.gold);
            Assert.Equal(2, GameData.GetPlayerClothes(10001));
            Assert.Equal("2/3", Text(Clothes + "Bg/levelname"));
            Assert.True(Shown(Outfit + "2/gou"));
            Assert.Equal("+6%", Text(Info + "add/gold/num"));
            Assert.True(MainWindow.Instance.player.GetCurCityPlayer().skin_meshs[1].activeSelf);

            // Owned outfit 1 is worn back at once with no box, and the bonus returns to +1%.
            Play.Click(Outfit + "1/btn");
            Assert.False(Opened("MessageBox"));
            Assert.Equal(1, GameData.GetPlayerClothes(10001));
            Assert.Equal("+1%", Text(Info + "add/gold/num"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void BuyingAnOutfitWithDiamondsAddsItsOilToTheCharacter()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // Level 1 makes 10002 owned, and its outfit 2 costs 50 of the 60 diamonds; the
            // outfit's +10 oil then shows in the oil value, 120.
            GameData.SetPlayerLevel(10002, 1);
            GameData.diamond = 60;
            Next();
            OpenPanel("BTN-Choth");
            Assert.Equal("50", Text(Outfit + "2/btn/cost"));
            Assert.Equal("油量+10", Text(Outfit + "2/desc"));
            Play.Click(Outfit + "2/btn");
            Play.Click(Box + "btn_sure");

            Assert.Equal(10, GameData.diamond);
            Assert.Equal(2, GameData.GetPlayerClothes(10002));
            Assert.Equal("120", Text(Info + "oil/cur"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void OutfitsAreRefusedShortOfGoldOrWithoutTheDungeonStar()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            OpenPanel("BTN-Choth");
            // With the launch's 1000 gold, the outfit 2 confirm shows tip 10003 and its btn_sure
            // opens the gold shop, buying nothing.
            Play.Click(Outfit + "2/btn");
            Play.Click(Box + "btn_sure");
            Assert.Equal(Tip(10003), Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure");
            Assert.Equal("金币商店", Text("GUI/AnchorCenter/ShopWindow/AnchorCenter/BG/title"));
            Assert.Equal(1000, GameData.gold);
            Assert.Null(GameData.GetClothes(10001, 2));
            Play.Click("GUI/AnchorCenter/ShopWindow/AnchorCenter/BG/btn_close");

            // The star outfit's button is dark and deaf; previewing it and leaving asks to get it.
            Assert.False(At(Outfit + "3/btn").GetComponent<BoxCollider>().enabled);
            Play.Click(Outfit + "3/icon");
            Play.Click(Clothes + "Bg/Btn_return");
            Assert.Equal(Tip(10013), Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure");
            // Accepting the ask ends at tip 10026, so outfit 3 is not added and outfit 1 stays
            // worn.
            Assert.Equal(Tip(10026), Text(Box + "lab_text"));
            Assert.Null(GameData.GetClothes(10001, 3));
            Assert.Equal(1, GameData.GetPlayerClothes(10001));
            Play.NoErrors();
        });
    }

    [Fact]
    public void AWornPreviewLeavesNoPendingStepForALaterCancel()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            GameData.AddClothes(10001, 2);
            // Stages 1001001 to 1001003 are starred so outfit 3's button takes taps, unlike in the
            // test before.
            GameData.SetDungeonStar(1001001, 1, 0, 0);
            GameData.SetDungeonStar(1001002, 1, 0, 0);
            GameData.SetDungeonStar(1001003, 1, 0, 0);
            OpenPanel("BTN-Choth");
            Play.Click(Outfit + "2/icon");
            Play.Click(Player + "down/BTN-Stronger");
            Assert.Equal(2, GameData.GetPlayerClothes(10001));

            Play.Click(Outfit + "3/btn");
            // The cancel on outfit 3's box does not carry out the earlier switch to strengthen:
            // after 3 seconds clothes is still open and strengthen is not.
            Play.Click(Box + "btn_cancel");
            Play.Wait(3);
            Assert.True(Opened("ClothesWindow"));
            Assert.False(Opened("StrengthenWindow"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void SettingsFromTheSlidingSubMenuAreStoredAndReadBackOnTheNextLaunch()
    {
        string folder = Fresh.NewDataFolder();
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // The first tap opens the sub-menu: the taohao mark hides and the switch turns to 0
            // degrees, compared to one decimal place.
            Play.Click(Sub + "Switch/BTN-Switch");
            Play.Wait(2);
            Assert.False(Shown(Sub + "Switch/taohao"));
            Assert.Equal(0f, At(Sub + "Switch/BTN-Switch").transform.localEulerAngles.z, 1);
            Play.Click(Sub + "Down/Sub/Grid/BTN-Setting");
            Assert.True(Opened("SettingWindow"));
            // The sub-menu slides back once a button is used.
            Play.Wait(2);
            Assert.True(Shown(Sub + "Switch/taohao"));
            Assert.Equal(180f, At(Sub + "Switch/BTN-Switch").transform.localEulerAngles.z, 1);
            // Music and shock are switched off in the first launch; the second launch on the same
            // folder reads both as off with sound effects on, and Music's close button turns music
            // on again.
            Play.Click(Setting + "SetPanel/Music/BTN_Open");
            Play.Click(Setting + "SetPanel/Shock/BTN_Open");
            Assert.False(SoundManager.MusicEnable);
            Assert.True(Shown(Setting + "SetPanel/Music/BTN_Close"));
            Assert.False(Shown(Setting + "SetPanel/Music/BTN_Open"));
            GameHost.Quit();
        }, folder);
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            Assert.False(SoundManager.MusicEnable);
            Assert.False(SoundManager.ShockEnable);
            Assert.True(SoundManager.AudioEnable);
            Play.Click(Sub + "Down/Sub/Grid/BTN-Setting");
            Assert.True(Shown(Setting + "SetPanel/Music/BTN_Close"));
            Assert.True(Shown(Setting + "SetPanel/MusicEffect/BTN_Open"));
            Play.Click(Setting + "SetPanel/Music/BTN_Close");
            Assert.True(SoundManager.MusicEnable);
        }, folder);
    }

    [Fact]
    public void AboutShowsTheVersionedTextAndCloseGoesBackToSettings()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            Play.Click(Sub + "Down/Sub/Grid/BTN-Setting");
            Play.Click(Setting + "SetPanel/btn_about");
            Assert.Equal(ConfigMultilingualDataMgr.Get(45).value, Text(Setting + "BG/title"));
            // The about text puts GameDef.GetVersion() before .0.0, so a version of 3 would read
            // 3.0.0.
            Assert.Equal("飞跃冒险\n版本 " + GameDef.GetVersion() + ".0.0\n祝你玩得开心！", Text(Setting + "AboutPanel/Label"));

            // The first close leaves the about panel for the settings panel, and the second closes
            // the window.
            Play.Click(Setting + "BG/btn_close");
            Assert.True(Opened("SettingWindow"));
            Assert.True(Shown(Setting + "SetPanel"));
            Assert.False(Shown(Setting + "AboutPanel"));
            Play.Click(Setting + "BG/btn_close");
            Assert.False(Opened("SettingWindow"));
        });
    }

    [Fact]
    public void HubButtonsOpenTheirWindows()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            Play.Click(Main + "AnchorTL/btns/BTN-MonthCard");
            Assert.True(Opened("MonthcardWindow"));
            Play.Click(Main + "AnchorTL/btns/BTN-LuckWheel");
            Assert.True(Opened("LuckyWheelWindow"));
            Play.Click(Main + "AnchorTL/btns/BTN-Gift");
            Assert.True(Opened("GiftBagMainWindow"));
            Play.Click(Main + "AnchorBR/btns/BTN-LevelStart");
            Assert.True(Opened("MapWindow"));
            Play.Click(Main + "AnchorTL/btns/BTN-Shop");
            // The shop button may open either of two windows, so either passes.
            Assert.True(Opened("PurchaseWindow") || Opened("GiftBagWindow"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void EndlessAndRankStayLockedUntilTheFirstLevelIsPassed()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // Before stage 1001001 holds stars, the endless and rank buttons only show a lock box
            // and nothing opens; one SetDungeonStar on it, with no relaunch, lets the endless
            // button open KupaoShopWindow.
            Assert.True(Shown(Main + "AnchorBR/btns/BTN-WuJingStart/BG"));
            Play.Click(Main + "AnchorBR/btns/BTN-WuJingStart");
            Assert.Equal("通关第1关后开启无尽模式", Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure2");
            Play.Click(Main + "AnchorTL/btns/BTN-Rank");
            Assert.Equal("通关第1关后开启", Text(Box + "lab_text"));
            Play.Click(Box + "btn_sure2");
            Assert.False(Opened("KupaoShopWindow"));

            GameData.SetDungeonStar(1001001, 1, 0, 0);
            Play.Click(Main + "AnchorBR/btns/BTN-WuJingStart");
            Assert.True(Opened("KupaoShopWindow"));
        });
    }

    [Fact]
    public void InfoIconsToggleTheirTipAndLevelUpIconsShowItWhileHeld()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // An info icon toggles its desc, so a second click hides it.
            Play.Click(Info + "talent/2/icon");
            Assert.Equal("5级起分数加成+5%", Text(Info + "talent/2/desc/label"));
            Play.Click(Info + "talent/2/icon");
            Assert.False(Shown(Info + "talent/2/desc"));
            Play.Click(Info + "skill/1/icon");
            Assert.Equal("冲刺，持续3秒", Text(Info + "skill/1/desc/label"));

            OpenPanel("BTN-Levelup");
            Assert.Equal(Color.black, At(Levelup + "talent/1/icon").GetComponent<UISprite>().color);
            // On the level-up panel the desc shows only while the icon is held, through press and
            // release commands.
            Play.Do("press " + Levelup + "talent/1/icon");
            Assert.Equal("3级起金币加成+5%", Text(Levelup + "talent/1/desc/label"));
            Play.Do("release " + Levelup + "talent/1/icon");
            Assert.False(Shown(Levelup + "talent/1/desc"));
        });
    }

    [Fact]
    public void BothQuitButtonsExitThroughTheSdk()
    {
        string folder = Fresh.NewDataFolder();
        // Each quit button is tried in its own launch; QuitRequested reads false at the start of
        // the second, so only that run's button sets it there.
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            Play.Click(Main + "AnchorTR/BTN-Quit");
            Assert.True(Engine.QuitRequested);
        }, folder);
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            Assert.False(Engine.QuitRequested);
            Play.Click(Sub + "Down/Sub/Grid/BTN-Quit");
            Assert.True(Engine.QuitRequested);
        }, folder);
    }

    [Fact]
    public void OnlyOneSubPanelIsOpenAtATime()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            OpenPanel("BTN-Choth");
            // An open panel's button is scaled to 1.2 and goes back to one when another panel
            // opens, and each panel opened closes the one before.
            Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), At(Player + "down/BTN-Choth").transform.localScale);
            OpenPanel("BTN-Stronger");
            Assert.False(Opened("ClothesWindow"));
            Assert.True(Opened("StrengthenWindow"));
            Assert.Equal(Vector3.one, At(Player + "down/BTN-Choth").transform.localScale);
            OpenPanel("BTN-Levelup");
            Assert.False(Opened("StrengthenWindow"));
            Assert.True(Opened("LevelupWindow"));
            Assert.False(Shown(Player + "mask"));
            Play.NoErrors();
        });
    }
}
