/*
 * Caches piece rows in a static dictionary keyed by id; each row has a group, an array of schemes
 * and a model name. The first Get calls Load, which reads all rows from ConfigManager once and
 * adds them with no Init step. When an id repeats, the last row is kept.
 */
using System.Collections.Generic;

public class ConfigPieceData : ConfigBase {
	public int id;
	public int group;
	public int[] scheme;
	public string model;
}

public static class ConfigPieceDataMgr {

	private static Dictionary<int,ConfigPieceData> _pieceDataDict;

	public static void Add (ConfigPieceData data) {
		if (_pieceDataDict == null) {
			_pieceDataDict = new Dictionary<int, ConfigPieceData>();
		}
		if (_pieceDataDict.ContainsKey (data.id)) {
			_pieceDataDict [data.id] = data;
		} 
		else {
			_pieceDataDict.Add (data.id, data);
		}
	}

	public static ConfigPieceData Get (int id) {
		if (_pieceDataDict == null) {
			Load ();
		}
		// An unknown id returns null.
		if (_pieceDataDict.ContainsKey (id)) {
			return _pieceDataDict [id];
		}
		return null;
	}

	public static void Load () {
		if (_pieceDataDict == null) {
			ConfigPieceData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPieceData> ();
			if (datas != null && datas.Length > 0) {
				for (int i = 0; i < datas.Length; i++) {
					Add (datas [i]);
				}
			} else {
				Logger.Debug ("Piece列表数据为null。");
			}
		}
	}
}
