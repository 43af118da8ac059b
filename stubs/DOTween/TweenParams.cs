// Stand-in for DOTween's TweenParams (the real DOTween is not available here): settings (here an
// OnComplete callback) given to a tween with SetAs.
namespace DG.Tweening
{
    public class TweenParams
    {
        internal TweenCallback onComplete;

        public TweenParams OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }
}
