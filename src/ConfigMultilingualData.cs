/*
 * Holds multilingual text rows keyed by their integer id. They are loaded from the ConfigManager
 * singleton into a static dictionary the first time Get runs. Rows are stored as read, with no
 * Init step, and a later row with a repeated id replaces the earlier one. MULTILINGUAL_TYPE gives
 * names to particular ids, and its values can be cast to int for Get.
 */
using System.Collections.Generic;


public class ConfigMultilingualData : ConfigBase {
	public int id;
	public string key;
	public string value;
}

public static class ConfigMultilingualDataMgr {

	/// <summary>
	/// Text ids named by their use.
	/// </summary>
	public enum MULTILINGUAL_TYPE {
		purchase_init_price = 25,
		buttonpurchase_price = 38,
		purchase_doublecoins = 48,
		purchase_refuse = 57,
		purchase_tili_full = 58,
	}

	private static Dictionary<int,ConfigMultilingualData> _multilingualDataDict;

	public static void Add (ConfigMultilingualData data) {
		if (_multilingualDataDict == null) {
			_multilingualDataDict = new Dictionary<int, ConfigMultilingualData>();
		}
		if (_multilingualDataDict.ContainsKey (data.id)) {
			_multilingualDataDict [data.id] = data;
		} 
		else {
			_multilingualDataDict.Add (data.id, data);
		}
	}

	public static ConfigMultilingualData Get (int id) {
		if (_multilingualDataDict == null) {
			Load ();
		}
		// A missing id returns null rather than throwing, so callers must check the result before
		// reading key or value.
		if (_multilingualDataDict.ContainsKey (id)) {
			return _multilingualDataDict [id];
		}
		return null;
	}

	public static void Load () {
		if (_multilingualDataDict == null) {
			ConfigMultilingualData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigMultilingualData> ();
			if (datas != null && datas.Length > 0) {
				for (int i = 0; i < datas.Length; i++) {
					Add (datas [i]);
				}
			} else {
				Logger.Debug ("多语言表为null。");
			}
		}
	}
}
