/*
 * Caches player level rows by id and tracks the highest lv seen for each base_id; Add fills both
 * maps while Load reads the table once from ConfigManager. Row ids follow baseId*1000+lv, which
 * GetData uses to fetch one level directly. Each GetMax helper scans all rows and returns the
 * largest life, add_gold, add_point, speed or max_speed among rows whose player is cached and
 * displayed. The level-up helper sums gold over a range of levels and reports the total through a
 * callback.
 */
using System;
using System.Collections.Generic;
//角色升级规则
/// <summary>
/// 角色星级
/// 角色最大生命
/// 角色增加分数值
/// 角色增加金币值
/// 角色初始速度
/// 角色升级所需金币
/// 升级所需道具id
/// 升级所需道具数量
/// 升到某等级所需最低星级
/// 等级最大挑战的关卡Id
///  冲刺加分
///  双倍金币时间
///  磁堗效果
///  双倍积分时间
///  转换器接钩时间
/// </summary>
public class ConfigPlayerLvData : ConfigBase {
	public int id;
	public int base_id;
	public int lv;
	public int gold;
	public int need_item;
	public int need_item_num;
	public int need_diamond_maxlv;
	public int life;
	public float add_point;
	public float add_gold;
	public float speed;
	public float max_speed;
	public float speed_cost;
	public float max_speed_cost;
	public int star;
	//需打通关卡数
	public float condition_levelid;

	public float jet_time;//冲刺加分
	public float double_gold_time;//双倍金币时间
	public float magnet; //磁堗效果
	public float double_score_time; //双倍积分时间
	public float conv_time;//转换器吸附时间
	public int point; // 解锁能力所需积分

	public void Init() {
	}
}

public static class ConfigPlayerLvDataMgr {

	private static Dictionary<int,ConfigPlayerLvData> _playerLvDataDict;

	/// <summary>
	/// Created eagerly, unlike the row dictionary, so Add can update it from the very first row. It
	/// maps each base_id to its largest lv.
	/// </summary>
	private static Dictionary<int,int> _playerMaxLv = new Dictionary<int, int>();


	public static int GetMaxLv(int playerId)
	{
		if (_playerLvDataDict == null)
		{
			Load();
		}
		if (_playerMaxLv.ContainsKey(playerId))
		{
			return _playerMaxLv[playerId];
		}
		// A player with no level rows reports 0.
		return 0;
	}

	public static void Add (ConfigPlayerLvData data) {
		if (_playerLvDataDict == null) {
			_playerLvDataDict = new Dictionary<int, ConfigPlayerLvData>();
		}
		if (_playerLvDataDict.ContainsKey (data.id)) {
			_playerLvDataDict [data.id] = data;
		} 
		else {
			_playerLvDataDict.Add(data.id, data);
		}

		// Keeps the maximum, not the last value: rows with lv 1, 5 and 3 for one base_id leave 5.
		// A row that replaced a duplicate id still counts toward the maximum.
		if (_playerMaxLv.ContainsKey(data.base_id))
		{
			if (data.lv > _playerMaxLv[data.base_id])
			{
				_playerMaxLv[data.base_id] = data.lv;
			}
		}
		else
		{
			_playerMaxLv[data.base_id] = data.lv;
		}
	}

	public static ConfigPlayerLvData Get (int id) {
		if (_playerLvDataDict == null) {
			Load ();
		}
		if (_playerLvDataDict.ContainsKey (id)) {
			return _playerLvDataDict [id];
		}
		return null;
	}

	//基础数据 id = baseId*1000+lv

	public static ConfigPlayerLvData GetData(int baseId, int lv){
		if (_playerLvDataDict == null) {
			Load ();
		}
		//基础数据与等级id关系
		int id = (baseId * 1000) + lv;
		// Example: baseId 12 and lv 7 give id 12007. The mapping stays one-to-one only while lv is
		// below 1000.
		if (_playerLvDataDict.ContainsKey (id)) {
			return _playerLvDataDict [id];
		}
		return null;
	}

	public static int GetMaxOil()
	{
		if (_playerLvDataDict == null) {
			Load ();
		}
		int maxLife = 0;
		List<ConfigPlayerLvData> list = new List<ConfigPlayerLvData>(_playerLvDataDict.Values);
		ConfigPlayerData player = null;
		for (int i = 0; i < list.Count; i++)
		{
			player = ConfigPlayerDataMgr.Get(list[i].base_id);
			// Players missing from ConfigPlayerDataMgr, including those dropped for display 0, are
			// skipped. The result starts at 0, so an empty table returns 0.
			if (player != null && player.display != 0 && list[i].life > maxLife)
			{
				maxLife = list[i].life;
			}
		}
		return maxLife;
	}


