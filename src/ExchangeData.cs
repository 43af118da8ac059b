/*
 * Describes an exchange offer under the key Player_ExchangeDataFlag: begin and end times, a
 * remaining count, a cost, a times counter and two description strings. Each property setter
 * assigns its backing field and then calls Save. ExchangeCodeListData wraps a single code string
 * that defaults to empty.
 */
using UnityEngine;
using DataClassBase;

public class ExchangeData : Data
{
    public int m_begin_time = 0;
    public int m_end_time = 0;
    public int m_rest_num = 0;
    public int m_cost_num = 0;
    public int m_times = 0;
    /// <summary>
    /// The string fields start as string.Empty rather than null, so desc and prize_desc on a new
    /// object return an empty string.
    /// </summary>
    public string m_desc = string.Empty;
    public string m_prize_desc = string.Empty;

    public int begin_time
    {
        get { return m_begin_time; }
        set { m_begin_time = value; Save();}
    }

    public int end_time
    {
        get { return m_end_time; }
        set { m_end_time = value; Save();}
    }

    public int rest_num
    {
        get { return m_rest_num; }
        set { m_rest_num = value; Save();}
    }

    public int cost_num
    {
        get { return m_cost_num; }
        set { m_cost_num = value; Save();}
    }

    public int times
    {
        get { return m_times; }
        set { m_times = value; Save();}
    }

    public string desc
    {
        get { return m_desc; }
        set { m_desc = value; Save();}
    }

    public string prize_desc
    {
        get { return m_prize_desc; }
        set { m_prize_desc = value; Save();}
    }

    public override string Key()
    {
        return "Player_ExchangeDataFlag";
    }

    public void Save()
    {

    }
}

public class ExchangeCodeListData
{
    public string code = string.Empty;

    public ExchangeCodeListData() { }

    public ExchangeCodeListData(string code)
    {
        this.code = code;
    }
}
