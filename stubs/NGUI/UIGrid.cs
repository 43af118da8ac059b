// Stand-in for NGUI's UIGrid (the real NGUI is not available here): lays all its children out in
// one row of 200-wide cells on its first frame and whenever it is enabled again, then disables
// itself.
public class UIGrid : UIWidgetContainer
{
    protected virtual void Update()
    {
        LayOutInRow(false, child => 200f);
        enabled = false;
    }
}