	public static float GetMaxGold()
	{
		if (_playerLvDataDict == null) {
			Load ();
		}
		// Same scan as GetMaxOil, applied to add_gold.
		float maxGold = 0;
		List<ConfigPlayerLvData> list = new List<ConfigPlayerLvData>(_playerLvDataDict.Values);
		ConfigPlayerData player = null;
		for (int i = 0; i < list.Count; i++)
		{
			player = ConfigPlayerDataMgr.Get(list[i].base_id);
			if (player != null && player.display != 0 && list[i].add_gold > maxGold)
			{
				maxGold = list[i].add_gold;
			}
		}
		return maxGold;
	}

	public static float GetMaxScore()
	{
		if (_playerLvDataDict == null) {
			Load ();
		}
		float maxScore = 0;
		List<ConfigPlayerLvData>  list = new List<ConfigPlayerLvData>(_playerLvDataDict.Values);
		ConfigPlayerData player = null;
		for (int i = 0; i < list.Count; i++)
		{
			player = ConfigPlayerDataMgr.Get(list[i].base_id);
			if (player != null && player.display != 0 && list[i].add_point > maxScore)
			{
				maxScore = list[i].add_point;
			}
		}
		return maxScore;
	}

	public static float GetMaxSpeed()
	{
		if (_playerLvDataDict == null) {
			Load ();
		}
		float maxSpeed = 0;
		List<ConfigPlayerLvData> list = new List<ConfigPlayerLvData>(_playerLvDataDict.Values);
		ConfigPlayerData player = null;
		for (int i = 0; i < list.Count; i++)
		{
			player = ConfigPlayerDataMgr.Get(list[i].base_id);
			if (player != null && player.display != 0 &&  list[i].speed > maxSpeed)
			{
				maxSpeed = list[i].speed;
			}
		}
		return maxSpeed;
	}

	public static float GetMaxMaxSpeed()
	{
		if (_playerLvDataDict == null) {
			Load ();
		}
		float maxMaxSpeed = 0;
		List<ConfigPlayerLvData> list = new List<ConfigPlayerLvData>(_playerLvDataDict.Values);
		ConfigPlayerData player = null;
		for (int i = 0; i < list.Count; i++)
		{
			player = ConfigPlayerDataMgr.Get(list[i].base_id);
			if (player != null && player.display != 0 && list[i].max_speed > maxMaxSpeed)
			{
				maxMaxSpeed = list[i].max_speed;
			}
		}
		return maxMaxSpeed;
	}

	public static int GetMaxStar(int baseId)
	{
		if (_playerLvDataDict == null) {
			Load ();
		}
		int maxLv = GetMaxLv(baseId);
		// Reads the star value from the row at the player's top level. It returns -1 when that row
		// is missing, as with an unknown player whose max level of 0 has no row.
		ConfigPlayerLvData data = GetData(baseId, maxLv);
		if (data != null)
		{
			return data.star;
		}
		return -1;
	}
	/// <summary>
	/// 获得可最大升级的能力等级与花费的金币
	/// </summary>
	public static void GetCanMaxLevelupLevelAndGold(int playerId, int curLevel, Action<int, int, int> cb)
	{
		int maxLevel = GetMaxLv(playerId);
		ConfigPlayerLvData data = null;
		int needGold = 0;
		// Inclusive at both ends, so curLevel's own row counts: curLevel 3 with max 5 sums the
		// gold of levels 3, 4 and 5.
		for (int i = curLevel; i <= maxLevel; i++)
		{
			data = GetData(playerId, i);
			needGold += data.gold;
		}
		// The callback gets the max level, the gold total and a constant 0.
		cb(maxLevel, needGold, 0);
	}
	/// <summary>
	/// 判断关卡是否已经通关过
	/// </summary>
	public static bool hasPassLevel(int level)
	{
		// A level counts as passed once GameData reports a total dungeon star count above 0 for
		// it.
		return GameData.GetDungeonTotalStar(level) > 0;
	}
	public static void Load () {
		if (_playerLvDataDict == null) {
			ConfigPlayerLvData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPlayerLvData> ();
			if (datas != null && datas.Length > 0) {
				for (int i = 0; i < datas.Length; i++) {
					datas[i].Init();
					Add (datas [i]);
				}
			} else {
				Logger.Debug ("角色等级信息配置表数据为null。");
			}
		}
	}
}
