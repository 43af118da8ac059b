/*
 * Stores the time of the last task refresh under the key Player_TaskDataFlag; setting
 * Reflesh_Task_TimeStamp saves through DataMgr.SetData, but writing the public field directly does
 * not.
 */
using UnityEngine;

public class TaskData : DataClassBase.Data
{
    public int m_reflesh_task_timestamp = 0;
	public TaskData(){}

    public int Reflesh_Task_TimeStamp
    {
        get { return m_reflesh_task_timestamp; }
        set 
        { 
            m_reflesh_task_timestamp = value;
            Save();
        }
    }

	public override string Key()
	{
		return "Player_TaskDataFlag";
	}

    public void Save()
    {
        DataMgr.SetData<TaskData>(this);
    }
}
