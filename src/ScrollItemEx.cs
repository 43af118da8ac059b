/// <summary>
/// One row of a ScrollViewEx: the widget at the root of the row's object.
/// </summary>
public class ScrollItemEx
{
    public UIWidget widget;
}
