/*
 * Caches map object config rows in a static dictionary keyed by id. The dictionary is filled the
 * first time Get or Loop finds it null: Load pulls every row from the ConfigManager singleton,
 * calls Init on each row and stores it through Add. Loop hands each cached row to a predicate and
 * stops as soon as the predicate returns true. GetMapObjectDataList uses Loop to gather the rows
 * that match a group and scheme pair.
 */
using System;
using System.Collections.Generic;

public static class ConfigMapObjectDataMgr {

	private static Dictionary<int,ConfigMapObjectData> _mapObjectDataDict;

	public static void Add (ConfigMapObjectData data) {
		if (_mapObjectDataDict == null) {
			_mapObjectDataDict = new Dictionary<int, ConfigMapObjectData>();
		}
		// A later row with the same id replaces the earlier one, so the last duplicate read from
		// the config is the one kept.
		if (_mapObjectDataDict.ContainsKey (data.id)) {
			_mapObjectDataDict [data.id] = data;
		} 
		else {
			_mapObjectDataDict.Add (data.id, data);
		}
	}

	public static ConfigMapObjectData Get (int id) {
		if (_mapObjectDataDict == null) {
			Load ();
		}
		if (_mapObjectDataDict.ContainsKey (id)) {
			return _mapObjectDataDict [id];
		}
		return null;
	}
       
		public static void Loop(Predicate<ConfigMapObjectData> func)
		{
			if (_mapObjectDataDict == null) {
				Load();
			}
			foreach(KeyValuePair<int, ConfigMapObjectData> kv in _mapObjectDataDict)
			{
				// Returning true ends the scan early. Rows come in dictionary enumeration order,
				// which this code does not fix.
				if(func(kv.Value))
					break;
			}
		}

    //地图对像列表[int group,int scheme]
    public static List<ConfigMapObjectData> GetMapObjectDataList(int group,int scheme)
    {
        List<ConfigMapObjectData> mapObjectDataList = new List<ConfigMapObjectData>(500);
                Loop(cmod => {
                    if(cmod.group == group && cmod.scheme == scheme){
                        mapObjectDataList.Add(cmod);
                    }
                        // Always false, so the scan visits every row and never stops early.
                        return false;
                    });
        return mapObjectDataList;
    }

    public static void Load () {
		// The null dictionary guards this, so rows are read only once. If the config returned no
		// rows, the dictionary stays null and the next Get or Loop calls Load again.
		if (_mapObjectDataDict == null) {
			ConfigMapObjectData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigMapObjectData> ();
			if (datas != null && datas.Length > 0) {
				for (int i = 0; i < datas.Length; i++) {
					datas [i].Init ();
					Add (datas [i]);
				}
			} else {
				Logger.Debug ("地图对像列表数据为null。");
			}
		}
	}
}
