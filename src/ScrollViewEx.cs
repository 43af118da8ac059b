using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List on a scroll panel. Init lays out one row per data entry, each a copy of itemPrefab placed
/// under this object one row height (the prefab widget's height) below the last, and hands every
/// row to the callback. Rows are kept and reused by the next Init; extra rows are hidden.
/// </summary>
public class ScrollViewEx : MonoBehaviour
{
    public GameObject itemPrefab;
    public UIScrollView scrollView;
    // Row scrolled to the top of the view by Init.
    public int initItemIndex;

    private List<GameObject> m_rows = new List<GameObject>();

    public List<ScrollItemEx> itemsList { get; } = new List<ScrollItemEx>();

    public void Init(List<ScrollItemDataEx> datas, Action<ScrollItemEx, ScrollItemDataEx> onInitItem)
    {
        float rowHeight = itemPrefab.GetComponent<UIWidget>().height;

        itemsList.Clear();
        for (int i = 0; i < datas.Count; i++)
        {
            if (i >= m_rows.Count)
            {
                GameObject go = Utils.Instantiate(itemPrefab, transform);
                go.name = "Item" + i;
                m_rows.Add(go);
            }
            GameObject row = m_rows[i];
            row.SetActive(true);
            row.transform.localPosition = new Vector3(0f, -i * rowHeight, 0f);

            ScrollItemEx item = new ScrollItemEx();
            item.widget = row.GetComponent<UIWidget>();
            itemsList.Add(item);
            onInitItem(item, datas[i]);
        }
        for (int i = datas.Count; i < m_rows.Count; i++)
        {
            m_rows[i].SetActive(false);
        }

        // Scrolling moves the panel up and its clip offset down by the same amount, as NGUI does.
        float offset = initItemIndex * rowHeight;
        transform.localPosition = transform.localPosition + new Vector3(0f, offset, 0f);
        UIPanel panel = GetComponent<UIPanel>();
        panel.clipOffset = new Vector2(panel.clipOffset.x, panel.clipOffset.y - offset);
    }
}
