/*
 * Reads every name filter row from ConfigManager and passes their name_filter strings, in table
 * order, to Init on the StopWordFilter singleton. It keeps no dictionary of its own and reads the
 * table again on every Load call.
 */
using System.Collections.Generic;

public class ConfigNameFilterData : ConfigBase
{
	public int id;
	public string name_filter;
}

public static class ConfigNameFilterDataMgr
{

	public static void Load()
	{
		ConfigNameFilterData[] filterDatas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigNameFilterData> ();
		if (filterDatas != null && filterDatas.Length > 0)
		{
			List<string> filterStrList = new List<string>();
			for (int i = 0; i < filterDatas.Length; i++)
			{
				filterStrList.Add(filterDatas[i].name_filter);
			}
			Singleton<StopWordFilter>.Instance.Init(filterStrList);
		}
		else
		{
			Logger.Debug("filterDatas is null");
		}

	}
}
