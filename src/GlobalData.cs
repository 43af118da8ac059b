/*
 * Persists player-wide settings under the key Player_MainDataFlag: id, name, rename permission,
 * last rank, infinite flags, month-card state and the last stamina tick time. Each setter writes
 * its field, then Save passes the object to DataMgr.SetData. Stamina itself is not stored here;
 * tili reads and writes item 3 through GameData. Both tili and tili_infinite notify
 * GameAction.tiliChangeAction with the current stamina and the infinite flag.
 */
using UnityEngine;

public class GlobalData : DataClassBase.Data
{
	public int m_curPlayerId = 0;
    public string _name = string.Empty;
    private int _bless_infinite = 0;
    private int _tili_infinite = 0;
    /// <summary>
    /// _doublegold_infinite and _canModifyName start at 1, while the other flags start at 0.
    /// </summary>
    private int _doublegold_infinite = 1;
    private int _canModifyName = 1;
    private int _monthcard_flag = 0;
    private int _monthcard_reward_flag = 0;
    private int _monthcard_reward_timestamp = 0;

    public int _lastAddTiliTime = 0;

    private int _lastRank = 0;

    public GlobalData() {}

	public int curPlayerId
	{
		get { return m_curPlayerId; }
		set { m_curPlayerId = value; Save();}
	}

    public string name
    {
        get { return _name; }
        set { _name = value; Save(); }
    }

    public int	   canModifyName
    {
        get { return _canModifyName; }
        set { _canModifyName = value; Save(); }
    }

    public int lastRank
    {
        get { return _lastRank; }
        set { _lastRank = value; Save(); }
    }

    /// <summary>
    /// scoringMultiple, allPlayerAddLife and everyGameCanReFullLife have no setters and return
    /// fixed values of 1, 0 and 0.
    /// </summary>
    public int scoringMultiple //计分倍率
    {
        get
        {
            return 1;
        }
    }

	public int allPlayerAddLife
	{
        get
        {
            return 0;
        }
	}

	public int everyGameCanReFullLife
	{
        get
        {
            return 0;
        }
	}

    public int bless_infinite
    {
        get { return _bless_infinite; }
        set { _bless_infinite = value; Save();}
    }

    public int tili_infinite
    {
        get { return _tili_infinite; }
        set { _tili_infinite = value; Save(); if(GameAction.tiliChangeAction != null)GameAction.tiliChangeAction(tili, tili_infinite); }
    }

    public int doublegold_infinite
    {
        get { return _doublegold_infinite; }
        set { _doublegold_infinite = value; Save();}
    }

    public int monthcard_flag
    {
        get { return _monthcard_flag; }
        set { _monthcard_flag = value; Save(); }
    }

    public int monthcard_reward_flag
    {
        get { return _monthcard_reward_flag; }
        set { _monthcard_reward_flag = value; Save(); }
    }

    public int monthcard_reward_timestamp
    {
        get { return _monthcard_reward_timestamp; }
        set { _monthcard_reward_timestamp = value; Save(); }
    }

    public int tili //体力
    {
        get { return GameData.GetItemNum(3); }
        // Before the new value is stored, lastAddTiliTime is reset to now if stamina is already at
        // or above the configured tili_max, or if infinite stamina is on. This check reads the old
        // value through GameData.globalData, not this instance. The new value is clamped to at
        // least 0, so setting -5 stores 0.
        set
        {
            int tili_max = ConfigConstantDataMgr.GetInt("tili_max");
            if (GameData.globalData.tili >= tili_max || GameData.globalData.tili_infinite != 0)
            {
                GameData.globalData.lastAddTiliTime = MainFrameTopWindow.GetNowSeconds();
            }

            GameData.SetItemNum(3, Mathf.Clamp(value, 0, int.MaxValue));

            if (GameAction.tiliChangeAction != null)
                GameAction.tiliChangeAction(tili, tili_infinite);
        }
    }

    public int lastAddTiliTime
    {
        get { return _lastAddTiliTime; }
        set { _lastAddTiliTime = value; Save(); }
    }

    public override string Key()
    {
        return "Player_MainDataFlag";
    }

    public void Save()
    {
        DataMgr.SetData<GlobalData>(this);
    }
}
