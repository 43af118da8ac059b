using UnityEngine;

/// <summary>
/// The rainbow bonus stage: a short track laid from the origin. Running off its end finishes the
/// stage, which is what sends the player back to the terrain.
/// </summary>
public class RainbowController : SceneController
{
    public static RainbowController Instance;

    public override Types type => Types.Rainbow;

    public override bool isShow
    {
        set
        {
            if (!value)
            {
                ClearStage();
            }
            base.isShow = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    protected override void Update()
    {
        base.Update();
        if (UpdateStage())
        {
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().transmit = IKupaoMode.TransmitTypes.None;
        }
    }
}
