/*
 * Plain record of a purchase id, the time of purchase and the number bought, all set together by
 * the three-argument constructor.
 */
using UnityEngine;
using CodeTitans.JSon;

public class PurchaseData
{
    public int purchase_id;
    public int buy_timestamp;//ms
    public int buy_num;

    public PurchaseData()
    {
    }

    public PurchaseData(int id, int timestamp, int num)
    {
        purchase_id = id;
        buy_timestamp = timestamp;
        buy_num = num;
    }
}
