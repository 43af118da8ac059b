/*
 * Loads name rows into a static dictionary keyed by id on first use and builds random names from
 * them. Each row may fill one or both name columns. GetFirstNameList gathers every non-empty
 * name1, GetLastNameList gathers every non-empty name2, and GetRandomName picks one from each list
 * and joins them with no separator.
 */
using System;
using System.Collections.Generic;

public class ConfigNameData : ConfigBase {
	public int id;
	public string name1;
	public string name2;
}

public static class ConfigNameDataMgr {

	private static Dictionary<int,ConfigNameData> _nameDataDict;

	public static void Add (ConfigNameData data) {
		if (_nameDataDict == null) {
			_nameDataDict = new Dictionary<int, ConfigNameData>();
		}
		if (_nameDataDict.ContainsKey (data.id)) {
			_nameDataDict [data.id] = data;
		} 
		else {
			_nameDataDict.Add (data.id, data);
		}
	}

	public static ConfigNameData Get (int id) {
		if (_nameDataDict == null) {
			Load ();
		}
		if (_nameDataDict.ContainsKey (id)) {
			return _nameDataDict [id];
		}
		return null;
	}

	public static string GetRandomName(){
		// Both lists are rebuilt from the dictionary on every call, so each random name scans the
		// whole table twice.
		List<string> firsts = GetFirstNameList();
		string first = firsts[Utils.Rnd(0, firsts.Count)];
		List<string> lasts = GetLastNameList();
		string last = lasts[Utils.Rnd(0, lasts.Count)];
		return first + last;
	}

	//第一列加起来名字列表
	public static List<string> GetFirstNameList(){
		if (_nameDataDict == null) {
			Load ();
		}
		List<string> firstNames = new List<string>();
		foreach(ConfigNameData data in _nameDataDict.Values){
			// Rows with a blank name1 are skipped, so the two lists can differ in length. A first
			// and last name chosen together need not come from the same row.
			if(!string.IsNullOrEmpty(data.name1)){
				firstNames.Add(data.name1);
			}
		}
		return firstNames;
	}

	//第二列加起来名字列表
	public static List<string> GetLastNameList(){
		if (_nameDataDict == null) {
			Load ();
		}
		List<string> lastNames = new List<string>();
		foreach(ConfigNameData data in _nameDataDict.Values){
			if(!string.IsNullOrEmpty(data.name2)){
				lastNames.Add(data.name2);
			}
		}
		return lastNames;
	}

	public static void Load () {
		if (_nameDataDict == null) {
			ConfigNameData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigNameData> ();
			if (datas != null && datas.Length > 0) {
				for (int i = 0; i < datas.Length; i++) {
					Add (datas [i]);
				}
			} else {
				Logger.Debug ("名字表为null。");
			}
		}
	}
}
