/*
 * Holds one run's player stats in a singleton. It keeps a PlayerInfo record per character id (hp,
 * energy, score, coins, treasure, distance), an item inventory keyed by id, buff, item and two
 * combo parameter blocks, and counters for jumps, rolls, revives and the like. PlayerInfo.AddScore
 * and AddCoins read the singleton's totalScoreRatio and totalCoinsRatio, which mix the current
 * Player.Instance level and clothes bonuses with buffParms, so the same gain can yield different
 * amounts depending on who is playing. The GetTotal methods sum across every PlayerInfo entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 数据文件
/// 实现玩家的资源管理
/// level: 等级
/// hp: 血量
/// hpMax: 血量上限
/// energy: 能量
/// score: 分数
/// distance: 距离
/// </summary>
public class KupaoData : Singleton<KupaoData>
{
    /// <summary>
    /// Per-character run totals. hpMax comes from the level config at construction, while hp starts
    /// at 0 and only changes through AddHp.
    /// </summary>
    public class PlayerInfo
    {
        public int id;
        public int level;
        public float hp;
        /// <summary>
        /// Extra hp that absorbs damage before hp does; within this class, only AddHp changes it,
        /// and it only lowers it.
        /// </summary>
        public float hpEx;
        public float hpMax;
        public float energy;
        public float score;
        public float coins;
        public int treasure;
        public float distance;

        public PlayerInfo(int _id, int _level)
        {
            this.id = _id;
            this.level = _level;
            hpMax = ConfigPlayerLvDataMgr.GetData(_id, _level).life;
        }

        public bool energyFull { get { return energy >= ENERGY_MAX; } }
        /// <summary>
        /// A fraction from 0 to 1 as long as energy changes only through AddEnergy, which clamps it
        /// to 0..ENERGY_MAX.
        /// </summary>
        public float energyPercent { get { return energy / ENERGY_MAX; } }

        /// <summary>
        /// Damage drains hpEx first, and any overflow spills into hp. For example, hpEx 10, hp 50
        /// and val -15 give hpEx -5, so hp becomes 45 and hpEx 0. Healing, or damage when hpEx is
        /// 0, goes straight to hp. The result is clamped to 0..hpMax.
        /// </summary>
        public float AddHp(float val)
        {
            if (val < 0 && hpEx > 0)
            {
                hpEx += val;
                if (hpEx < 0)
                {
                    hp += hpEx;
                    hpEx = 0;
                }
            }
            else
            {
                hp += val;
            }
            hp = Mathf.Max(Mathf.Min(hp, hpMax), 0);
            return hp;
        }
        public float AddEnergy(float val)
        {
            energy += val;
            energy = Mathf.Max(Mathf.Min(energy, ENERGY_MAX), 0);
            return energy;
        }
        public float AddScore(float val)
        {
            // With totalScoreRatio 0.15, adding 100 raises score by 115.
            this.score += val * (1f + Singleton<KupaoData>.Instance.totalScoreRatio);
            return this.score;
        }
        public float AddCoins(float val)
        {
            // With totalCoinsRatio 0.2, adding 50 raises coins by 60.
            this.coins += val * (1f + Singleton<KupaoData>.Instance.totalCoinsRatio);
            return this.coins;
        }
        public int AddTreasure(int val)
        {
            this.treasure += val;
            return this.treasure;
        }
        public float AddDistance(float val)
        {
            this.distance += val;
            return this.distance;
        }
    }

    /// <summary>
    /// scoreAdd and coinsAdd are percentage points and scoreRatio is a multiplier, matching how
    /// totalScoreRatio and totalCoinsRatio use them.
    /// </summary>
    public class BuffParms
    {
        public float speedAdd = 0f;
        public float skillTimeAdd = 0f;
        public float overCoins = 0f;
        public float scoreAdd = 0f;
        public float coinsAdd = 0f;
        public float scoreRatio = 1f;
        public float coinsRatio = 1f;
        public float hpRatio = 1f;
    }
    public class ItemParms
    {
        /// <summary>
        /// Starts equal to RAINBOW_RND_MIN.
        /// </summary>
        public int rainbowRnd = 20;
    }
    /// <summary>
    /// A count and a time that are cleared together; Reset replaces both instances with fresh ones.
    /// </summary>
    public class ComboParms
    {
        public int val = 0;
        public float time = 0;

        public void Clear()
        {
            val = 0;
            time = 0;
        }
    }

    public const float ENERGY_MAX = 100f;
    public const int RAINBOW_RND_MIN = 20;

    float m_gameSeconds = 0f;
    List<ItemData> m_itemDatas = new List<ItemData>();
    List<PlayerInfo> m_playerInfos = new List<PlayerInfo>();
    BuffParms m_buffParms = new BuffParms();
    ItemParms m_itemParms = new ItemParms();
    ComboParms m_comboParms1 = new ComboParms();
    ComboParms m_comboParms2 = new ComboParms();

    int m_numJumps = 0;
    int m_numRolls = 0;
    int m_numOvers = 0;
    int m_numKnocks = 0;
    int m_numLeftPress = 0;
    int m_numRightPress = 0;
    int m_perfectStartTimes = 0;
    int m_numQTEs = 0;

    float m_firstHitDistance = 0f;  //第一撞时距离
    bool m_reviveOnce = false;      //是否已经复活
    int m_numRevives = 0;    //复活次数（数据统计类）
    //数据统计
    public float gameSeconds { get { return m_gameSeconds; } }
    public List<ItemData> itemDatas { get { return m_itemDatas; } }
    //Parms
    public BuffParms buffParms { get { return m_buffParms; } }
    public ItemParms itemParms { get { return m_itemParms; } }
    public ComboParms comboParms1 { get { return m_comboParms1; } }
    public ComboParms comboParms2 { get { return m_comboParms2; } }

    public int numJumps { get { return m_numJumps; } set { m_numJumps = value; } }
    public int numRolls { get { return m_numRolls; } set { m_numRolls = value; } }
    public int numOvers { get { return m_numOvers; } set { m_numOvers = value; } }
    public int numKnocks { get { return m_numKnocks; } set { m_numKnocks = value; } }
    public int perfectStartTimes { get { return m_perfectStartTimes; } set { m_perfectStartTimes = value; } }
    public int numLeftPress { get { return m_numLeftPress; } set { m_numLeftPress = value; } }
    public int numRightPress { get { return m_numRightPress; } set { m_numRightPress = value; } }
    public int numQTEs { get { return m_numQTEs; } set { m_numQTEs = value; } }
    public float firstHitDistance { get { return m_firstHitDistance; } set { m_firstHitDistance = value; } }
    public bool reviveOnce { get { return m_reviveOnce; } set { m_reviveOnce = value; } }
    public int numRevives { get { return m_numRevives; } set { m_numRevives = value; } }

    /// <summary>
    /// Adds up percentage points and returns them as a fraction. Player level 10, clothes 5,
    /// scoreAdd 0 and scoreRatio 1 give 15 × 0.01 = 0.15.
    /// </summary>
    public float totalScoreRatio
    {
        get
        {
            float val = 0f;
            if (Player.Instance != null)
            {
                val = Player.Instance.lvData.add_point;
                if (Player.Instance.clothesData.HasProps(ClothesProps.Props_ScoreAdd))
                {
                    val += Player.Instance.clothesData.GetProps(ClothesProps.Props_ScoreAdd);
                }
            }
            val += m_buffParms.scoreAdd;
            val *= 0.01f;
            // scoreRatio starts at 1 and scales the whole score multiplier. totalCoinsRatio
            // has no matching term.
            val = (1f + val) * m_buffParms.scoreRatio - 1f;
            return val;
        }
    }
    /// <summary>
    /// Same percentage sum as the score ratio, using add_gold, the gold clothes prop and coinsAdd
    /// but no multiplier. For example, add_gold 10 and coinsAdd 5 give 0.15; with no
    /// Player.Instance only coinsAdd counts.
    /// </summary>
    public float totalCoinsRatio
    {
        get
        {
            float val = 0f;
            if (Player.Instance != null)
            {
                val = Player.Instance.lvData.add_gold;
                if (Player.Instance.clothesData.HasProps(ClothesProps.Props_GoldAdd))
                {
                    val += Player.Instance.clothesData.GetProps(ClothesProps.Props_GoldAdd);
                }
            }
            val += m_buffParms.coinsAdd;
            val *= 0.01f;
            return val;
        }
    }

    public KupaoData()
    {
    }

    public void AddGameSeconds(float time)
    {
        m_gameSeconds += time;
    }

    /// <summary>
    /// The first use of an id creates an entry with count 0, and num is then added to it.
    /// </summary>
    public void AddItems(int itemId, int num)
    {
        var foundData = FindItem(itemId);
        if (foundData == null)
        {
            foundData = new ItemData(itemId, 0);
            m_itemDatas.Add(foundData);
        }
        foundData.num += num;
    }
    public bool HasItems(int itemId, int num)
    {
        var foundData = FindItem(itemId);
        // An id that was never added reports false, even when num is 0.
        if (foundData == null) { return false; }
        return foundData.num >= num;
    }
    public ItemData FindItem(int itemId)
    {
        for (int i = 0; i < m_itemDatas.Count; i++)
        {
            if (m_itemDatas[i].id == itemId)
            {
                return m_itemDatas[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Only the first entry with this id is changed. It is dropped once its count reaches 0 or
    /// less, and an unknown id is ignored. Breaking right after RemoveAt keeps the loop from
    /// reading a shifted index.
    /// </summary>
    public void RemoveItems(int itemId, int num)
    {
        for (int i = 0; i < m_itemDatas.Count; i++)
        {
            if (m_itemDatas[i].id == itemId)
            {
                m_itemDatas[i].num -= num;
                if (m_itemDatas[i].num <= 0)
                {
                    m_itemDatas.RemoveAt(i);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Returns the existing record for baseId if there is one. Otherwise it builds a record at the
    /// saved level from GameData, or at the config's max level when no saved player exists. The new
    /// record is keyed by playerData.id, and later FindPlayer calls must match that id.
    /// </summary>
    public PlayerInfo AddPlayer(int baseId)
    {
        PlayerInfo playerInfo = FindPlayer(baseId);
        if (playerInfo != null)
        {
            return playerInfo;
        }
        var playerData = GameData.FindPlayer(baseId);
        if (playerData != null)
        {
            playerInfo = new PlayerInfo(playerData.id, playerData.level);
        }
        else
        {
            playerInfo = new PlayerInfo(baseId, ConfigPlayerLvDataMgr.GetMaxLv(baseId));
        }
        m_playerInfos.Add(playerInfo);
        return playerInfo;
    }
    public PlayerInfo FindPlayer(int baseId)
    {
        for (int i = 0; i < m_playerInfos.Count; i++)
        {
            if (m_playerInfos[i].id == baseId)
            {
                return m_playerInfos[i];
            }
        }
        return null;
    }

    //新增加--重置游戏数据
    public void Reset()
    {
        // Fresh BuffParms, ItemParms and ComboParms objects replace the old ones, so callers must
        // read buffParms and the combo properties again after Reset rather than keep older
        // references.
        m_gameSeconds = 0f;
        m_itemDatas.Clear();
        m_playerInfos.Clear();
        m_buffParms = new BuffParms();
        m_itemParms = new ItemParms();
        m_comboParms1 = new ComboParms();
        m_comboParms2 = new ComboParms();

        m_numJumps = 0;
        m_numRolls = 0;
        m_numOvers = 0;
        m_numKnocks = 0;
        m_numLeftPress = 0;
        m_numRightPress = 0;
        m_perfectStartTimes = 0;
        m_numQTEs = 0;

        m_firstHitDistance = 0f;
        m_reviveOnce = false;
        m_numRevives = 0;
    }

    /// <summary>
    /// Adds each player's distance to their score, then truncates toward zero. For example,
    /// distance 120.7 and score 300.6 give 421.
    /// </summary>
    public int GetTotalScore(bool hasRatio = true)
    {
        float total = 0f;
        for (int i = 0; i < m_playerInfos.Count; i++)
        {
            total += m_playerInfos[i].distance + m_playerInfos[i].score;
        }
        return (int)total;
    }
    /// <summary>
    /// The summed coins are truncated, so 10.9 becomes 10.
    /// </summary>
    public int GetTotalCoins(bool hasRatio = true)
    {
        float total = 0f;
        for (int i = 0; i < m_playerInfos.Count; i++)
        {
            total += m_playerInfos[i].coins;
        }
        return (int)total;
    }
    public float GetTotalDistance()
    {
        float total = 0f;
        for (int i = 0; i < m_playerInfos.Count; i++)
        {
            total += m_playerInfos[i].distance;
        }
        return total;
    }
    public int GetTotalTreasure()
    {
        int total = 0;
        for (int i = 0; i < m_playerInfos.Count; i++)
        {
            total += m_playerInfos[i].treasure;
        }
        return total;
    }
}
