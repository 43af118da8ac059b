/*
 * Clothes shop window that slides its content in with a tween when activated, builds one grid
 * entry for each configured outfit of the current player, and ticks the outfit being worn.
 * Clicking an icon previews that outfit on the city player and stores it in tempwhichclothes.
 * Clicking a button equips an owned outfit, or opens a confirmation dialog that buys it with gold
 * or diamonds, grants it by paid purchase, or unlocks it through a cleared dungeon. Closing slides
 * the content out and undoes any preview that was not confirmed. Clothes-change and player-switch
 * events, subscribed in OnStart and removed in OnDestroy, refresh the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 服装商店
/// </summary>
public class ClothesWindow : SingletonWindow<ClothesWindow>
{
    /// <summary>
    /// Set by OpenWithCB and run by Reflesh once the slide-in has finished; it is kept after
    /// running, so later opens call it again until it is replaced.
    /// </summary>
    System.Action open_end_cb;

    /// <summary>动画中禁止操作</summary>
    bool ismoving;
    GameObject content;
    GameObject item;
    UILabel title;
    GameObject grid;

    /// <summary>
    /// 1-based index of the outfit being previewed but not yet equipped; 0 means nothing differs
    /// from the worn outfit. Grid child i-1 holds outfit i, so this value also picks the grid
    /// child.
    /// </summary>
    int tempwhichclothes;
    public int Tempwhichclothes
    {
        get
        {
            return tempwhichclothes;
        }
    }

    /// <summary>
    /// Taken on each activation from the content object in component order: firstTP plays the
    /// slide-out and secondTP plays the slide-in.
    /// </summary>
    TweenPosition firstTP;
    TweenPosition secondTP;
    /// <summary>
    /// Run by the last callback of a purchase dialog and then cleared; the first callback clears it
    /// without running it, so it fires at most once for each dialog.
    /// </summary>
    System.Action m_cancelCb;

    Vector3 startPos = new Vector3(-500f, -105f, 0f);
    Vector3 endPos = new Vector3(150f, -105f, 0f);

    public override string Bundle { get { return "ClothesWindow"; } }

    /// <summary>
    /// Puts the window on the Panel2 layer.
    /// </summary>
    public ClothesWindow()
        : base(WindowDef.LayerType.Panel2)
    {
    }

    protected override void OnStart()
    {
        base.OnStart();

        // Widgets are found by path under AnchorR; item is the template that RefleshUI copies for
        // each outfit, so it is hidden here.
        title = Find<UILabel>("AnchorR/content/Bg/levelname");
        content = Find("AnchorR/content");
        item = Find("AnchorR/content/item");
        grid = Find("AnchorR/content/MapScroll/grid");
        item.SetActive(false);
        Register(Find("AnchorR/content/Bg/Btn_return")).onClick = OnClickClose;
        // Subscribing here and unsubscribing in OnDestroy must stay paired, or a destroyed window
        // would keep receiving clothes and player events.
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
            SoundManager.PlayAudio("sys_winpop");
            // The content object needs at least two TweenPosition components, because index 1
            // throws otherwise.
            var list = content.GetComponents<TweenPosition>();
            firstTP = list[0];
            secondTP = list[1];
            // Starts the slide-in, clears any preview and rebuilds the grid.
            Reflesh();
        }
    }

    /// <summary>
    /// After the base close, runs the main window's player sub-window coroutine, then resets the
    /// clothes button to scale one and hides the mask.
    /// </summary>
    public override void Close()
    {
        base.Close();
        MainWindow.Instance.StartCoroutine(MainWindow.Instance.player.ShowSubWindow(false, null, () =>
        {
            MainWindow.Instance.player.SetPlayerBtnSize(MainWindow_Player.Btn.Clothes, Vector3.one);
            MainWindow.Instance.player.SetMaskActive(false);
        }));
    }

    //顶号的时候调用，不需要显示人物
    public void _Close()
    {
        base.Close();
    }

    public void SucceedAddAndSetClothes(ConfigPurchaseData purData)
    {

    }

    #region events

    /// <summary>
    /// Ignored while a slide is running. With a pending preview, that outfit's button is clicked
    /// first and m_cancelCb closes the window only if the dialog's last callback runs. An owned
    /// preview is equipped at once and the window stays open. For example, previewing outfit 3
    /// clicks the btn of grid child 2.
    /// </summary>
    void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        if (ismoving) return;
        if (tempwhichclothes != 0)
        {
            m_cancelCb = () =>
            {
                CloseWithCb(() =>
                {
                    Close();
                });
            };
            OnBtnClick(grid.transform.GetChild(tempwhichclothes - 1).Find("btn").gameObject);
        }
        else
        {
            CloseWithCb(() =>
            {
                Close();
            });
        }
    }

    /// <summary>
    /// Previews the outfit on the city player and moves the tick without buying or equipping it.
    /// Only players above level 0 record the preview, and choosing the worn outfit sets it back to
    /// 0.
    /// </summary>
    void OnIconClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        if (!MainWindow.Instance.player.LoadDone) return;
        int playerId = GameData.globalData.curPlayerId;
        int curClothes = GameData.GetPlayerClothes(playerId);
        // Grid children are named with 1-based indices, while PlayWhichSkinMesh receives a 0-based
        // index.
        int index = int.Parse(go.transform.parent.name);
        MainWindow.Instance.player.GetCurCityPlayer().PlayWhichSkinMesh(index - 1);
        MainWindow.Instance.player.GetCurCityPlayer().ShowChangeClothesEff(playerId);
        RefleshGou(index);
        if (GameData.GetPlayerLevel(playerId) > 0)
        {
            if (index == curClothes)
                tempwhichclothes = 0;
            else
                tempwhichclothes = index;
        }
    }

    /// <summary>
    /// The outfit index comes from the name of the button's parent. If GameData holds data for that
    /// outfit, the outfit is equipped at once; otherwise a dialog opens whose first callback
    /// depends on the outfit's buy way.
    /// </summary>
    void OnBtnClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        if (!MainWindow.Instance.player.LoadDone) return;
        int playerId = GameData.globalData.curPlayerId;
        int indexClothes = int.Parse(go.transform.parent.name);
        var clothesData = GameData.GetClothes(playerId, indexClothes);
        if (clothesData != null)
        {
            //==============已拥有，设置==============
            GameData.SetPlayerClothes(playerId, indexClothes);
            // Dropping m_cancelCb here means a close started by OnClickClose does not happen, and
            // the window stays open after equipping.
            m_cancelCb = null;
        }
        else
        {
            //==============解锁==============
            ConfigChangeClothesData changeClothesData = ConfigChangeClothesDataMgr.Get(playerId, indexClothes);
            // Buy ways not listed below open no dialog.
            ConfigChangeClothesData.BuyWay buyway = changeClothesData.GetBuyWay();
            switch (buyway)
            {
                case ConfigChangeClothesData.BuyWay.Gold:
                    {
                        var tip = ConfigTipsDataMgr.Get(10013);
                        MessageBox.Open(tip.caption, tip.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, arr =>
                        {
                            // When gold is short, a second dialog can open the shop on its gold
                            // page. Otherwise buyvalue is subtracted, the outfit is added and
                            // equipped, and the spend is reported with item id "2".
                            if (GameData.gold < changeClothesData.buyvalue)
                            {
                                var tip2 = ConfigTipsDataMgr.Get(10003);
                                MessageBox.Open(tip2.caption, tip2.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, arr2 =>
                                {
                                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                                });
                            }
                            else
                            {
                                GameData.gold -= changeClothesData.buyvalue;
                                GameData.SucceedAddAndSetClothes(playerId, indexClothes);
                                PluginRequest.Instance.ConsumeItem("2", "金币", changeClothesData.buyvalue, changeClothesData.name + "_服装购买");
                            }
                            // On this path the pending close is cancelled whether or not the
                            // purchase succeeded.
                            m_cancelCb = null;
                        }, null, () =>
                        {
                            if (m_cancelCb != null)
                            {
                                m_cancelCb();
                                m_cancelCb = null;
                            }
                        });
                        break;
                    }
                case ConfigChangeClothesData.BuyWay.Diamond:
                    {
                        var tip = ConfigTipsDataMgr.Get(10013);
                        MessageBox.Open(tip.caption, tip.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, arr =>
                        {
                            // Same flow as the gold branch, using diamonds, shop page Diamond and
                            // item id "1".
                            if (GameData.diamond < changeClothesData.buyvalue)
                            {
                                var tip2 = ConfigTipsDataMgr.Get(10004);
                                MessageBox.Open(tip2.caption, tip2.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, arr2 =>
                                {
                                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                                });
                            }
                            else
                            {
                                GameData.diamond -= changeClothesData.buyvalue;
                                GameData.SucceedAddAndSetClothes(playerId, indexClothes);
                                PluginRequest.Instance.ConsumeItem("1", "钻石", changeClothesData.buyvalue, changeClothesData.name + "_服装购买");
                            }
                            m_cancelCb = null;
                        }, null, () =>
                        {
                            if (m_cancelCb != null)
                            {
                                m_cancelCb();
                                m_cancelCb = null;
                            }
                        });
                        break;
                    }
                case ConfigChangeClothesData.BuyWay.Rmb:
                    {
                        var tip = ConfigTipsDataMgr.Get(10013);
                        MessageBox.Open(tip.caption, tip.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, arr =>
                        {
                            // The first callback grants and equips the outfit with no currency
                            // check.
                            GameData.SucceedAddAndSetClothes(playerId, indexClothes);
                            m_cancelCb = null;
                        }, null, () =>
                        {
                            if (m_cancelCb != null)
                            {
                                m_cancelCb();
                                m_cancelCb = null;
                            }
                        });
                        break;
                    }
                case ConfigChangeClothesData.BuyWay.Dungeon:
                    {
                        var tip = ConfigTipsDataMgr.Get(10013);
                        MessageBox.Open(tip.caption, tip.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, arr =>
                        {
                            // Here buyvalue is a dungeon id: the outfit unlocks only if GameData
                            // has that dungeon with dung_st1 above 0; otherwise a message names
                            // the dungeon.
                            var dd = GameData.GetDungeonData(changeClothesData.buyvalue);
                            if (dd != null && dd.dung_st1 > 0)
                            {
                                GameData.SucceedAddAndSetClothes(playerId, indexClothes);
                            }
                            else
                            {
                                tip = ConfigTipsDataMgr.Get(10026);
                                MessageBox.Open(tip.caption, string.Format(tip.content, ConfigDungeonDataMgr.Get(changeClothesData.buyvalue).name), MessageBox.Mode.Ok);
                            }
                            m_cancelCb = null;
                        }, null, () =>
                        {
                            if (m_cancelCb != null)
                            {
                                m_cancelCb();
                                m_cancelCb = null;
                            }
                        });
                        break;
                    }
                default:
                    break;
            }
        }
    }

    #endregion events

    #region func

    /// <summary>
    /// DoShow runs its start callback at once, so ismoving is set and the slide-in starts right
    /// away. After secondTP.duration, ismoving is cleared and open_end_cb runs. The preview reset
    /// and the rebuild also happen immediately.
    /// </summary>
    public void Reflesh()
    {
        StartCoroutine(DoShow(() =>
        {
            ismoving = true;
            Show(true);
        }, () =>
        {
            ismoving = false;
            if (open_end_cb != null)
                open_end_cb();
        }, secondTP.duration));
        tempwhichclothes = 0;
        RefleshUI();
    }

    /// <summary>
    /// Rebuilds the grid for the current player, reusing existing children and creating new ones as
    /// needed.
    /// </summary>
    void RefleshUI()
    {
        int playerId = GameData.globalData.curPlayerId;
        int curClothes = GameData.GetPlayerClothes(playerId);
        int level = GameData.GetPlayerLevel(playerId);
        var hasClothList = GameData.GetAllOwnClothes(playerId);
        var clothList = ConfigChangeClothesDataMgr.GetAllClothes(playerId);
        // Multilingual entry 39 is formatted with the owned count and then the total count.
        title.text = string.Format(ConfigMultilingualDataMgr.Get(39).value, hasClothList.Count, clothList.Count);
        //初始化先隐藏
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            var child = grid.transform.GetChild(i);
            child.gameObject.SetActive(false);
        }
        // Every child was hidden above, so children left over from a longer earlier list stay
        // hidden.
        for (int i = 0; i < clothList.Count; ++i)
        {
            Transform child = null;
            if (i >= grid.transform.childCount)
            {
                // A new child is named after its 1-based position, and its click handlers are
                // registered only here, so reused children keep the handlers they already have.
                child = Utils.Instantiate(item, grid.transform).transform;
                child.name = string.Empty + (i + 1);
                Register(Utils.Find(child.gameObject, "btn")).onClick = OnBtnClick;
                Register(Utils.Find(child.gameObject, "icon")).onClick = OnIconClick;
            }
            else
            {
                child = grid.transform.GetChild(i);
            }
            // The child is named i+1 but is filled with clothList[i]; the click handlers read the
            // name, so they rely on the list holding outfits 1..n in order.
            RefleshChildItem(child, playerId, clothList[i], hasClothList.Contains(clothList[i]), curClothes, level);
        }
    }

    /// <summary>
    /// Colours and sprites switch on own. The description uses up to three config values; if the
    /// value array is empty, the text is not set and keeps its previous contents.
    /// </summary>
    void RefleshChildItem(Transform child, int playerId, int whichClothes, bool own, int curClothes, int level)
    {
        child.gameObject.SetActive(true);
        var changeClothesData = ConfigChangeClothesDataMgr.Get(playerId, whichClothes);
        Utils.Find<UILabel>(child, "name").text = changeClothesData.name;
        Utils.Find<UILabel>(child, "name").effectColor = own ? new Color(0.714f, 0.195f, 0.289f) : new Color(0.125f, 0.304f, 0.593f);
        Utils.Find<UILabel>(child, "desc").color = own ? new Color(0.597f, 0.417f, 0.214f) : new Color(0.171f, 0.32f, 0.679f);
        if (changeClothesData.value.Length == 1)
        {
            Utils.Find<UILabel>(child, "desc").text = string.Format(changeClothesData.desc.Replace("\\n", "\n"), changeClothesData.value[0]);
        }
        else if (changeClothesData.value.Length == 2)
        {
            Utils.Find<UILabel>(child, "desc").text = string.Format(changeClothesData.desc.Replace("\\n", "\n"), changeClothesData.value[0], changeClothesData.value[1]);
        }
        else if (changeClothesData.value.Length >= 3)
        {
            Utils.Find<UILabel>(child, "desc").text = string.Format(changeClothesData.desc.Replace("\\n", "\n"),
                                                                    changeClothesData.value[0], changeClothesData.value[1],
                                                                    changeClothesData.value[2]);
        }
        Utils.Find<UISprite>(child, "icon").spriteName = changeClothesData.icon;
        Utils.Find<UISprite>(child, "icon").MakePixelPerfect();
        // The tick shows only on the worn outfit.
        Utils.Find(child.gameObject, "gou").SetActive(whichClothes == curClothes);
        Utils.Find<UISprite>(child, "banner").spriteName = own ? "bg-hzdk007" : "bg-hzdk008";
        Utils.Find<UISprite>(child, "bg").spriteName = own ? "bg-hzdk001" : "bg-hzdk002";
        Utils.Find<UISprite>(child, "light").spriteName = own ? "bg-hzdk005" : "bg-hzdk006";
        Utils.Find<UISprite>(child, "descbg").spriteName = own ? "bg-hzdk003" : "bg-hzdk004";
        // The button is hidden for the worn outfit and for level 0 players; the code below only
        // touches outfits that are not worn.
        Utils.Find(child.gameObject, "btn").SetActive(level > 0 && whichClothes != curClothes);
        if (whichClothes != curClothes)
        {
            // Owned outfits show the label text from multilingual entry 41 instead of a price.
            if (own)
            {
                Utils.Find<UILabel>(child, "btn/label").text = ConfigMultilingualDataMgr.Get(41).value;
                Utils.Find(child.gameObject, "btn/label").SetActive(true);
                Utils.Find(child.gameObject, "btn/icon").SetActive(false);
                Utils.Find(child.gameObject, "btn/cost").SetActive(false);
                Utils.Find<UILabel>(child, "btn/label").effectColor = new Color(0, 0.406f, 0.1f);
            }
            else
            {
                ConfigChangeClothesData.BuyWay buyway = changeClothesData.GetBuyWay();
                switch (buyway)
                {
                    case ConfigChangeClothesData.BuyWay.Diamond:
                        {
                            BtnShowLabelOrCost(child, false);
                            // Gold and diamond buttons show buyvalue next to the icon of item
                            // config 2 or 1.
                            Utils.Find<UILabel>(child, "btn/cost").text = string.Empty + changeClothesData.buyvalue;
                            Utils.Find<UISprite>(child, "btn/icon").spriteName = ConfigItemDataMgr.Get(1).icon;
                            BtnActive(child, true);
                            break;
                        }
                    case ConfigChangeClothesData.BuyWay.Gold:
                        {
                            BtnShowLabelOrCost(child, false);
                            Utils.Find<UILabel>(child, "btn/cost").text = string.Empty + changeClothesData.buyvalue;
                            Utils.Find<UISprite>(child, "btn/icon").spriteName = ConfigItemDataMgr.Get(2).icon;
                            BtnActive(child, true);
                            break;
                        }
                    case ConfigChangeClothesData.BuyWay.Rmb:
                        {
                            BtnShowLabelOrCost(child, true);
                            // The purchase config price is divided by 100 and shown with two
                            // decimals, so a price of 600 appears as "6.00".
                            Utils.Find<UILabel>(child, "btn/label").text = string.Format(ConfigMultilingualDataMgr.Get(42).value, (ConfigPurchaseDataMgr.Get(changeClothesData.buyvalue).price * 1d / 100d).ToString("0.00"));
                            BtnActive(child, true);
                            break;
                        }
                    case ConfigChangeClothesData.BuyWay.Dungeon:
                        {
                            BtnShowLabelOrCost(child, true);
                            // The dungeon title goes into multilingual entry 40, and the button is
                            // clickable only once that dungeon's dung_st1 is above 0.
                            Utils.Find<UILabel>(child, "btn/label").text = string.Format(ConfigMultilingualDataMgr.Get(40).value, ConfigDungeonDataMgr.Get(changeClothesData.buyvalue).title);
                            var dd = GameData.GetDungeonData(changeClothesData.buyvalue);
                            BtnActive(child, dd != null && dd.dung_st1 > 0);
                            break;
                        }
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Shows either the text label or the icon-and-cost pair, never both at once.
    /// </summary>
    void BtnShowLabelOrCost(Transform child, bool showLabel)
    {
        Utils.Find(child.gameObject, "btn/label").SetActive(showLabel);
        Utils.Find(child.gameObject, "btn/icon").SetActive(!showLabel);
        Utils.Find(child.gameObject, "btn/cost").SetActive(!showLabel);
    }

    /// <summary>
    /// Turning the collider off stops clicks, and the button is tinted black with a grey label
    /// outline when inactive.
    /// </summary>
    void BtnActive(Transform child, bool active)
    {
        Utils.Find(child, "btn").gameObject.GetComponent<BoxCollider>().enabled = active;
        Utils.Find<UISprite>(child, "btn").color = active ? Color.white : Color.black;
        Utils.Find<UIButtonColor>(child, "btn").defaultColor = active ? Color.white : Color.black;
        Utils.Find<UILabel>(child, "btn/label").effectColor = active ? new Color(0, 0.406f, 0.1f) : new Color(0.386f, 0.386f, 0.386f);
    }

    /// <summary>
    /// Moves the tick to the 1-based outfit which; with which 0, every tick is hidden.
    /// </summary>
    void RefleshGou(int which)
    {
        for (int i = 0; i < grid.transform.childCount; ++i)
        {
            Transform child = grid.transform.GetChild(i);
            child.Find("gou").gameObject.SetActive(i == which - 1);
        }
    }

    /// <summary>
    /// true restarts secondTP and disables firstTP, and false does the reverse, so only one slide
    /// plays at a time.
    /// </summary>
    public void Show(bool show)
    {
        if (show)
        {
            secondTP.ResetToBeginning();
            secondTP.PlayForward();
            firstTP.enabled = false;
        }
        else
        {
            firstTP.ResetToBeginning();
            firstTP.PlayForward();
            secondTP.enabled = false;
        }
    }

    /// <summary>
    /// Runs startCb, waits time seconds of scaled time, then runs endCb.
    /// </summary>
    IEnumerator DoShow(System.Action startCb, System.Action endCb, float time)
    {
        if (startCb != null)
            startCb();
        yield return new WaitForSeconds(time);
        if (endCb != null)
            endCb();
    }
    /// <summary>
    /// 关闭界面
    /// </summary>
    /// <param name="close_end_cb">动画后回调,前提是true,这可以排除因动画造成的误差</param>
    public void CloseWithCb(System.Action close_end_cb)
    {
        // During the slide-out, an unconfirmed preview is undone by showing the worn outfit and
        // its tick again; with no preview, the mask is shown instead. close_end_cb runs after
        // firstTP.duration.
        StartCoroutine(DoShow(() =>
        {
            ismoving = true;
            Show(false);
            if (tempwhichclothes != 0)
            {
                int curClothes = GameData.GetPlayerClothes(GameData.globalData.curPlayerId);
                RefleshGou(curClothes);
                MainWindow.Instance.player.GetCurCityPlayer().PlayWhichSkinMesh(curClothes - 1);
                MainWindow.Instance.player.GetCurCityPlayer().ShowChangeClothesEff(GameData.globalData.curPlayerId);
            }
            else
            {
                MainWindow.Instance.player.SetMaskActive(true);
            }
        }, () =>
        {
            ismoving = false;
            if (close_end_cb != null)
                close_end_cb();
        }, firstTP.duration)
            );
    }

    public void OpenWithCB(System.Action cb)
    {
        open_end_cb = cb;
        Open();
    }

    //=========================内购==============================

    public void ClickTempCloth(System.Action cancelCb)
    {
        // tempwhichclothes must be above 0 here, otherwise GetChild receives -1 and throws.
        m_cancelCb = cancelCb;
        OnBtnClick(grid.transform.GetChild(Instance.tempwhichclothes - 1).Find("btn").gameObject);
    }

    #endregion func

    #region callback

    /// <summary>
    /// true subscribes both handlers and false removes them.
    /// </summary>
    void RegisterCb(bool register)
    {
        if (register)
        {
            GameAction.clothesAction += ClothesChangeCb;
            GameAction.switchPlayerAction += PlayerSwitchCb;
        }
        else
        {
            GameAction.clothesAction -= ClothesChangeCb;
            GameAction.switchPlayerAction -= PlayerSwitchCb;
        }
    }

    /// <summary>
    /// Rebuilds the list only while the window is open and the event is for the current player, but
    /// in every case clears the preview and dresses the city player in that player's saved outfit.
    /// </summary>
    void ClothesChangeCb(int playerId)
    {
        if (IsOpened)
            if (playerId == GameData.globalData.curPlayerId)
                RefleshUI();
        tempwhichclothes = 0;
        MainWindow.Instance.player.GetCurCityPlayer().PlayWhichSkinMesh(GameData.GetPlayerClothes(playerId) - 1);
        MainWindow.Instance.player.GetCurCityPlayer().ShowChangeClothesEff(playerId);
    }

    /// <summary>
    /// Does nothing while the window is closed.
    /// </summary>
    void PlayerSwitchCb(int playerId, bool sound)
    {
        if (IsOpened)
        {
            tempwhichclothes = 0;
            RefleshUI();
        }
    }

    #endregion callback
}
