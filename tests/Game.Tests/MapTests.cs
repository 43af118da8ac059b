/*
 * Tests the map screen: which stages open from the saved stars, the detail panel of a picked
 * stage, starting a level with its stamina and power checks, and claiming star rewards. Each test
 * starts through OpenMap, which launches a returning player, writes stars for stages 1001001 up to
 * a last id and opens the map. Changes made to GameData after the map is open are seen by the next
 * button press without a relaunch.
 */
using UnityEngine;
using Xunit;
using static Play;

// Picking a level on MapWindow and playing it, and the star rewards.
public class MapTests
{
    const string Map = "GUI/AnchorCenter/MapWindow/AnchorCenter/";
    const string Stages = Map + "MapScroll/Dungeon/1001/";
    const string Detail = Map + "LevelDetail/";
    const string Stars = "GUI/AnchorCenter/StarRewardWindow/AnchorCenter/";

    // A returning player whose stages 1001001.. up to `last` hold the given stars, on the map.
    static void OpenMap(int last, int star2, int star3)
    {
        Play.LaunchReturning();
        // Ids run one by one from 1001001, so OpenMap(1001003, 1, 0) writes three stages and
        // OpenMap(1001001, ...) only the first.
        for (int id = 1001001; id <= last; id++)
        {
            GameData.SetDungeonStar(id, 1, star2, star3);
        }
        Play.OpenMap();
    }

    [Fact]
    public void MapOpensStagesFromTheFirstToTheOneAfterTheHighestStarred()
    {
        Fresh.Run(() =>
        {
            // Three starred stages make the current stage 1001004, so stages 001 to 004 are open
            // (collider on, white, name shown) while 005 and 006 stay closed and black.
            OpenMap(1001003, 1, 0);
            Assert.Equal(1001004, GameData.dungeonData.cur);
            for (int n = 1; n <= 6; n++)
            {
                GameObject stage = At(Stages + n.ToString("000"));
                Assert.Equal(n <= 4, stage.GetComponent<BoxCollider>().enabled);
                Assert.Equal(n <= 4 ? Color.white : Color.black, stage.GetComponent<UISprite>().color);
                Assert.Equal(n <= 4, Shown(Stages + n.ToString("000") + "/name"));
            }
            Assert.Equal("lab-dengji001", At(Stages + "003/star/1").GetComponent<UISprite>().spriteName);
            Assert.Equal("lab-dengji002", At(Stages + "003/star/2").GetComponent<UISprite>().spriteName);
            // 6 is the stars held, two on each of three stages, and 3 is what the first star
            // reward needs, as the reward test's 3/3 also shows.
            Assert.Equal("6/3", Text("GUI/AnchorCenter/MapWindow/AnchorBR/panel/btn_star/Label"));
            Play.Click("GUI/AnchorCenter/MapWindow/AnchorTL/panel/BTN-Return");
            Assert.DoesNotContain("MapWindow", WindowManager.Instance.OpenedWindows());
        });
    }

    [Fact]
    public void StageDetailShowsNameGoalsStarsAndRewards()
    {
        Fresh.Run(() =>
        {
            // Only stage 1001001 holds stars, with the second set and the third not, which the
            // detail shows as a white second goal star and a black third.
            OpenMap(1001001, 1, 0);
            Play.Click(Stages + "001");
            Assert.Equal("第1关", Text(Detail + "Bg/levelname"));
            Assert.Equal("飞行500米", Text(Detail + "goals/1/dosth"));
            Assert.Equal("得分达到1000", Text(Detail + "goals/2/dosth"));
            Assert.Equal("收集10个甜甜圈", Text(Detail + "goals/3/dosth"));
            Assert.Equal(Color.white, At(Detail + "goals/2/star").GetComponent<UISprite>().color);
            Assert.Equal(Color.black, At(Detail + "goals/3/star").GetComponent<UISprite>().color);
            // The first reward slot is hidden for stage 001 but shows 10 for stage 002.
            Assert.False(Shown(Detail + "reward/1"));
            Assert.Equal("200", Text(Detail + "reward/2/num"));
            Assert.Equal("300", Text(Detail + "reward/3/num"));
            // The current power 105 is tagged white while it reaches the recommended 100; on stage
            // 003 the recommendation is 110 and the same 105 is tagged red.
            Assert.Equal("推荐战力:100  当前战力:[FFFFFF]105[-]", Text(Detail + "Bg/tili"));

            Play.Click(Stages + "002");
            Assert.Equal("第2关", Text(Detail + "Bg/levelname"));
            Assert.Equal("10", Text(Detail + "reward/1/num"));
            Assert.Equal(Color.black, At(Detail + "goals/1/star").GetComponent<UISprite>().color);
        });
    }

    [Fact]
    public void PlayWithoutStaminaOffersTheStaminaShopUnlessItIsUnlimited()
    {
        Fresh.Run(() =>
        {
            OpenMap(1001001, 0, 0);
            // Stamina is set to 0 on the live data; the first try opens a box whose confirm goes
            // to the shop, spending nothing and starting nothing.
            GameData.globalData.tili = 0;
            Play.Click(Stages + "001");
            Play.Click(Detail + "Bg/BTN-Play");
            Play.Wait(2);
            Assert.Equal("体力不足", Text(Box + "lab_title"));
            Play.Click(Box + "btn_sure");
            Assert.Contains("ShopWindow", WindowManager.Instance.OpenedWindows());
            Assert.Equal(0, GameData.globalData.tili);
            Assert.False(InTask());

            Play.Click("GUI/AnchorCenter/ShopWindow/AnchorCenter/BG/btn_close");
            // With tili_infinite set, the same stage starts even at 0 stamina, and stamina stays
            // 0.
            GameData.globalData.tili_infinite = 1;
            Play.Click(Detail + "Bg/BTN-Play");
            Play.Wait(2);
            Assert.True(InTask());
            Assert.Equal(0, GameData.globalData.tili);
        });
    }

