/*
 * Stores the last wheel spin timestamp and a Need_use_quan_left_times counter under the key
 * Player_WheelDataFlag. Setting Last_Wheel_TimeStamp saves and then fires GameAction.wheelAction
 * when a listener is attached, while the other setter only saves.
 */
using UnityEngine;

public class WheelData : DataClassBase.Data
{
    public int m_last_wheel_timestamp = 0;
    public int m_need_use_quan_left_times = 0;

	public WheelData(){}

	public int Last_Wheel_TimeStamp
	{
		get { return m_last_wheel_timestamp; }
		set
        { 
            m_last_wheel_timestamp = value; 
            Save();

            if(GameAction.wheelAction != null)
                GameAction.wheelAction();
        }
	}

    public int Need_use_quan_left_times
    {
        get { return m_need_use_quan_left_times; }
        set 
        { 
            m_need_use_quan_left_times = value;
            Save();
        }
    }

	public override string Key()
	{
		return "Player_WheelDataFlag";
	}

	public void Save()
	{
		DataMgr.SetData<WheelData>(this);
	}
}
