/*
 * Tracks login and sign-in reward state under the key Player_SignDayFlag: the login-reward
 * timestamp and day, interrupt, first-login and buy-player flags, and one flag for each of eight
 * sign days. The day flags are reached only through SetDayRewardFlag and GetDayRewardFlag, which
 * map days 1 to 8 onto the eight fields. Save stores the object through DataMgr.SetData and then
 * fires GameAction.taskChangeAction, so every property set and day-flag change also notifies task
 * listeners.
 */
using UnityEngine;

public class SignData : DataClassBase.Data
{
    public enum Buy_Player_State { CanGet = 1 }

    private int m_login_reward_timestamp = 0;
    private int m_login_reward_day = 0;
    private int m_login_interrupt = 0;
    private int m_login_first_flag = 0;
    private int m_buy_player_flag = 0;
    private int sign_flag_day1 = 0;
    private int sign_flag_day2 = 0;
    private int sign_flag_day3 = 0;
    private int sign_flag_day4 = 0;
    private int sign_flag_day5 = 0;
    private int sign_flag_day6 = 0;
    private int sign_flag_day7 = 0;
    private int sign_flag_day8 = 0;

	public SignData(){}

	public override string Key()
	{
		return "Player_SignDayFlag";
	}

    public int Login_Reward_TimeStamp
    {
        get { return m_login_reward_timestamp; }
        set 
        { 
            m_login_reward_timestamp = value;
            Save();
        }
    }

    public int Login_Reward_Day
    {
        get { return m_login_reward_day; }
        set 
        { 
            m_login_reward_day = value;
            Save();
        }
    }

    public int Login_Interrupt
    {
        get { return m_login_interrupt; }
        set 
        { 
            m_login_interrupt = value;
            Save();
        }
    }

    public int Login_First_Flag
    {
        get { return m_login_first_flag; }
        set 
        { 
            m_login_first_flag = value;
            Save();
        }
    }

    public int Buy_Player_Flag
    {
        get { return m_buy_player_flag; }
        set 
        { 
            m_buy_player_flag = value;
            Save();
        }
    }

    /// <summary>
    /// A day outside 1 to 8 matches no case, so nothing is written, yet Save still runs and the
    /// task event still fires.
    /// </summary>
    public void SetDayRewardFlag(int day, int flag) 
    {
        switch(day)
        {
            case 1: sign_flag_day1 = flag; break;
            case 2: sign_flag_day2 = flag; break;
            case 3: sign_flag_day3 = flag; break;
            case 4: sign_flag_day4 = flag; break;
            case 5: sign_flag_day5 = flag; break;
            case 6: sign_flag_day6 = flag; break;
            case 7: sign_flag_day7 = flag; break;
            case 8: sign_flag_day8 = flag; break;
        }
        Save();
    }
	/// <summary>
	/// For a day outside 1 to 8 this logs an error and returns 0, the same value as an unset flag,
	/// so a caller cannot tell the two apart.
	/// </summary>
	public int GetDayRewardFlag(int day)
    {
        switch(day)
        {
            case 1: return sign_flag_day1;
            case 2: return sign_flag_day2;
            case 3: return sign_flag_day3;
            case 4: return sign_flag_day4;
            case 5: return sign_flag_day5;
            case 6: return sign_flag_day6;
            case 7: return sign_flag_day7;
            case 8: return sign_flag_day8;
        }

        Debug.LogError("GetDayRewardFlag() - illegal, day:" + day);
        return 0;
    }

    public void Save()
    {
        DataMgr.SetData<SignData>(this);
        
        if(GameAction.taskChangeAction != null)
            GameAction.taskChangeAction();
    }
}
