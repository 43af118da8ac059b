/*
 * Maps purchase bind rows by id and also groups them by type; Add builds both maps while Load
 * reads the table once from ConfigManager. GetPurchaseId picks a purchase id from a type and a
 * balance. ConfigGiftDefaultDataMgr.all_pay_max_flag can return fixed ids for types 1 and 2
 * directly. Otherwise the rows of that type are tried in order for one whose balance_range holds
 * the balance, and 0 is returned when nothing matches.
 */
using System.Collections.Generic;

public class ConfigPurchaseBindInfoData : ConfigBase {
	public int id;
	public int type;
	public int[] balance_range;
	public int purchase_id;
}

public static class ConfigPurchaseBindInfoDataMgr {

	private static Dictionary<int, ConfigPurchaseBindInfoData> _bindDataDict;
	/// <summary>
	/// Each type's list keeps rows in Add order, which decides the winner when ranges overlap. A
	/// repeated id is replaced in the id map but appended again here, so it appears twice in its
	/// type list.
	/// </summary>
	private static Dictionary<int,List<ConfigPurchaseBindInfoData>> _type2dataMap;

	public static void Add (ConfigPurchaseBindInfoData data) {
		if (_bindDataDict == null) {
			_bindDataDict = new Dictionary<int, ConfigPurchaseBindInfoData>();
		}
		if (_bindDataDict.ContainsKey (data.id)) {
			_bindDataDict [data.id] = data;
		}
		else {
			_bindDataDict.Add (data.id, data);
		}

		if (_type2dataMap == null) {
			_type2dataMap = new Dictionary<int, List<ConfigPurchaseBindInfoData>>();
		}
		if (_type2dataMap.ContainsKey(data.type)){
			_type2dataMap[data.type].Add(data);
		}
		else{
			_type2dataMap.Add(data.type,new List<ConfigPurchaseBindInfoData>(){data});
		}
	}

	public static ConfigPurchaseBindInfoData Get (int id) {
		if (_bindDataDict == null) {
			Load ();
		}
		if (_bindDataDict.ContainsKey (id)) {
			return _bindDataDict [id];
		}
		return null;
	}

	public static int GetPurchaseId(int type,int balance){
		if (_bindDataDict == null) {
			Load ();
		}
		// Flag 1: the first item count of a fixed purchase row is the threshold, and a balance
		// above it picks the second fixed id. Types other than 1 and 2 fall through to the range
		// search below.
		if(ConfigGiftDefaultDataMgr.all_pay_max_flag == 1){
			if(type == 1){
				ConfigPurchaseData big = ConfigPurchaseDataMgr.Get (40060108);
				if (balance > big.GetFirstItemNum ()) {
					return 40060109;
				} else {
					return 40060108;
				}
			}else if(type == 2){
				ConfigPurchaseData small = ConfigPurchaseDataMgr.Get (40060103);
				if (balance > small.GetFirstItemNum ()) {
					return 40060104;
				} else {
					return 40060103;
				}
			}
		}
		else if (ConfigGiftDefaultDataMgr.all_pay_max_flag == 2) {
			// Flag 2 returns, without checking the balance, the same id that flag 1 gives for
			// balances above its threshold.
			if (type == 1) {
				return 40060109;
			} else if (type == 2) {
				return 40060104;
			}
		}

		List<ConfigPurchaseBindInfoData> typeList = null;
		// The map is null only when Load found no rows; typeList then stays null and the result is
		// 0.
		if (_type2dataMap != null) {
			_type2dataMap.TryGetValue (type, out typeList);
		}
		if (typeList != null && typeList.Count > 0) {
			for (int i = 0; i < typeList.Count; i++) {
				ConfigPurchaseBindInfoData bindInfo = typeList [i];
				// Open at the low end, closed at the high end. With balance_range [0, 100], a
				// balance of 0 misses and 100 matches, so back-to-back ranges like [100, 200]
				// never both match.
				if (balance > bindInfo.balance_range [0] && balance <= bindInfo.balance_range [1]) {
					return bindInfo.purchase_id;
				}
			}
		}
		return 0;
	}

	public static void Load () {
		if (_bindDataDict == null) {
			ConfigPurchaseBindInfoData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPurchaseBindInfoData> ();
			if (datas != null && datas.Length > 0) {
				for (int i = 0; i < datas.Length; i++) {
					Add (datas [i]);
				}
			} else {
				Logger.Debug ("ConfigPurchaseBindInfo表为null。");
			}
		}
	}
}
