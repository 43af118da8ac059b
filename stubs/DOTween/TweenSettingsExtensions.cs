// Stand-in for DOTween's TweenSettingsExtensions (the real DOTween is not available here): the
// chained settings src uses on a tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static Tweener OnComplete(this Tweener t, TweenCallback action)
        {
            t.onComplete = action;
            return t;
        }

        public static Tweener SetEase(this Tweener t, Ease ease)
        {
            t.ease = ease;
            return t;
        }

        public static Tweener SetAs(this Tweener t, TweenParams tweenParams)
        {
            t.onComplete = tweenParams.onComplete;
            return t;
        }
    }
}
