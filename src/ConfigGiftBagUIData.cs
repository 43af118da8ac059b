/*
 * Holds one gift-bag display row as plain public fields, with no parsing or lookup logic of its
 * own.
 */
using UnityEngine;

public class ConfigGiftBagUIData : ConfigBase
{
    public int id;
    public int content_type;
    public int purchase_id;
    public int[] item;
    public string price;
    public string gift_name;
    public int cost_type;
    public int mainwindow_show;
    public int show_power;
    public int mainwindow_show_order;
    public string ico;
}
