/*
 * Defines player config rows and the static manager that caches them. Load reads the rows from
 * ConfigManager and drops any whose display is 0. It runs Init on the rest, which parses the two
 * bound JSON strings and the return_conversion JSON, then stores each row by id. PlayerLists
 * lazily builds a copy sorted by sort_id. The icon, fragment and membership lookups scan that
 * sorted copy, so the first match in sort order wins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeTitans.JSon;

/// <summary>
/// Created only when the return_conversion JSON holds all three keys: base_id, num and
/// fragment_num.
/// </summary>
public class ReturnConversion
{
	public int base_id;
	public int num;
	public int fragment_num;

	public ReturnConversion (int base_id, int num, int fragment_num)
	{
		this.base_id = base_id;
		this.num = num;
		this.fragment_num = fragment_num;
	}
}

public class ConfigPlayerData : ConfigBase {

	public int id;
	public string name;
	public string eng_name;
	public int get_way;
	public int can_get_from_shop;
	public int[] cost;
	public int fragment_id;
		public string return_conversion;
	public string avatar;
	public string hulu;
	public string icon;
	public string icon_gray;
	public string model;
	public string city_model;
	public string propeller_effect;
	public string jet_effect;
	public string jet_effect2;
	public string desc;
	public string bound1;
	public string bound2;
	public float[] city_offset;
	public int display;
	public int sort_id;
	public int[] save_cost;
	public int save_flag;
	public string save_icon;
	public Vector3 bound1_center;
	public float bound1_radius;
	public Vector3 bound2_center;
	public float bound2_radius;
	public int statu;
	public ReturnConversion returnConversion;

	/// <summary>
	/// A plain cast of the raw get_way integer. A value outside 1 to 3 yields an unnamed GetWay
	/// value rather than an error.
	/// </summary>
	public GetWay getway() 
	{
		return (GetWay)get_way;
	}

	public enum GetWay {
		/// <summary> 签到获得 或者 购买获得 </summary>
		SignOrBuy = 1,
		/// <summary> 购买获得 </summary>
		Buy = 2,
		/// <summary> 碎片获得 或 购买获得 </summary>
		FragmentOrBuy = 3,
	}

	/// <summary>
	/// Bound centers and radii, returnConversion and, for FragmentOrBuy rows, fragment_id are set
	/// only here, so a row must pass through Init before use. For FragmentOrBuy the first cost
	/// entry becomes the fragment id: cost [2001, 5] gives fragment_id 2001.
	/// </summary>
	public void Init() {
		GetBound(bound1, ref bound1_center, ref bound1_radius);
		GetBound(bound2, ref bound2_center, ref bound2_radius);
		GetReturnConversion();
		if(getway() == GetWay.FragmentOrBuy)
		{
			fragment_id = cost[0];
		}
	}
	public void GetReturnConversion()
	{
		// The JSON is parsed on every call. returnConversion stays null when any of the three keys
		// is missing, so readers must check it for null.
		IJSonObject jsonObj = new JSonReader().ReadAsJSonObject(return_conversion);
		if (jsonObj.Contains("base_id") && jsonObj.Contains("num") && jsonObj.Contains("fragment_num"))
		{
			returnConversion = new ReturnConversion(jsonObj["base_id"].Int32Value, jsonObj["num"].Int32Value, jsonObj["fragment_num"].Int32Value);
		}
	}

	/// <summary>
	/// center is a comma-separated x,y,z string, so "0,1.5,2" gives (0, 1.5, 2). A part that fails
	/// to parse becomes 0, because TryParse writes 0 on failure. A missing key leaves the ref value
	/// as it was.
	/// </summary>
	private void GetBound(string json, ref Vector3 center, ref float radius) {
		IJSonObject jsonObj = new JSonReader().ReadAsJSonObject(json);
		if (jsonObj.Contains("center")) {
			string[] centerArr = jsonObj["center"].StringValue.Split(',');
			float.TryParse(centerArr[0], out center.x);
			float.TryParse(centerArr[1], out center.y);
			float.TryParse(centerArr[2], out center.z);
		}
		if(jsonObj.Contains("radius")) {
			float.TryParse(jsonObj["radius"].StringValue, out radius);
		}
	}
}

public static class ConfigPlayerDataMgr {

	/// <summary>
	/// get_way values by the currency in cost.
	/// </summary>
	public enum GetWayType {
		Coin = 1,
		Diamond = 2,
		Fragment = 3,
	}

	private static Dictionary<int,ConfigPlayerData> _playerDataDict;
	private static List<ConfigPlayerData> _players;
	/// <summary>
	/// Nothing fills this list, so GetPlayerMinID and GetPlayerMaxID (neither is called) would throw.
	/// </summary>
	public static List<ConfigPlayerData> Players
	{
		get { return _players; }
	}

	private static List<ConfigPlayerData> _playerLists;
	public static List<ConfigPlayerData> PlayerLists
	{
		get 
		{ 
			// Built once and then reused, so rows passed to Add after the first read never appear
			// in this list.
			if (_playerLists == null)
			{
				if (_playerDataDict == null)
				{
					Load();
				}
				
				List<ConfigPlayerData> temp = new List<ConfigPlayerData>(_playerDataDict.Values);
				temp.Sort(delegate(ConfigPlayerData a, ConfigPlayerData b)
                {
                    // Subtracting gives ascending sort_id order. Rows with equal sort_id keep no
                    // guaranteed order, because List.Sort is unstable.
                    return a.sort_id - b.sort_id;
                });
				_playerLists = temp;
			}
			return _playerLists;
		}
	}

	public static void Add (ConfigPlayerData data) {
		if (_playerDataDict == null) {
			_playerDataDict = new Dictionary<int, ConfigPlayerData>();
		}
		if (_playerDataDict.ContainsKey (data.id)) {
			_playerDataDict [data.id] = data;
		} 
		else {
			_playerDataDict.Add (data.id, data);
		}
	}

	public static ConfigPlayerData Get (int id) {
		if (_playerDataDict == null) {
			Load ();
		}
		if (_playerDataDict.ContainsKey (id)) {
			return _playerDataDict [id];
		}
		return null;
	}

	public static Dictionary<int, ConfigPlayerData> GetAllData() {
		if (_playerDataDict == null) {
			Load();
		}
		// Returns the live cache rather than a copy, so changes made by a caller also change what
		// Get returns.
		return _playerDataDict;
	}
	public static int GetPlayerMinID()
	{
		return Players [0].id;
	}
	public static int GetPlayerMaxID()
	{
		return Players[Players.Count - 1].id;
	}

	public static int GetPlayerIdByIcon(string icon) {
		if (_playerDataDict == null) {
			Load ();
		}
		List<ConfigPlayerData> list = PlayerLists;
		for (int i = 0; i < list.Count; i++) {
			if (list[i].icon.Equals(icon) || list[i].icon_gray.Equals(icon)) {
				return list[i].id;
			}
		}
		// Returns the id of the first row, in sort_id order, whose normal or gray icon matches, or
		// 0 when none does.
		return 0;
	}

	public static ConfigPlayerData GetByFragmentId(int id)
	{
		if (_playerDataDict == null)
		{
			Load();
		}
		List<ConfigPlayerData> list = PlayerLists;
		for (int i = 0; i < list.Count; i++)
		{
			// Both conditions are checked because Init derives fragment_id from cost only for
			// FragmentOrBuy rows.
			if (list[i].fragment_id == id && list[i].getway() == ConfigPlayerData.GetWay.FragmentOrBuy )
			{
				return list[i];
			}
		}
		return null;
	}

	public static bool IsPlayer(int playerId)
	{
		List<ConfigPlayerData> list = PlayerLists;
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].id == playerId)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static void Load () {
		if (_playerDataDict == null) {
			ConfigPlayerData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPlayerData> ();
			if (datas != null && datas.Length > 0) {
				for (int i = 0; i < datas.Length; i++) {
					// Rows with display 0 are neither initialized nor cached, so Get, GetAllData
					// and PlayerLists never return them.
					if (datas [i].display == 0) {
		                continue;
						}
						datas[i].Init();
						Add (datas [i]);
					}
			} else {
				Logger.Debug ("角色信息配置表数据为null。");
			}
		}
	}
}
