/*
 * Stores one shop stamina count under the key Player_ShopDataFlag; assigning Shop_Tili_Num saves
 * the object through DataMgr.SetData at once.
 */
using UnityEngine;

public class ShopData : DataClassBase.Data
{
	private int shop_tili_num = 0;
	public ShopData(){}

	public int Shop_Tili_Num
	{
		get { return shop_tili_num; }
		set { shop_tili_num = value; Save(); }
	}

	public override string Key()
	{
		return "Player_ShopDataFlag";
	}

	public void Save()
	{
		DataMgr.SetData<ShopData>(this);
	}
}
