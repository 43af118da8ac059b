/// <summary>
/// Label whose source text may carry item pictures, written into it by ReplaceItemId as
/// "[pic=icon]". Nothing is drawn here, so the label shows the source text, markup included.
/// </summary>
public class TextPicture_UILabel : UILabel
{
    public string srcText
    {
        set { text = value; }
    }

    /// <summary>
    /// Sets text to the picture of the item's icon; an unknown item leaves text as it was.
    /// </summary>
    public static void ReplaceItemId(int itemId, ref string text)
    {
        ConfigItemData item = ConfigItemDataMgr.Get(itemId);
        if (item != null)
        {
            text = "[pic=" + item.icon + "]";
        }
    }
}
