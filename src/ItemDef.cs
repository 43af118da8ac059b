/// <summary>
/// Defines item categories and subcategories and applies items to the player. Subtype numbers
/// repeat across groups, so lookups pass the Types value alongside the subtype. Use, when
/// checkDeduct is set, refuses if the stored count is zero or less and otherwise removes one; then,
/// when addBuff is set, it adds each of the item's buffs to the player and returns true. The other
/// overloads look the item config up by id or by type pair first. RoleTypeToId maps Role1 to Role7
/// onto 10001 to 10007 and anything else to 0.
/// </summary>
public class ItemDef {
	public enum Types {
		InitProp = 1,
		SceneProp = 2,
		Obstacle = 3,
		Trigger = 4,
		Debris = 5,
		Assets = 6,
		VipCards = 7,
	}
	
	public enum SubTypes {
		DoubleScore = 1,
		HpExtra = 2,
		EnergyFill = 3,
		Magnet = 4,
		Propeller = 5,
		Shield = 6,
		Magnifier = 7,
		OilBox = 8,
		MagicLamp = 9,
		SkillDrug = 10,
		GoldCoin = 11,
		GoldCoinBig = 12,
		Donut = 13,
		DonutBig = 14,

		Treasure01 = 22,
		Treasure02 = 23,

		Role1 = 31,
		Role2 = 32,
		Role3 = 33,
		Role4 = 34,
		Role5 = 35,
		Role6 = 36,
		Role7 = 37,

		Speedup = 1,
		BossPortal = 2,
		RewardPortal = 3,
		BossAttack = 4,
		SkyboxSwitch = 5,
		QTEStart = 6,
		JumpPad01 = 7,

		RoleDebris = 1,
		
	}

	public static bool Use(ConfigItemData cid, bool checkDeduct = true, bool addBuff = true) {
		if (checkDeduct) {
			if (GameData.GetItemNum(cid.id) <= 0) {
				return false;
			}
			GameData.AddItem(cid.id, -1);
		}
		if (addBuff) {
			
			for (var i = 0; i < cid.buffs.Length; ++i) {
				
				Player.Instance.AddBuff(cid.buffs[i]);
			}
		}
		return true;
	}

	public static bool Use(int itemId, bool checkDeduct = true, bool addBuff = true) {
		return Use(ConfigItemDataMgr.Get(itemId), checkDeduct, addBuff);
	}

	public static bool Use(Types type, SubTypes subType, bool checkDeduct = true, bool addBuff = true) {
		return Use(ConfigItemDataMgr.Get(type, subType), checkDeduct, addBuff);
	}

	public static int RoleTypeToId(SubTypes subType) {
		if (subType < SubTypes.Role1 || subType > SubTypes.Role7) {
			return 0;
		}
		switch (subType) {
		case SubTypes.Role1:
			return 10001;
		case SubTypes.Role2:
			return 10002;
		case SubTypes.Role3:
			return 10003;
		case SubTypes.Role4:
			return 10004;
		case SubTypes.Role5:
			return 10005;
		case SubTypes.Role6:
			return 10006;
		case SubTypes.Role7:
			return 10007;
		}
		return 0;
	}
}
