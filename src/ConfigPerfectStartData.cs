/*
 * Stores perfect start rows by id in a static dictionary, filled lazily from ConfigManager. A
 * second lookup takes a mode and a start time. It scans every row and returns the first whose mode
 * matches and whose mintime to maxtime range, inclusive at both ends, contains the time.
 */
using System.Collections.Generic;

public class ConfigPerfectStartData : ConfigBase {
	public int id;
	public int mode;
	public float maxtime;
	public float mintime;
	public int buff;
}

public static class ConfigPerfectStartDataMgr {

	private static Dictionary<int,ConfigPerfectStartData> _perfectStartDataDict;

	public static void Add (ConfigPerfectStartData data) {
		if (_perfectStartDataDict == null) {
			_perfectStartDataDict = new Dictionary<int, ConfigPerfectStartData>();
		}
		if (_perfectStartDataDict.ContainsKey (data.id)) {
			_perfectStartDataDict [data.id] = data;
		} 
		else {
			_perfectStartDataDict.Add (data.id, data);
		}
	}

	public static ConfigPerfectStartData Get (int id) {
		if (_perfectStartDataDict == null) {
			Load ();
		}
		if (_perfectStartDataDict.ContainsKey (id)) {
			return _perfectStartDataDict [id];
		}
		return null;
	}
	
	//获取配置
	public static ConfigPerfectStartData Get (int mode, float startTime) {
		if (_perfectStartDataDict == null) {
			Load ();
		}
		// Keys are copied to a list first, in dictionary enumeration order. If two ranges for one
		// mode overlap, which row wins is not fixed here: rows 0 to 1 and 1 to 2 both match a
		// start time of 1.
		List<int> ids = new List<int>(_perfectStartDataDict.Keys);
		ConfigPerfectStartData data = null;
		for(int i=0;i<ids.Count;i++){
			data = _perfectStartDataDict[ids[i]];
			if(data.mode == mode && data.maxtime >= startTime && data.mintime <= startTime){
				return data;
			}
		}
		// Returns null when no row of this mode covers the time, for example a time past every
		// maxtime.
		return null;
	}

	public static void Load () {
		if (_perfectStartDataDict == null) {
			ConfigPerfectStartData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPerfectStartData> ();
			if (datas != null && datas.Length > 0) {
				for (int i = 0; i < datas.Length; i++) {
					Add (datas [i]);
				}
			} else {
				Logger.Debug ("雾效配置表数据为null");
			}
		}
	}
}
