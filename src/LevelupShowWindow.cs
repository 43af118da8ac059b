/*
 * Shows a player's oil, speed and skill stats, either statically or animated from one level to
 * another. ShowLevelUp stores the levels and opens the window; activation runs Reflesh, which
 * starts the OnShowLevelUp coroutine. If start or end is zero, the maximum level's values are
 * shown at once. Otherwise twenty steps of about 0.033 seconds move from start to end, then the
 * end values are set. Clicking the mask closes the window unless an animation is running.
 */
using UnityEngine;
using System.Collections;

public class LevelupShowWindow : SingletonWindow<LevelupShowWindow> {
	
	private GameObject levelup;
	private GameObject levelupMask;
	
	private int start;
	private int end;
	private int m_playerId;
	/// <summary>
	/// True while the animation runs; OnClickLevelupMask does nothing while it is set.
	/// </summary>
	private bool isLevelUping = false;
	
	public LevelupShowWindow() : base(WindowDef.LayerType.Panel3){}
	
	public override string Bundle{ get{ return "LevelupShowWindow";} }
	
	protected override void OnActive (bool active)
	{
		base.OnActive (active);
		if (active)
		{
			Reflesh ();
		}
	}
	
	public void Reflesh()
	{
		StartCoroutine (OnShowLevelUp (start, end));
	}

	public override void Close ()
	{
		base.Close ();
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		levelup = Find("AnchorC/levelup");
		levelupMask = Find("AnchorC/levelup/mask");
		Register(levelupMask).onClick = OnClickLevelupMask;
	}
	
