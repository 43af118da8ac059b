// Stand-in for NGUI's TweenAlpha (the real NGUI is not available here): a UITweener timing a fade.
public class TweenAlpha : UITweener
{
}
