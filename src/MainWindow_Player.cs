/*
 * Drives the character panel of the main window. It cycles through the configured player ids,
 * loads and swaps the player model, and routes the clothes, strengthen, level-up and create
 * buttons to their sub-windows. The constructor builds the id list and one grid marker per id.
 * Arrow clicks, swipes and marker taps change curIndex, write the id to
 * GameData.globalData.curPlayerId and call RefleshPlayer, which loads the model asynchronously and
 * blocks further switching through LoadDone. A sub-window opens either by closing the one already
 * open and chaining into the new one, or after ShowSubWindow slides the info panel out. The static
 * CreatePlayer and PurchaseBuy use the player's get-way config to spend items, start a paid
 * purchase or open a gift bag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MainWindow_Player : DialogBase
{
	/// <summary>
	/// Player ids in config order. A grid marker's name is its index in this list, and curIndex
	/// points into it.
	/// </summary>
	List<int> playerLists = new List<int>();
	/// <summary>
	/// Index of the shown player. It stays 0 if the saved current id is not in the list, and with
	/// duplicate ids the last match wins.
	/// </summary>
	int curIndex;
    /// <summary>
    /// False while a model load started by RefleshPlayer is pending; the switch handlers return
    /// early until it is true again.
    /// </summary>
    bool loadDone = true;

    /// <summary>
    /// The currently shown player model; null until the first load finishes.
    /// </summary>
    GameObject obj;
    GameObject BtnRight;
    GameObject BtnLeft;
    GameObject BtnStronger;
    GameObject BtnLevelup;
    GameObject BtnChoth;
    GameObject BtnCreate;
    GameObject drag;
    GameObject Grid;
    GameObject Tmphl;
    UILabel goldNum;
    UILabel tiantianquanNum;
    UILabel goldLab;
    UILabel tiantianquanLab;
    GameObject mask;
    GameObject info;
    GameObject buyLock;
    GameObject buyUnlock;

    /// <summary>
    /// Finds child objects by path, wires handlers and keeps the panel hidden until Open. Every
    /// field used by the handlers is set here. The marker loop depends on playerLists being filled
    /// first.
    /// </summary>
    public MainWindow_Player(GameObject go):base(go)
    {
        this.panel.SetActive(false);

        BtnRight = Find("switch/BTN-Right");
        BtnLeft = Find("switch/BTN-Left");
        Register(BtnRight).onClick = OnClickRight;
        Register(BtnLeft).onClick = OnClickLeft;

        BtnStronger = Find("down/BTN-Stronger");
        BtnLevelup = Find("down/BTN-Levelup");
        BtnChoth = Find("down/BTN-Choth");
        BtnCreate = Find("down/BTN-Create");
        Register(BtnStronger).onClick = OnClickStronger;
        Register(BtnLevelup).onClick = OnClickLevelup;
        Register(BtnChoth).onClick = OnClickChoth;
        Register(BtnCreate).onClick = OnClickCreate;


        drag = Find("drag");
        Register(drag).onDragStart = OnDragStart;
        Register(drag).onDragEnd = OnDragEnd;

        goldNum = this.Find<UILabel>("info/gold/num");
        tiantianquanNum = this.Find<UILabel>("info/tiantianquan/num");
        goldLab = this.Find<UILabel>("info/gold");
        tiantianquanLab = this.Find<UILabel>("info/tiantianquan");
        // The captions come from the names of config items 2 and 21013; RefleshUI fills the
        // numbers under them.
        this.goldLab.text = ConfigItemDataMgr.Get(2).name;
        this.tiantianquanLab.text = ConfigItemDataMgr.Get(21013).name;


        Grid = Find("drag/grid");
        Tmphl = Find("drag/tmphl");
        // Tmphl is only a template: it stays hidden and is cloned once per player into the grid.
        Tmphl.SetActive(false);

        mask = Find("mask");
        this.SetMaskActive(false);

		info = Find ("info");

        buyLock = Find("ui_buycar_lock");
        buyUnlock = Find("ui_buycar_unlock");
        this.buyLock.SetActive(false);
        this.buyUnlock.SetActive(false);

        var configData_PlayerList = ConfigPlayerDataMgr.PlayerLists;
        for (int i =0;i< configData_PlayerList.Count;i++)
        {
            playerLists.Add(configData_PlayerList[i].id);

            // Example: with ids [101, 102, 103] and a current id of 102, curIndex becomes 1.
            if (configData_PlayerList[i].id == GameData.globalData.curPlayerId)
            {
                curIndex = i;
            }
        }

        // Each clone is named by its list index so OnClickSubPlayer can turn a tap back into an
        // index. Clones stay hidden until RefleshPlayerItem shows them.
        for (int i = 0; i < playerLists.Count; i++)
        {
            GameObject item = Utils.Instantiate(Tmphl, Grid.transform);
            item.SetActive(false);
            item.name = i.ToString();
            Register(item).onClick = OnClickSubPlayer;
        }
    }

    /// <summary>
    /// The switch handlers read this flag. This class only clears it in RefleshPlayer, so switching
    /// stays blocked until it is set true through this property.
    /// </summary>
    public bool LoadDone
    {
        get { return loadDone; }
        set { loadDone = value; }
    }

	/// <summary>
	/// Shows the panel through RefleshUI after the base open.
	/// </summary>
	public override void Open ()
    {
		base.Open ();
        this.RefleshUI();
    }
        
	/// <summary>
	/// Opens the clothes window from any state, and does nothing if it is already open. If
	/// strengthen or level-up is open, that window closes and is finalized with _Close, and its
	/// buttons shrink back to 1. Clothes then opens with its button enlarged to 1.2. If no window
	/// is open, the info panel slides out first. Each path clears the mask once the clothes window
	/// reports it has opened.
	/// </summary>
	void OnClickChoth(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		GameAction.CallMainMenuSubWindowBtnClickAction ();
        if (SingletonWindow<ClothesWindow>.Instance.IsOpened)
        {
            return;
        }
        else if (SingletonWindow<StrengthenWindow>.Instance.IsOpened)
        {
            // The next window starts opening only inside the close callback, after _Close has
            // finished the current one.
            SingletonWindow<StrengthenWindow>.Instance.CloseWithCb(() =>
            {
                SingletonWindow<StrengthenWindow>.Instance._Close();
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Strength, Vector3.one);
                SingletonWindow<ClothesWindow>.Instance.OpenWithCB(() =>
                {
                    SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
                });
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Clothes, new Vector3(1.2f, 1.2f, 1.2f));
            });
        }
        else if (SingletonWindow<LevelupWindow>.Instance.IsOpened)
        {
            SingletonWindow<LevelupWindow>.Instance.CloseWithCb(() =>
            {
                SingletonWindow<LevelupWindow>.Instance._Close();
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Levelup, Vector3.one);
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Create, Vector3.one);
                SingletonWindow<ClothesWindow>.Instance.OpenWithCB(() =>
                {
                    SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
                });
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Clothes, new Vector3(1.2f, 1.2f, 1.2f));
            });
        }
        else
        {
            // No sub-window is open. cbs enlarges the button and raises the mask before the slide,
            // and the window opens only after the panel reaches its end position.
            SingletonWindow<MainWindow>.Instance.StartCoroutine(ShowSubWindow(true, () =>
            {
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Clothes, new Vector3(1.2f, 1.2f, 1.2f));
                SingletonWindow<MainWindow>.Instance.player.SetMaskActive(true);
            }, () =>
            {
                SingletonWindow<ClothesWindow>.Instance.OpenWithCB(() =>
                {
                    SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
                });
            }));
        }
	}


	/// <summary>
	/// Uses the same switching pattern as OnClickChoth, with the strengthen window as the target.
	/// Leaving clothes goes through Clothes2Strengthen. If Tempwhichclothes is nonzero,
	/// ClickTempCloth runs first and the transition runs in its callback.
	/// </summary>
	void  OnClickStronger(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		GameAction.CallMainMenuSubWindowBtnClickAction ();
		if (SingletonWindow<StrengthenWindow>.Instance.IsOpened) {
			return;
		} else if (SingletonWindow<ClothesWindow>.Instance.IsOpened) {
			if (SingletonWindow<ClothesWindow>.Instance.Tempwhichclothes != 0) {
				SingletonWindow<ClothesWindow>.Instance.ClickTempCloth(() => {
					Clothes2Strengthen();
				});
				// This runs right after ClickTempCloth returns, not from its callback.
				SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
			} else {
				Clothes2Strengthen ();
			}
		} else if (SingletonWindow<LevelupWindow>.Instance.IsOpened) {
			SingletonWindow<LevelupWindow>.Instance.CloseWithCb (() => {
				SingletonWindow<LevelupWindow>.Instance._Close ();
				SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize (Btn.Levelup, Vector3.one);
				SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize (Btn.Create, Vector3.one);
				SingletonWindow<StrengthenWindow>.Instance.OpenWithCB (() => {
					SingletonWindow<MainWindow>.Instance.player.SetMaskActive (false);
				});
				SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize (Btn.Strength, new Vector3 (1.2f, 1.2f, 1.2f));//缩大
			});
		} else {
			SingletonWindow<MainWindow>.Instance.StartCoroutine (ShowSubWindow(true,() => {
				SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Strength, new Vector3(1.2f, 1.2f, 1.2f));
				SingletonWindow<MainWindow>.Instance.player.SetMaskActive (true);
			},() => {
				SingletonWindow<StrengthenWindow>.Instance.OpenWithCB(()=>{
					SingletonWindow<MainWindow>.Instance.player.SetMaskActive (false);
				});
			}));
		}
	}

	/// <summary>
	/// Closes clothes and restores its button scale, then opens strengthen and enlarges its button.
	/// The mask is cleared once strengthen has opened.
	/// </summary>
	void Clothes2Strengthen()
	{
		SingletonWindow<ClothesWindow>.Instance.CloseWithCb (() => {
			SingletonWindow<ClothesWindow>.Instance._Close ();
			SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize (Btn.Clothes, Vector3.one);
			SingletonWindow<StrengthenWindow>.Instance.OpenWithCB (() => {
				SingletonWindow<MainWindow>.Instance.player.SetMaskActive (false);
			});
			SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize (Btn.Strength, new Vector3 (1.2f, 1.2f, 1.2f));//缩大
		});
	}
	
    /// <summary>
    /// Opens the level-up window and enlarges both the level-up and create buttons, which lead to
    /// that same window. Only players with a level above 0 get through. When the window opens after
    /// the slide and a newbie guide is pending with none active, the guide starts on the window's
    /// bundle.
    /// </summary>
    public void  OnClickLevelup(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();
        if (SingletonWindow<LevelupWindow>.Instance.IsOpened) {
            return;
        }
        int curPlayerId = GameData.globalData.curPlayerId;
        int level = GameData.GetPlayerLevel(curPlayerId);
        int maxLv = ConfigPlayerLvDataMgr.GetMaxLv(curPlayerId);
        // A level of 0 or below means the player is not owned; RefleshUI hides this button in that
        // case.
        if (level <= 0) {
            return;
        }
        if (SingletonWindow<ClothesWindow>.Instance.IsOpened) {
            if (SingletonWindow<ClothesWindow>.Instance.Tempwhichclothes != 0) {
                SingletonWindow<ClothesWindow>.Instance.ClickTempCloth(() => {
                    Clothes2Levelup();
                });
                SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
            } else  {
                Clothes2Levelup();
            }
        } else if (SingletonWindow<StrengthenWindow>.Instance.IsOpened) {
            SingletonWindow<StrengthenWindow>.Instance.CloseWithCb(() => {
                SingletonWindow<StrengthenWindow>.Instance._Close();
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Strength, Vector3.one);
                SingletonWindow<LevelupWindow>.Instance.OpenWithCB(() => {
                    SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
                });
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Levelup, new Vector3(1.2f, 1.2f, 1.2f));//缩大
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Create, new Vector3(1.2f, 1.2f, 1.2f));//缩大
            });
        } else {
            SingletonWindow<MainWindow>.Instance.StartCoroutine(ShowSubWindow(true, () => {
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Levelup, new Vector3(1.2f, 1.2f, 1.2f));
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Create, new Vector3(1.2f, 1.2f, 1.2f));
                SingletonWindow<MainWindow>.Instance.player.SetMaskActive(true);
            }, () => {
                SingletonWindow<LevelupWindow>.Instance.OpenWithCB(()=>{
                    SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
                    if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive) {
                        GuideWindow.DoGuiGuide(SingletonWindow<LevelupWindow>.Instance.Bundle);
                    }
                });                
            }));
        }
    }

    /// <summary>
    /// Clothes-to-level-up transition shared by OnClickLevelup and OnClickCreate. It scales both
    /// the level-up and create buttons to 1.2.
    /// </summary>
    void Clothes2Levelup()
    {
        SingletonWindow<ClothesWindow>.Instance.CloseWithCb(() => {
            SingletonWindow<ClothesWindow>.Instance._Close();
            SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Clothes, Vector3.one);
            SingletonWindow<LevelupWindow>.Instance.OpenWithCB(() => {
                SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
            });
            SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Levelup, new Vector3(1.2f, 1.2f, 1.2f));//缩大
            SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Create, new Vector3(1.2f, 1.2f, 1.2f));//缩大
        });
    }

    /// <summary>
    /// Create button handler. It runs the same transitions as OnClickLevelup and ends in the
    /// level-up window, but it has no level check and no guide step.
    /// </summary>
    void OnClickCreate(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();
        if (SingletonWindow<LevelupWindow>.Instance.IsOpened) {
            return;
        }
        if (SingletonWindow<ClothesWindow>.Instance.IsOpened) {
            if (SingletonWindow<ClothesWindow>.Instance.Tempwhichclothes != 0) {
                SingletonWindow<ClothesWindow>.Instance.ClickTempCloth(() => {
                    Clothes2Levelup();
                });
                SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
            } else {
                Clothes2Levelup();
            }
        } else if (SingletonWindow<StrengthenWindow>.Instance.IsOpened) {
            SingletonWindow<StrengthenWindow>.Instance.CloseWithCb(() => {
                SingletonWindow<StrengthenWindow>.Instance._Close();
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Strength, Vector3.one);
                SingletonWindow<LevelupWindow>.Instance.OpenWithCB(() => {
                    SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
                });
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Levelup, new Vector3(1.2f, 1.2f, 1.2f));//缩大
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Create, new Vector3(1.2f, 1.2f, 1.2f));//缩大
            });
        } else {
            SingletonWindow<MainWindow>.Instance.StartCoroutine(ShowSubWindow(true, () => {
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Levelup, new Vector3(1.2f, 1.2f, 1.2f));
                SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(Btn.Create, new Vector3(1.2f, 1.2f, 1.2f));
                SingletonWindow<MainWindow>.Instance.player.SetMaskActive(true);
            }, () => {
                SingletonWindow<LevelupWindow>.Instance.OpenWithCB(() => {
                    SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
                });                
            }));
        }
    }

    /// <summary>
    /// The left button passes leftOut true here and the right button passes false. The flag only
    /// chooses PlayOut or PlayOut2 for the outgoing model.
    /// </summary>
    void OnClickLeft(GameObject go)
	{
		OnClickLeft(true);
	}

	/// <summary>
	/// Ignored while a load is pending. If the clothes window holds a temporary outfit
	/// (Tempwhichclothes nonzero), ClickTempCloth runs first and the switch happens in its
	/// callback.
	/// </summary>
	void OnClickLeft(bool leftOut)
	{
        if ( !LoadDone )
            return;
        SoundManager.PlayAudio("sys_winpop");
		if(SingletonWindow<ClothesWindow>.Instance.IsOpened && SingletonWindow<ClothesWindow>.Instance.Tempwhichclothes!=0)
		{
			SingletonWindow<ClothesWindow>.Instance.ClickTempCloth(() => {
				OnLeft (leftOut);
			});
        }
		else
		{
			OnLeft (leftOut);
		}
			
	}

	/// <summary>
	/// Steps back with wrap-around. Example with 5 players: curIndex 0 becomes -1, then 4, and 4 %
	/// 5 keeps it 4. The modulo needs a nonempty list. An open strengthen window is refreshed for
	/// the new player.
	/// </summary>
	void OnLeft(bool leftOut)
	{
		curIndex--;
		if(curIndex <0)
			curIndex += playerLists.Count;
		curIndex %= playerLists.Count;
		GameData.globalData.curPlayerId = playerLists[curIndex];
		
		RefleshPlayer(leftOut);
		if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened) {
			SingletonWindow<StrengthenWindow>.Instance.RefreshAll ();
		}
	}

	void OnClickRight(GameObject go)
	{
		OnClickRight(false);
	}

	void OnClickRight(bool leftOut)
	{
        if ( !LoadDone )
            return;
        SoundManager.PlayAudio("sys_winpop");
		if(SingletonWindow<ClothesWindow>.Instance.IsOpened && SingletonWindow<ClothesWindow>.Instance.Tempwhichclothes!=0)
		{
			SingletonWindow<ClothesWindow>.Instance.ClickTempCloth(() => {
				OnRight (leftOut);
			});
		}
		else
		{
			OnRight (leftOut);
		}
	}

	/// <summary>
	/// Steps forward with wrap-around: with 5 players, index 4 becomes 5 and then 0.
	/// </summary>
	void OnRight(bool leftOut)
	{
		curIndex++;
		curIndex %= playerLists.Count;
		GameData.globalData.curPlayerId = playerLists[curIndex];

		RefleshPlayer(leftOut);
		if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened) {
			SingletonWindow<StrengthenWindow>.Instance.RefreshAll ();
		}
	}

	/// <summary>
	/// Handles a marker tap; the object's name is the index given in the constructor. Tapping the
	/// player already shown does nothing. Otherwise it jumps straight to that player and reloads
	/// with the default out animation and sound.
	/// </summary>
	void OnClickSubPlayer(GameObject go)
	{
        if ( !LoadDone )
            return;
        SoundManager.PlayBtnClickSnd();
		int index = int.Parse(go.name);
		if(index != curIndex)
		{
			curIndex = index;
			GameData.globalData.curPlayerId = playerLists[curIndex];

            RefleshPlayer ();
			if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened) {
				SingletonWindow<StrengthenWindow>.Instance.RefreshAll ();
			}
		}
	}



	//--------------拖动----------
	Vector3 _dragStartPos;
	/// <summary>
	/// Records the screen position where a swipe on the drag area begins, for OnDragEnd to compare
	/// against.
	/// </summary>
	void OnDragStart(GameObject obj)
	{
		_dragStartPos = Input.mousePosition;
	}

	/// <summary>
	/// Only horizontal movement counts, and it must exceed 20 pixels. Example: start x 300 and end
	/// x 260 gives -40, so the next player is shown with PlayOut; end x 310 gives 10 and nothing
	/// happens. A swipe to the right shows the previous player with PlayOut2, the reverse of the
	/// arrow buttons' flags.
	/// </summary>
	void OnDragEnd(GameObject obj)
	{
		float _distance = Input.mousePosition.x - _dragStartPos.x;
		if(Mathf.Abs(_distance) > 20)
		{
			if(_distance<0)
			{
				OnClickRight (true);
			}
			else
			{
				OnClickLeft (false);
			}
		}
	}

    /// <summary>
    /// Loads the model for curIndex through MainManager, clearing LoadDone first so no second
    /// switch starts meanwhile. On the first load the model is shown and plays its entry. On later
    /// loads the new CityPlayer becomes nextCityPlayer of the old one, the old one plays PlayOut
    /// (leftOut true) or PlayOut2, and obj then moves to the new model. switchPlayerAction is
    /// raised last with the sound flag.
    /// </summary>
    public void RefleshPlayer(bool leftOut = true, bool sound = true)
    {
        LoadDone = false;
        Module<MainManager>.Instance.LoadPlayer ( playerLists [curIndex], ( GameObject go )=> {
            if( obj == null )
            {
                obj = go;
                obj.SetActive( true );
                obj.GetComponent<CityPlayer> ().PlayIn ();
            }else{
				obj.GetComponent<CityPlayer> ().nextCityPlayer = go.GetComponent<CityPlayer> ();
				if (leftOut)
				{
					obj.GetComponent<CityPlayer> ().PlayOut ();
                }
				else
				{
					obj.GetComponent<CityPlayer> ().PlayOut2 ();
                }
                obj = go;
            }
            GameAction.switchPlayerAction(playerLists [curIndex], sound);
        } );
    }

    /// <summary>
    /// Shows the panel, then fills the markers, bonus labels and buttons for the current player. An
    /// unowned player (level 0 or below) still reads level-1 data, so the labels show what level 1
    /// gives: with add_gold 5 the gold label reads +5%.
    /// </summary>
    public void RefleshUI()
	{
		panel.SetActive (true);
		RefleshPlayerItem ();

		int playerId = GameData.globalData.curPlayerId;
		int level = GameData.GetPlayerLevel (playerId);
		int activeLevel = (level <= 0) ? 1 : level;
		ConfigPlayerData _playerData = ConfigPlayerDataMgr.Get (playerId);
		ConfigPlayerLvData _playerLvData = ConfigPlayerLvDataMgr.GetData (playerId, activeLevel);

		goldNum.text = string.Format ("+{0}%", _playerLvData.add_gold);
		tiantianquanNum.text = string.Format ("+{0}%", _playerLvData.add_point);
		// The create and level-up buttons are exclusive, so exactly one is visible.
		BtnCreate.SetActive (level <= 0);
		BtnLevelup.SetActive (level > 0);
        if (level <= 0)
		{
            // For the three buy-related get-ways, the create button is made clickable and its num
            // and tip children are hidden. Other get-ways leave the button as it is.
            switch (_playerData.getway()) {
			case ConfigPlayerData.GetWay.SignOrBuy:
			case ConfigPlayerData.GetWay.Buy:
			case ConfigPlayerData.GetWay.FragmentOrBuy:
                BtnCreate.GetComponent<UISprite>().enabled = true;
                BtnCreate.GetComponent<BoxCollider>().enabled = true;
                BtnCreate.transform.Find("num").gameObject.SetActive(false);
                BtnCreate.transform.Find("tip").gameObject.SetActive(false);
                break;
			}
		}

        // The lock effect marks an unowned player. The unlock effect is hidden here and replayed
        // by ShowUnlockEff.
        buyLock.SetActive(level <= 0);
        buyUnlock.SetActive (false);
    }

	/// <summary>
	/// Shows every marker and colours the current one white and the rest black. This relies on the
	/// grid's children being the clones made in the constructor, in the same order.
	/// </summary>
	void RefleshPlayerItem()
	{
		for(int i=0;i<playerLists.Count;i++)
		{
			UISprite sp = Grid.transform.GetChild (i).gameObject.GetComponent<UISprite> ();
			sp.gameObject.SetActive (true);
			if(curIndex == i)
				sp.color = Color.white;
			else
				sp.color = Color.black;
		}
	}
    #region event
    /// <summary>
    /// Acquires a player according to its get_way; _playerId 0 means the current player. buyOrOther
    /// picks between the two paths of SignOrBuy and FragmentOrBuy, while Buy ignores it. Any other
    /// get-way does nothing here.
    /// </summary>
    public static void CreatePlayer(int _playerId = 0, bool buyOrOther = true)
    {
        int playerId = 0;
        if (_playerId == 0) {
            playerId = GameData.globalData.curPlayerId;
        } else {
            playerId = _playerId;
        }
        var playerData = ConfigPlayerDataMgr.Get(playerId);
        ConfigTipsData tipData;
        int costItemId = 0;
        int costItemNum = 0;
        int hasGiftBagItemNum = 0;
        // The cost array as read here: for SignOrBuy and Buy, cost[0] is the item to pay with and
        // cost[1] the amount. For FragmentOrBuy, cost[0] is the item held, cost[1] the count
        // needed, cost[2] the item that pays the shortfall, cost[3] its price per missing unit and
        // cost[4] a gift id.
        switch ((ConfigPlayerData.GetWay)playerData.get_way) {
            case ConfigPlayerData.GetWay.SignOrBuy:
                if (buyOrOther) {
                    costItemId = playerData.cost[0];
                    costItemNum = playerData.cost[1];
                    PurchaseBuy(playerId, costItemId, costItemNum);
                } else {
                    // The non-buy path of SignOrBuy only shows tip 10028.
                    tipData = ConfigTipsDataMgr.Get(10028);
                    MessageBox.Open(tipData.caption, tipData.content.Replace(@"\n", "\n"));
                }
                break;
            case ConfigPlayerData.GetWay.Buy:
                costItemId = playerData.cost[0];
                costItemNum = playerData.cost[1];
                PurchaseBuy(playerId, costItemId, costItemNum);
                break;
            case ConfigPlayerData.GetWay.FragmentOrBuy:
                if (buyOrOther) {
                    // The gift bag opens only when the window's CheckOpen accepts the gift data.
                    var giftBagData = ConfigGiftDefaultDataMgr.GetGiftDefaultDataById(playerData.cost[4]);
                    if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftBagData)) {
                        SingletonWindow<GiftBagWindow>.Instance.Open();
                    }
                } else {
                    // Example: cost[1] is 10 and 4 are held, so 6 are missing. With cost[3] = 3,
                    // PurchaseBuy is asked for 18 of item cost[2]. With 10 or more held, 10 are
                    // removed and the player is created with no dialog.
                    hasGiftBagItemNum = GameData.GetItemNum(playerData.cost[0]);
                    if (hasGiftBagItemNum < playerData.cost[1]) {
                        costItemId = playerData.cost[2];
                        costItemNum = (playerData.cost[1] - hasGiftBagItemNum) * playerData.cost[3];
                        PurchaseBuy(playerId, costItemId, costItemNum);
                    } else {
                        GameData.SetItemNum(playerData.cost[0], hasGiftBagItemNum - playerData.cost[1]);
                        GameData.SucceedCreatePlayer(playerId);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Pays costItemNum of costItemId for the player. With enough items it asks for confirmation,
    /// and only on OK deducts them, reports the spend and creates the player. When items 1 or 2 run
    /// short, it offers a bound purchase package for the missing amount if one exists within the
    /// bind time. Otherwise it points to the matching shop tab.
    /// </summary>
    static void PurchaseBuy(int _playerId, int costItemId, int costItemNum)
    {
        int hasItemNum = 0;
        hasItemNum = GameData.GetItemNum(costItemId);
        int playerId = _playerId;
        ConfigTipsData tipData;

        if (hasItemNum < costItemNum) {
            if (costItemId == 2) {
                // The package is looked up by the missing amount. Example: needing 500 with 320
                // held asks for a package covering 180.
                int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(costItemId, costItemNum - hasItemNum);
                var purData = ConfigPurchaseDataMgr.Get(purchaseId);
                // If any of the three checks fails (outside the bind time, no package id, or no
                // purchase config), the shop prompt below is shown instead.
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds)
                    && purchaseId != 0 && purData != null) {
                    string reward_text = string.Empty;
                    TextPicture_UILabel.ReplaceItemId(purData.GetFirstItemId(), ref reward_text);
                    tipData = ConfigTipsDataMgr.Get(10033);
                    // sdk_logic chooses how the offer is shown. With 0, a dialog starts the
                    // purchase on OK. With 1, the same dialog opens, the current purchase is also
                    // set and DelayClickBuyPlayer is called. With 2, the purchase starts at once
                    // with no dialog.
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0) {
                        MessageBox.Open(tipData.caption,
                              string.Format(tipData.content, purData.name, purData.name, purData.GetFirstItemNum(), reward_text).Replace(@"\n", "\n"),
                              string.Format("￥ {0}元", purData.price / 100), null,
                              MessageBox.Mode.Ok,
                              (arr) => {
                                  // The purchase action is set to Action_BuyPlayer before the
                                  // purchase request starts.
                                  ConfigPurchaseDataMgr.CurPurchaseData = purData;
                                  PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                                  PluginRequest.Instance.Purchase(purData, string.Empty);
                              });
                    } else if (ConfigGiftDefaultDataMgr.sdk_logic == 1) {
                        MessageBox.Open(tipData.caption,
                              string.Format(tipData.content, purData.name, purData.name, purData.GetFirstItemNum(), reward_text).Replace(@"\n", "\n"),
                              string.Format("￥ {0}元", purData.price / 100), null,
                              MessageBox.Mode.Ok,
                              (arr) => {
                                  ConfigPurchaseDataMgr.CurPurchaseData = purData;
                                  PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                                  PluginRequest.Instance.Purchase(purData, string.Empty);
                              });
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        SingletonWindow<MainWindow>.Instance.DelayClickBuyPlayer();
                    } else if (ConfigGiftDefaultDataMgr.sdk_logic == 2) {
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                        PluginRequest.Instance.Purchase(purData, string.Empty);
                    }

                } else {
                    // No package is available: tip 10003, and OK opens the shop on the Gold tab.
                    tipData = ConfigTipsDataMgr.Get(10003);
                    MessageBox.Open(tipData.caption, tipData.content.Replace(@"\n", "\n"),
                                    MessageBox.Mode.OkCancel,
                                    (arr) => {
                                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                                    });
                }
                // The short case always returns here, so nothing is deducted or created in this
                // call.
                return;
            } else if (costItemId == 1) {//钻石
                int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(costItemId, costItemNum - hasItemNum);
                var purData = ConfigPurchaseDataMgr.Get(purchaseId);
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds)
                    && purchaseId != 0 && purData != null) {
                    string reward_text = string.Empty;
                    TextPicture_UILabel.ReplaceItemId(purData.GetFirstItemId(), ref reward_text);
                    tipData = ConfigTipsDataMgr.Get(10033);
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0) {
                        MessageBox.Open(tipData.caption,
                              string.Format(tipData.content, purData.name, purData.name, purData.GetFirstItemNum(), reward_text).Replace(@"\n", "\n"),
                              string.Format("￥ {0}元", purData.price / 100), null,
                              MessageBox.Mode.Ok,
                              (arr) => {
                                  ConfigPurchaseDataMgr.CurPurchaseData = purData;
                                  PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                                  PluginRequest.Instance.Purchase(purData, string.Empty);
                              });
                    } else if (ConfigGiftDefaultDataMgr.sdk_logic == 1) {
                        MessageBox.Open(tipData.caption,
                              string.Format(tipData.content, purData.name, purData.name, purData.GetFirstItemNum(), reward_text).Replace(@"\n", "\n"),
                              string.Format("￥ {0}元", purData.price / 100), null,
                              MessageBox.Mode.Ok,
                              (arr) => {
                                  ConfigPurchaseDataMgr.CurPurchaseData = purData;
                                  PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                                  PluginRequest.Instance.Purchase(purData, string.Empty);
                              });
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        SingletonWindow<MainWindow>.Instance.DelayClickBuyPlayer();
                    } else if (ConfigGiftDefaultDataMgr.sdk_logic == 2) {
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
                        PluginRequest.Instance.Purchase(purData, string.Empty);
                    }

                } else {
                    tipData = ConfigTipsDataMgr.Get(10004);
                    MessageBox.Open(tipData.caption, tipData.content.Replace(@"\n", "\n"),
                                    MessageBox.Mode.OkCancel,
                                    (arr) => {
                                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                                    });
                }
                return;
            }
        } else {
            // The confirm text formats tip 10008 with the amount and the item's picture text. The
            // button captions come from multilingual entries 19 and 20.
            string reward = string.Empty;
            TextPicture_UILabel.ReplaceItemId(costItemId, ref reward);
            tipData = ConfigTipsDataMgr.Get(10008);
            MessageBox.Open(tipData.caption,
                  string.Format(tipData.content, costItemNum, reward).Replace(@"\n", "\n"),
                  ConfigMultilingualDataMgr.Get(19).value, ConfigMultilingualDataMgr.Get(20).value,
                  MessageBox.Mode.OkCancel,
                  (arr) => {
                      // ConsumeItem reports the spend to the plugin only for items 2 and 1. The
                      // player is created after the deduction.
                      GameData.SetItemNum(costItemId, hasItemNum - costItemNum);
                      if (costItemId == 2) {
                          PluginRequest.Instance.ConsumeItem("2", "金币", costItemNum, "角色购买");
                      } else if (costItemId == 1) {
                          PluginRequest.Instance.ConsumeItem("1", "钻石", costItemNum, "角色购买");
                      }

                      GameData.SucceedCreatePlayer(playerId);
                  });
        }
    }
    #endregion
    /// <summary>
    /// The mask is raised when a sub-window slide starts and cleared once the target window has
    /// opened.
    /// </summary>
    public void SetMaskActive(bool active)
	{
		mask.SetActive (active);
	}

    /// <summary>
    /// Shows or hides the bottom button row. ShowSubWindow only ever calls it to show the row.
    /// </summary>
    void SetSubBtn(bool show)
    {
        Find("down").SetActive(show);
    }

	/// <summary>
	/// Coroutine run on MainWindow. It shows the bottom buttons when show is true and calls cbs. It
	/// then slides info to x -275, or back to -100 when show is false, and calls cb at the end.
	/// </summary>
	public IEnumerator ShowSubWindow(bool show,System.Action cbs, System.Action cb)
	{
		if( show )
		{
			SetSubBtn( show );
		}
		if( cbs != null )
			cbs();
		Vector3 startPos = new Vector3( -100, 0, 0 );
        Vector3 endPos = new Vector3( -275, 0, 0 );
        // The loop eases toward the target each frame until it is within 0.01. cbs runs before the
        // slide and cb only after arrival, and the hide direction still runs this loop.
        while (Math.V3Distance(info.transform.localPosition , (show ? endPos : startPos))>0.01f)
		{
			// Lerp with factor deltaTime*5 covers that fraction of the remaining gap each frame.
			// At 60 fps that is about 8% per frame, so the move slows as it nears the end.
			info.transform.localPosition = Vector3.Lerp( info.transform.localPosition , (show ? endPos : startPos) , Time.deltaTime * 5 );
			yield return null ;
		}
		if( cb != null )
			cb();
	}

    /// <summary>
    /// Null before the first RefleshPlayer load completes.
    /// </summary>
    public CityPlayer GetCurCityPlayer()
    {
        if ( obj == null )
            return null;
        return obj.GetComponent<CityPlayer> ();
    }

	/// <summary>
	/// Names the four bottom buttons SetPlayerBtnSize can scale. A scale of 1.2 marks the button
	/// whose window is open, and Vector3.one restores it.
	/// </summary>
	public enum Btn{ Strength=0 , Levelup = 1, Clothes =2 , Create =3 }
	public void SetPlayerBtnSize( Btn btn , Vector3 scale )
	{
		switch (btn) {
		case Btn.Clothes:
			BtnChoth.transform.localScale = scale;
			break;
		case Btn.Levelup:
			BtnLevelup.transform.localScale = scale;
			break;
		case Btn.Strength:
			BtnStronger.transform.localScale = scale;
			break;
		case Btn.Create:
			BtnCreate.transform.localScale = scale;
			break;
		}
	}

    /// <summary>
    /// Snaps the right arrow to one end and tweens it to the other over 0.5 s with DOTween. Showing
    /// moves it from x 833 to 720, and hiding does the reverse.
    /// </summary>
    public void BtnRightShow(bool show)
    {
        if (show)
        {
            BtnRight.transform.localPosition = btnRightStartPos;
            BtnRight.transform.DOLocalMove(btnRightEndPos, 0.5f);
        }
        else
        {
            BtnRight.transform.localPosition = btnRightEndPos;
            BtnRight.transform.DOLocalMove(btnRightStartPos, 0.5f);
        }
    }

    private Vector3 btnRightStartPos = new Vector3(833, -64, 0);
    private Vector3 btnRightEndPos = new Vector3(720, -64, 0);

    /// <summary>
    /// Needs a loaded model, because obj is null before the first load completes.
    /// </summary>
    public void ChangeState(CityPlayer.State state)
    {
        obj.GetComponent<CityPlayer>().ChanteState(state);
    }

    /// <summary>
    /// Deactivating before activating restarts the effect even when it is already active, since its
    /// enable runs again.
    /// </summary>
    public void ShowUnlockEff()
    {
        buyUnlock.SetActive(false);
        buyUnlock.SetActive(true);
    }
}
