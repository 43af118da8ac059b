/*
 * Plain record of a gift bag's id, open timestamp, open count and purchase count; the constructor
 * assigns its four arguments in that order.
 */
using UnityEngine;
using CodeTitans.JSon;

public class GiftBagData
{
    public string giftBagId;
    public int open_timestamp;//ms
    public int open_times;
    public int buy_num;

    public GiftBagData()
    {
    }

    public GiftBagData(string giftId, int timestamp, int times, int num)
    {
        giftBagId = giftId;
        open_timestamp = timestamp;
        open_times = times;
        buy_num = num;
    }
}
