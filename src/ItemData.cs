/*
 * Plain pair of an item id and its count, with a parameterless constructor.
 */
using UnityEngine;

public class ItemData
{
    public int id;
    public int num;
    public ItemData() 
    {
    }

    public ItemData(int _id, int _num)
    {
        id = _id;
        num = _num;
    }
}
