/*
 * Holds the player's current dungeon value and star-reward level under the key
 * Player_DungeonDataFlag; each setter stores its field and then saves the object through
 * DataMgr.SetData.
 */
using UnityEngine;

public class DungeonData : DataClassBase.Data
{
	/// <summary>
	/// Writing these public fields directly skips the Save that the matching property setter
	/// performs.
	/// </summary>
	public int m_cur = 0;
    public int cur_StarReward_Lv = 0;
	public DungeonData(){}

	public int cur
	{
		get { return m_cur; }
		set { m_cur = value; Save();}
	}

    public int Cur_StarReward_Lv
    {
        get { return cur_StarReward_Lv; }
        set { cur_StarReward_Lv = value; Save();  }
    }

	public override string Key()
	{
		return "Player_DungeonDataFlag";
	}

    public void Save()
    {
        DataMgr.SetData<DungeonData>(this);
    }
}
