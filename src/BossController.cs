using UnityEngine;

/// <summary>
/// The boss stage: a track laid from the origin with the boss kept a set space from the player.
/// Each boss-attack trigger costs the boss one of its lives; the stage finishes when the boss has
/// none left or the player runs off the end of the track.
/// </summary>
public class BossController : SceneController
{
    public static BossController Instance;

    private const int Lives = 3;

    public Transform boss;
    public float space = 30f;

    private int m_lives = Lives;

    public override Types type => Types.Boss;

    public override bool isShow
    {
        set
        {
            if (!value)
            {
                ClearStage();
            }
            m_lives = Lives;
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

    public void SetSpace(float value)
    {
        space = value;
    }

    public void SetBossAttack()
    {
        if (m_lives <= 0)
        {
            return;
        }
        m_lives--;
        Logger.Debug("Boss attacked, {0} lives left", m_lives);
    }

    protected override void Update()
    {
        base.Update();
        if (Player.Instance == null)
        {
            return;
        }
        boss.position = new Vector3(0f, 0f, Player.Instance.cachedTr.position.z + space);
        if (UpdateStage() || m_lives <= 0)
        {
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().transmit = IKupaoMode.TransmitTypes.None;
        }
    }
}
