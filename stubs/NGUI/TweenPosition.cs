// Stand-in for NGUI's TweenPosition (the real NGUI is not available here): a UITweener timing a
// slide.
public class TweenPosition : UITweener
{
}
