// Stand-in for NGUI's UISprite and UISpriteData (the real NGUI is not available here): the name
// of the atlas sprite shown. There is no atlas, so a sprite's data has no padding.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] protected string mSpriteName = "";

    private UISpriteData m_data;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public UISpriteData GetAtlasSprite()
    {
        if (m_data == null)
        {
            m_data = new UISpriteData();
        }
        return m_data;
    }
}

public class UISpriteData
{
    public int paddingLeft;
    public int paddingRight;
}