    [Fact]
    public void PlaySpendsStaminaAndStartsTheChosenLevel()
    {
        Fresh.Run(() =>
        {
            OpenMap(1001001, 0, 0);
            int tili = GameData.globalData.tili;
            Play.Click(Stages + "002");
            Play.Click(Detail + "Bg/BTN-Play");
            // A second tap during the start effect spends nothing more.
            Play.Click(Detail + "Bg/BTN-Play");
            // The drop is the configured tili_level_cost taken once for both taps; InTask stays
            // false until the wait, then the picked stage 1001002 is running.
            Assert.Equal(tili - ConfigConstantDataMgr.GetInt("tili_level_cost"), GameData.globalData.tili);
            Assert.False(InTask());
            Play.Wait(2);
            Assert.True(InTask());
            Assert.Equal(1001002, MapWindow.curDungeonId);
        });
    }

    [Fact]
    public void WeakerCharacterIsWarnedAndMayContinue()
    {
        Fresh.Run(() =>
        {
            // Stages 001 and 002 are written so 003 is open, and its recommended 110 is above the
            // character's 105.
            OpenMap(1001002, 0, 0);
            int tili = GameData.globalData.tili;
            Play.Click(Stages + "003");
            Assert.Equal("推荐战力:110  当前战力:[FF0000]105[-]", Text(Detail + "Bg/tili"));
            Play.Click(Detail + "Bg/BTN-Play");
            Assert.Equal("战力不足", Text(Box + "lab_title"));
            // One-key max level is a purchase; unpaid, the level stays and the level does not start.
            Play.Click(Box + "btn_sure");
            Play.Wait(2);
            Assert.Equal(1, GameData.GetPlayerLevel(GameData.globalData.curPlayerId));
            Assert.Equal(tili, GameData.globalData.tili);
            Assert.False(InTask());

            Play.Click(Detail + "Bg/BTN-Play");
            Assert.Equal("继续挑战", Text(Box + "btn_cancel/Label"));
            Play.Click(Box + "btn_cancel");
            Play.Wait(2);
            // Only the continue path spends stamina, one point, and starts stage 1001003.
            Assert.Equal(tili - 1, GameData.globalData.tili);
            Assert.True(InTask());
            Assert.Equal(1001003, MapWindow.curDungeonId);
        });
    }

    [Fact]
    public void EnoughStarsClaimTheNextStarReward()
    {
        Fresh.Run(() =>
        {
            // With all three marks set on stage 1001001 it holds 3 stars, exactly what the first
            // reward needs.
            OpenMap(1001001, 1, 1);
            int gold = GameData.GetItemNum(KupaoDefine.ITEM_ID_GOLD);
            Play.Click("GUI/AnchorCenter/MapWindow/AnchorBR/panel/btn_star");
            Assert.Equal("3/3", Text(Stars + "new_lb_star/num"));
            Play.Click(Stars + "Btn_sure");
            Assert.Contains("RewardWindow", WindowManager.Instance.OpenedWindows());
            // The first claim adds 1000 gold and sets Cur_StarReward_Lv to 1.
            Assert.Equal(gold + 1000, GameData.GetItemNum(KupaoDefine.ITEM_ID_GOLD));
            Assert.Equal(1, GameData.dungeonData.Cur_StarReward_Lv);
            // The next entry needs 6 stars: nothing more to claim.
            Assert.Equal("3/6", Text(Stars + "new_lb_star/num"));
            Assert.False(Shown(Stars + "Btn_sure"));
            Assert.True(Shown(Stars + "Btn_hasget"));
            Assert.Equal("3/6", Text("GUI/AnchorCenter/MapWindow/AnchorBR/panel/btn_star/Label"));
            Play.Click(Reward + "BtnOk");
            Play.Click(Stars + "btn_reback");
            Assert.DoesNotContain("StarRewardWindow", WindowManager.Instance.OpenedWindows());
        });
    }

    [Fact]
    public void ClaimingEveryStarRewardShowsAllClaimed()
    {
        Fresh.Run(() =>
        {
            // Five stages with three marks each give 15 stars, which opens stage 006 and is enough
            // for all three reward levels claimed below.
            OpenMap(1001005, 1, 1);
            Assert.True(At(Stages + "006").GetComponent<BoxCollider>().enabled);
            int diamond = GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND);
            Play.Click("GUI/AnchorCenter/MapWindow/AnchorBR/panel/btn_star");
            // Each pass claims one level and closes the reward window before the next claim.
            for (int i = 0; i < 3; i++)
            {
                Play.Click(Stars + "Btn_sure");
                Play.Click(Reward + "BtnOk");
            }
            Assert.Equal(3, GameData.dungeonData.Cur_StarReward_Lv);
            // Across the three claims the diamonds rise by 10 in all.
            Assert.Equal(diamond + 10, GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND));
            Assert.True(Shown(Stars + "lb_allget"));
            Assert.Equal("奖励已全部领取", Text(Stars + "lb_allget"));
            Assert.False(Shown(Stars + "Btn_sure"));
        });
    }
}
