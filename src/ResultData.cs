/*
 * Persists best scores under the key Player_ResultDataFlag: a high score and its timestamp for
 * each of the kupao and level modes, plus a rank-reward timestamp. Every setter stores its field
 * and then calls Save, which hands the object to DataMgr.SetData, so each assignment is a separate
 * save.
 */
using UnityEngine;

public class ResultData : DataClassBase.Data
{
	private int m_kupao_highscore = 0;
    private int m_kupao_highscore_timestamp = 0;
	private int m_level_highscore = 0;
    private int m_level_highscore_timestamp = 0;
    private int m_rank_reward_timestamp = 0;

    public ResultData() { }

	/// <summary>
	/// The setter does not compare against the stored value; whoever assigns it decides whether the
	/// new score is higher.
	/// </summary>
	public int LastKuapoHighScore
	{
		get { return m_kupao_highscore; }
		set { m_kupao_highscore = value; Save(); }
	}

    public int KuapoHighScoreTimestamp
    {
        get { return m_kupao_highscore_timestamp; }
        set { m_kupao_highscore_timestamp = value; Save(); }
    }

	public int LastLevelHighScore
	{
		get { return m_level_highscore; }
		set { m_level_highscore = value; Save(); }
	}

    public int LevelHighScoreTimestamp
    {
        get { return m_level_highscore_timestamp; }
        set { m_level_highscore_timestamp = value; Save(); }
    }

    public int RankRewardTimestamp
    {
        get { return m_rank_reward_timestamp; }
        set { m_rank_reward_timestamp = value; Save(); }
    }

	public override string Key()
	{
		return "Player_ResultDataFlag";
	}

    public void Save()
    {
        DataMgr.SetData<ResultData>(this);
    }
}