	/// <summary>
	/// Zero for start or end, as the defaults give, selects the static view.
	/// </summary>
	public void ShowLevelUp(int playerId, int start = 0, int end = 0)
	{
		m_playerId = playerId;
		this.start = start;
		this.end = end;
		Open ();
	}
	

	
	private IEnumerator OnShowLevelUp(int start, int end)
	{
		levelup.SetActive (true);
		
		// The player id comes from GameData.globalData.curPlayerId, not from the m_playerId field
		// that ShowLevelUp sets.
		int m_playerId = GameData.globalData.curPlayerId;
		int playerLevel = GameData.GetPlayerLevel (m_playerId);
		// Level lookups use level 1 or higher; with a stored level of 0 or below, every clothes
		// bonus is zero.
		int _playerLevel = playerLevel <= 0 ? 1 : playerLevel;
		int maxLevel = ConfigPlayerLvDataMgr.GetMaxLv(m_playerId);
		int clothes = GameData.GetPlayerClothes(m_playerId);
		int maxStar = ConfigPlayerLvDataMgr.GetMaxStar(m_playerId);
		int mainwindow_speed_k = ConfigConstantDataMgr.GetInt("mainwindow_speed_k");
		
		ConfigPlayerData data = ConfigPlayerDataMgr.Get(m_playerId);
		ConfigPlayerLvData lvdata = ConfigPlayerLvDataMgr.GetData(m_playerId, _playerLevel);
		ConfigPlayerLvData maxlvdata = ConfigPlayerLvDataMgr.GetData(m_playerId, maxLevel);
		ConfigChangeClothesData clothesdata = ConfigChangeClothesDataMgr.Get(m_playerId,clothes);
		int clothesAddOil = playerLevel <= 0 ? 0 : clothesdata.GetProps(ClothesProps.Props_Oil);
		int clothesAddSpeedUp = playerLevel <= 0 ? 0 : clothesdata.GetProps(ClothesProps.Props_SpeedUp);
		int clothesAddMaxSpeed = playerLevel <= 0 ? 0 : clothesdata.GetProps(ClothesProps.Props_MaxSpeed);
		int clothesAddGoldAdd = playerLevel <= 0 ? 0 : clothesdata.GetProps(ClothesProps.Props_GoldAdd);
		int clothesAddScoreAdd = playerLevel <= 0 ? 0 : clothesdata.GetProps(ClothesProps.Props_ScoreAdd);
		int clothesAddSkillAdd = playerLevel <= 0 ? 0 : clothesdata.GetProps(ClothesProps.Props_SkillAdd);
		
		
		int MaxOil = ConfigPlayerLvDataMgr.GetMaxOil();
		float MaxGold = ConfigPlayerLvDataMgr.GetMaxGold();
		float MaxScore = ConfigPlayerLvDataMgr.GetMaxScore();
		float MaxSpeed = ConfigPlayerLvDataMgr.GetMaxSpeed();
		float MaxMaxSpeed = ConfigPlayerLvDataMgr.GetMaxMaxSpeed();
		
		int startLevel = 0;
		// Static mode hides the "+" labels and starts from the maximum level; animated mode shows
		// them and starts from start.
		if (start == 0 || end == 0)
		{
			isLevelUping = false;
			levelup.transform.Find("oil/add").gameObject.SetActive(false);
			levelup.transform.Find("speed/add").gameObject.SetActive(false);
			levelup.transform.Find("skill/add").gameObject.SetActive(false);
			levelup.transform.Find("title").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(64).value;
			int MaxLv = ConfigPlayerLvDataMgr.GetMaxLv (m_playerId);
			startLevel = MaxLv;
		}
		else
		{
			isLevelUping = true;
			levelup.transform.Find("oil/add").gameObject.SetActive(true);
			levelup.transform.Find("speed/add").gameObject.SetActive(true);
			levelup.transform.Find("skill/add").gameObject.SetActive(true);
			levelup.transform.Find("title").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(63).value;
			startLevel = start;
		}
		
		ConfigPlayerLvData startLvdata = ConfigPlayerLvDataMgr.GetData(m_playerId, startLevel);
		ConfigSkillData startSkillData = ConfigSkillDataMgr.GetByJob_Lv(m_playerId,startLevel);
		ConfigBuffData startBuffData = ConfigBuffDataMgr.Get(startSkillData.buffs[0]);
		string skillStr = ConfigMultilingualDataMgr.Get (65).value;
		
		if (start == 0 || end == 0)
		{
			// In static mode the bars and labels show the start level's values without animation.
			RefleshLevelup((startLvdata.life + clothesAddOil) * 1f / (MaxOil + clothesAddOil),
			               startLvdata.life + clothesAddOil,
			               (startLvdata.max_speed + clothesAddMaxSpeed) * 1f / (MaxMaxSpeed + clothesAddMaxSpeed),
			               (startLvdata.max_speed + clothesAddMaxSpeed) * mainwindow_speed_k,
			               skillStr,
			               startBuffData.duration + clothesAddSkillAdd);
			yield break;
		}
		ConfigPlayerLvData endLvdata = ConfigPlayerLvDataMgr.GetData(m_playerId, end);
		
		ConfigSkillData endSkillData = ConfigSkillDataMgr.GetByJob_Lv(m_playerId,end);
		ConfigBuffData endBuffData = ConfigBuffDataMgr.Get(endSkillData.buffs[0]);
		
		// The "+" labels show end minus start: life as an integer, speed scaled by
		// mainwindow_speed_k with no decimals, and skill duration with one decimal.
		levelup.transform.Find("oil/add").gameObject.GetComponent<UILabel>().text = "+" + (endLvdata.life - startLvdata.life);
		levelup.transform.Find("speed/add").gameObject.GetComponent<UILabel>().text = "+" + ((endLvdata.max_speed - startLvdata.max_speed) * mainwindow_speed_k).ToString("0");
		levelup.transform.Find("skill/add").gameObject.GetComponent<UILabel>().text = "+" + (endBuffData.duration - startBuffData.duration).ToString("0.0");
		
		// Step i sets each value to start + (end - start) * (i + 1) / 20; with life going from 100
		// to 140, step i = 4 gives 110 and the last step reaches 140.
		int step = 20;
		for (int i = 0; i < step; i ++)
		{
			yield return new WaitForSeconds(0.033f);
			// Each bar is the value plus its clothes bonus over the maximum plus the same bonus:
			// life 80, bonus 20 and MaxOil 100 give 100 / 120, about 0.83.
			RefleshLevelup((startLvdata.life + (endLvdata.life - startLvdata.life) * 1f * (i + 1) / step + clothesAddOil) * 1f / (MaxOil + clothesAddOil),
			               startLvdata.life + (int)((endLvdata.life - startLvdata.life) * 1f * (i + 1) / step) + clothesAddOil,
			               (startLvdata.max_speed + (endLvdata.max_speed - startLvdata.max_speed) * 1f * (i + 1) / step + clothesAddMaxSpeed) * 1f / (MaxMaxSpeed + clothesAddMaxSpeed),
			               startLvdata.max_speed + (endLvdata.max_speed - startLvdata.max_speed) * 1f * (i + 1) / step + clothesAddMaxSpeed,
			               skillStr,
			               startBuffData.duration + (endBuffData.duration - startBuffData.duration) * (i + 1) / step + clothesAddSkillAdd);
		}
		
		// A final frame sets the exact end values, with the speed label scaled by
		// mainwindow_speed_k.
		yield return new WaitForSeconds(0.033f);
		RefleshLevelup((endLvdata.life + clothesAddOil) * 1f / (MaxOil + clothesAddOil),
		               endLvdata.life + clothesAddOil,
		               (endLvdata.max_speed + clothesAddMaxSpeed) * 1f / (MaxMaxSpeed + clothesAddMaxSpeed),
		               (endLvdata.max_speed + clothesAddMaxSpeed) * mainwindow_speed_k,
		               skillStr,
		               endBuffData.duration + clothesAddSkillAdd);
		
		isLevelUping = false;
	}
	
	/// <summary>
	/// Writes both bars and value labels, and fills skillStr with the duration to one decimal
	/// inside an NGUI red colour tag.
	/// </summary>
	private void RefleshLevelup(float oilSli, int oil, float speedSli, float speed, string skillStr, float skillTime)
	{
		levelup.transform.Find("oil/curSlider").gameObject.GetComponent<UISlider>().value = oilSli;
		levelup.transform.Find("oil/cur").gameObject.GetComponent<UILabel>().text = string.Empty + oil;
		
		levelup.transform.Find("speed/curSlider").gameObject.GetComponent<UISlider>().value = speedSli;
		levelup.transform.Find("speed/cur").gameObject.GetComponent<UILabel>().text = string.Empty + speed;
		
		levelup.transform.Find("skill").gameObject.GetComponent<UILabel>().text = string.Format(skillStr,string.Format("[FF0000]{0}[-]",skillTime.ToString("0.0")));
	}
	
	/// <summary>
	/// Clicks during the animation are ignored, so the window cannot close partway through it.
	/// </summary>
	private void OnClickLevelupMask(GameObject go)
	{
		if (isLevelUping)
			return;
		levelup.SetActive(false);
		Close ();
	}
}
