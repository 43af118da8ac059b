/*
 * Stores the current guide step id under the key Player_GuideDataFlag; setting guide_id saves the
 * object through DataMgr.SetData immediately.
 */
using UnityEngine;

public class GuideData : DataClassBase.Data
{
	private int m_guide_id = 0;
	public GuideData(){}

	public int guide_id
	{
        get { return m_guide_id; }
        set { m_guide_id = value; Save(); }
	}

	public override string Key()
	{
		return "Player_GuideDataFlag";
	}

	public void Save()
	{
        DataMgr.SetData<GuideData>(this);
	}
}
