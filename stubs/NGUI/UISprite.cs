// Stand-in for NGUI's UISprite and UISpriteData (the real NGUI is not available here): the name
// of the atlas sprite shown. There is no atlas, so a sprite's data has no padding.
public class UISprite : UIBasicSprite
{
    public string spriteName = "";

    public UISpriteData GetAtlasSprite()
    {
        return new UISpriteData();
    }
}

public class UISpriteData
{
    public int paddingLeft;
    public int paddingRight;
}
