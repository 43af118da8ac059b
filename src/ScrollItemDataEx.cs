/// <summary>
/// Data of one ScrollViewEx row; lists derive their row data from it.
/// </summary>
public class ScrollItemDataEx
{
}
