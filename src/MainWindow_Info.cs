/*
 * Shows the current player's stats panel. It covers name, level, star rating, gold and score
 * bonuses, and oil, speed and acceleration values with sliders. It also shows a skill and three
 * talent entries whose descriptions pop up in one shared bubble. RefleshUI reads the player id
 * from GameData.globalData, adds the worn clothes' props to the per-level config, and fills the
 * labels and sliders. Because the single desc object is moved under whichever entry was clicked,
 * at most one description shows at a time. Show slides the panel between two fixed local positions
 * with a DOTween move.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MainWindow_Info : DialogBase
{
    /// <summary>
    /// startPos is where the panel rests when shown; endPos lies 449 units to its right, on the
    /// same y.
    /// </summary>
    private Vector3 startPos = new Vector3(151, -105, 0);
    private Vector3 endPos = new Vector3(600, -105, 0);

    private UILabel oilLab;
    private UILabel speedLab;
    private UILabel speedupLab;
    private UILabel skillLab;
    private UILabel talentLab;

    private GameObject oil;
    private GameObject speed;
    private GameObject speedup;
    private GameObject skill;
    private GameObject skill1;
    private GameObject talent;
    private GameObject talent1;
    private GameObject talent2;
    private GameObject talent3;
    private GameObject desc;

    private UILabel oilNum;
    private UILabel speedNum;
    private UILabel speedupNum;
    private UISlider oilSli;
    private UISlider speedSli;
    private UISlider speedupSli;
    private UILabel LabName;
    private UILabel LabLv;

    private GameObject star;
    private UILabel goldNum;
    private UILabel tiantianquanNum;

    public MainWindow_Info(GameObject go)
        : base(go)
    {
        // The panel starts inactive and is first activated in RefleshUI.
        panel.SetActive(false);
        oilLab = Find<UILabel>("oil/name");
        speedLab = Find<UILabel>("speed/name");
        speedupLab = Find<UILabel>("speedup/name");
        skillLab = Find<UILabel>("skill/name");
        talentLab = Find<UILabel>("talent/name");
        // Row captions come from multilingual entries 3 to 7, in the order oil, speed, speedup,
        // skill, talent.
        oilLab.text = ConfigMultilingualDataMgr.Get(3).value;
        speedLab.text = ConfigMultilingualDataMgr.Get(4).value;
        speedupLab.text = ConfigMultilingualDataMgr.Get(5).value;
        skillLab.text = ConfigMultilingualDataMgr.Get(6).value;
        talentLab.text = ConfigMultilingualDataMgr.Get(7).value;

        oil = Find("oil");
        speed = Find("speed");
        speedup = Find("speedup");
        skill = Find("skill");
        skill1 = Find("skill/1");
        Register(skill1.transform.Find("icon").gameObject).onClick = OnSkillClick;
        talent = Find("talent");
        talent1 = Find("talent/1");
        talent2 = Find("talent/2");
        talent3 = Find("talent/3");
        Register(talent1.transform.Find("icon").gameObject).onClick = OnTalentClick;
        Register(talent2.transform.Find("icon").gameObject).onClick = OnTalentClick;
        Register(talent3.transform.Find("icon").gameObject).onClick = OnTalentClick;
        desc = Find("desc");
        desc.SetActive(false);
        oilNum = Find<UILabel>("oil/cur");
        speedNum = Find<UILabel>("speed/cur");
        speedupNum = Find<UILabel>("speedup/cur");
        oilSli = Find<UISlider>("oil/curSlider");
        speedSli = Find<UISlider>("speed/curSlider");
        speedupSli = Find<UISlider>("speedup/curSlider");
        LabName = Find<UILabel>("name");
        LabLv = Find<UILabel>("name/LV");

        //add
        star = Find("star");
        goldNum = Find<UILabel>("add/gold/num");
        tiantianquanNum = Find<UILabel>("add/tiantianquan/num");
    }
    public void RefleshUI()
    {
        panel.SetActive(true);
        desc.SetActive(false);
        int id = GameData.globalData.curPlayerId;
        int lv = GameData.GetPlayerLevel(id);
        // A level of 0 or less means the player is not owned. Stats are then read at level 1, and
        // every clothes prop below counts as 0.
        int playerLv = lv <= 0 ? 1 : lv;
        int maxLv = ConfigPlayerLvDataMgr.GetMaxLv(id);
        int clothesId = GameData.GetPlayerClothes(id);
        int starTotal = ConfigPlayerLvDataMgr.GetMaxStar(id);
        int speedK = ConfigConstantDataMgr.GetInt("mainwindow_speed_k");

        ConfigPlayerData data = ConfigPlayerDataMgr.Get(id);
        ConfigPlayerLvData lvData = ConfigPlayerLvDataMgr.GetData(id, playerLv);
        ConfigPlayerLvData maxLvData = ConfigPlayerLvDataMgr.GetData(id, maxLv);
        ConfigChangeClothesData clothesData = ConfigChangeClothesDataMgr.Get(id, clothesId);
        // Oil, speed and speedup add to the matching level values. goldAdd and scoreAdd add to the
        // bonus labels, and skillAdd adds to the skill duration.
        int oil = (lv <= 0 ? 0 : clothesData.GetProps(ClothesProps.Props_Oil));
        int speedup = lv <= 0 ? 0 : clothesData.GetProps(ClothesProps.Props_SpeedUp);
        int speed = lv <= 0 ? 0 : clothesData.GetProps(ClothesProps.Props_MaxSpeed);
        int goldAdd = lv <= 0 ? 0 : clothesData.GetProps(ClothesProps.Props_GoldAdd);
        int scoreAdd = lv <= 0 ? 0 : clothesData.GetProps(ClothesProps.Props_ScoreAdd);
        int skillAdd = lv <= 0 ? 0 : clothesData.GetProps(ClothesProps.Props_SkillAdd);

        int maxOil = ConfigPlayerLvDataMgr.GetMaxOil();
        float maxGold = ConfigPlayerLvDataMgr.GetMaxGold();
        float maxScore = ConfigPlayerLvDataMgr.GetMaxScore();
        float maxSpeed = ConfigPlayerLvDataMgr.GetMaxSpeed();
        float maxMaxSpeed = ConfigPlayerLvDataMgr.GetMaxMaxSpeed();

        LabName.text = data.name;
        LabLv.text = string.Format(ConfigMultilingualDataMgr.Get(2).value, playerLv);
        // Stars beyond the player's maximum are hidden, and of those shown, the first lvData.star
        // use "lab-rolerating001" and the rest "lab-rolerating002". For example, with starTotal 5
        // and star 3, three use the first sprite and two the second.
        for (int i = 0; i < star.transform.childCount; i++)
        {
            star.transform.GetChild(i).gameObject.SetActive(i < starTotal);
            star.transform.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = i < lvData.star ? "lab-rolerating001" : "lab-rolerating002";
        }

        goldNum.text = string.Format("+{0}%", lvData.add_gold + goldAdd);
        tiantianquanNum.text = string.Format("+{0}%", lvData.add_point + scoreAdd);
        oilNum.text = string.Format("{0}", lvData.life + oil);
        // The displayed speed values are the level value plus the clothes bonus, multiplied by the
        // mainwindow_speed_k constant. The sliders use the unscaled sums.
        speedNum.text = string.Format("{0}", (lvData.max_speed + speed) * speedK);
        speedupNum.text = string.Format("{0}", (lvData.speed + speedup) * speedK);
        // Each slider divides the current value by the config maximum plus the same clothes bonus.
        // For example, life 80 with oil 20 over maxOil 100 gives 100/120, about 0.83. The 1.0f
        // makes the division floating point, since integer division would give 0 for any value
        // below the maximum.
        oilSli.value = (lvData.life + oil) * 1.0f / (maxOil + oil);
        speedSli.value = (lvData.max_speed + speed) * 1.0f / (maxMaxSpeed + speed);
        speedupSli.value = (lvData.speed + speedup) * 1.0f / (maxSpeed + speedup);

        // The skill entry shows only when a skill exists for this player id and level. Its text
        // turns literal backslash-n pairs into line breaks and fills the first buff's duration
        // plus skillAdd.
        ConfigSkillData skillData = ConfigSkillDataMgr.GetByJob_Lv(id, playerLv);
        skill.transform.Find("1").gameObject.SetActive(skillData != null);
        if (skillData != null)
        {
            ConfigBuffData probuffData = ConfigBuffDataMgr.Get(skillData.buffs == null ? 0 : skillData.buffs[0]);
            skill1.transform.Find("dec").gameObject.GetComponent<UILabel>().text = skillData.desc == null ? string.Empty : string.Format(skillData.desc.Replace("\\n", "\n"), probuffData == null ? 0 : probuffData.duration + skillAdd);
        }
    }

    /// <summary>
    /// Clicking the entry that already holds the visible bubble hides it. Any other click moves the
    /// bubble under the clicked entry at (120, 170) and fills it.
    /// </summary>
    private void OnTalentClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        if (go.transform.parent.Find("desc") != null && desc.activeSelf)
        {
            desc.SetActive(false);
        }
        else
        {

            desc.transform.SetParent(go.transform.parent);
            desc.transform.localPosition = new Vector3(120, 170, 0);
            desc.SetActive(true);
            int id = GameData.globalData.curPlayerId;
            List<ConfigTalentData> talentDataList = ConfigTalentDataMgr.GetByJob(id);
            // The entry's object name ("1" to "3") picks the talent, and the index is clamped into
            // the list. So entry 3 with only two talents shows the second one.
            int index = int.Parse(go.transform.parent.gameObject.name);
            ConfigTalentData data = talentDataList[Mathf.Clamp(index - 1, 0, talentDataList.Count - 1)];
            Logger.Debug(data.desc);
            desc.transform.Find("label").gameObject.GetComponent<UILabel>().text = data == null ? string.Empty : data.desc.Replace("\\n", "\n");
        }
    }

    private void OnSkillClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        if (go.transform.parent.Find("desc") != null && desc.activeSelf)
        {
            desc.SetActive(false);
        }
        else
        {
            desc.transform.SetParent(go.transform.parent);
            desc.transform.localPosition = new Vector3(120, 170, 0);
            desc.SetActive(true);
            int id = GameData.globalData.curPlayerId;
            int lv = GameData.GetPlayerLevel(id);
            int playerLv = lv <= 0 ? 1 : lv;
            ConfigSkillData skillData = ConfigSkillDataMgr.GetByJob_Lv(id, playerLv);
            ConfigBuffData probuffData = ConfigBuffDataMgr.Get(skillData.buffs == null ? 0 : skillData.buffs[0]);
            // Here the buff duration is filled without skillAdd, unlike the skill line built in
            // RefleshUI.
            desc.transform.Find("label").gameObject.GetComponent<UILabel>().text = skillData.desc == null ? string.Empty : string.Format(skillData.desc.Replace("\\n", "\n"), probuffData == null ? 0 : probuffData.duration);
        }

    }
    /// <summary>
    /// Show(true) jumps to endPos and moves to startPos; Show(false) does the reverse, each over
    /// 0.5 seconds. Each call snaps to its own start point first, even if an earlier move is still
    /// running.
    /// </summary>
    public void Show(bool show)
    {
        if (show)
        {
            panel.transform.localPosition = endPos;
            panel.transform.DOLocalMove(startPos, 0.5f);
        }
        else
        {
            panel.transform.localPosition = startPos;
            panel.transform.DOLocalMove(endPos, 0.5f);
        }
    }
}
