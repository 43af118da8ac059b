/*
 * Runs the intro before a run: it loads the active role's model, lets the player reach a target
 * point, then hands control to the prepare countdown window and removes itself. Awake starts the
 * asynchronous character load, and its callback calls Init to close the loading screen and aim the
 * camera at transTarget. Update drives the boss path and, once the player passes the target, opens
 * HUDPrepareWindow with CountDownCB as its callback. CountDownCB applies any perfect-start buff
 * earned from the time left, re-enables the player and starts Job, which notifies the mode and
 * destroys this object four seconds later.
 */
using System.Collections;
using UnityEngine;

public class AppearTitles : MonoBehaviour {
    /// <summary>
    /// Number of character loads that must finish before Init runs; m_asyncRef counts completed
    /// loads against it.
    /// </summary>
    const int RoleMax = 1;
    
    public Transform transTerrain;
    public Transform transRoleNodes;
    public Transform transTarget;
    
    Transform m_playerObject;
    Transform m_bossObject;
    Transform m_yeyeObject;

    int m_asyncRef;

    private BezierAnimator m_bossPather = new BezierAnimator();

	// Use this for initialization
	void Awake() {
        Vector3 startPos = new Vector3(0f,5f, 20f);
        Vector3 endPos = new Vector3(0f, 30f, 250f);
        Vector3 spdPos = new Vector3(0f, 5f, 100f);
        // Both middle control points are the same point (0,5,100), so the path bends toward it on
        // its way from start to end.
        m_bossPather.SetParms(startPos, spdPos, spdPos, endPos, 7.5f);

        KupaoModeInfinite mode = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
        int roleId = mode.activeRoleId; 
        ConfigPlayerData cpd = ConfigPlayerDataMgr.Get(roleId);
        // The player object exists only after this callback fires, which is why Update returns
        // early until m_playerObject is set.
        Singleton<AssetMgr>.Instance.LoadCharacter(cpd.model, delegate(GameObject prefab) {
            m_playerObject = Utils.Instantiate(prefab, transRoleNodes).transform;
            Player player = m_playerObject.GetComponent<Player>();
            player.baseId = roleId;
            player.cachedTr.localPosition = new Vector3(0f, 0f, 95f);
            player.Init();
			
            // Init runs only after RoleMax loads complete; with RoleMax 1 the first callback
            // triggers it.
            if (++m_asyncRef >= RoleMax) {
                Init();
            }

        }, false);
    }

    private void Init() {
        LoadingWindow.Instance.Close();
        CameraController.Instance.target = transTarget;
        CameraController.Instance.ChangeState("Appear", false);

        TerrainCurved.Instance.SetOffset(new[] { new Vector4(3.5f, -5, 0, 0) });
    }

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update () {
        if (m_playerObject == null) {
            return;
        }

        m_bossPather.Update();

        // The parent check makes the handover happen once: after reparenting to the Roles layer,
        // the second condition fails on later frames.
        if (m_playerObject.position.z >= transTarget.position.z 
            && m_playerObject.parent != LayerDefine.Instance.Roles) {
            m_playerObject.parent = LayerDefine.Instance.Roles;
            CameraController.Instance.target = m_playerObject;
            Player.Instance.speed = 0;
            Player.Instance.enabled = false;
            SingletonWindow<HUDPrepareWindow>.Instance.Open();
            // The window reports the seconds left when the player presses, and CountDownCB turns
            // that into a buff or none.
            SingletonWindow<HUDPrepareWindow>.Instance.action = CountDownCB;
        }
    }

    IEnumerator Job() {
        yield return new WaitForSeconds(1f);

        Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().OnEndAppearTitles();

        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }

    void CountDownCB(float value) {
        Logger.Debug("--------------------  " + value);
        // Infinite mode selects row group 2 of the perfect-start table, otherwise group 1; a null
        // row or zero buff means no perfect start.
        int mode = Module<KupaoModeMgr>.Instance.infiniteMode ? 2 : 1;
        ConfigPerfectStartData prefectStartData = ConfigPerfectStartDataMgr.Get(mode, value);
        if (prefectStartData != null && prefectStartData.buff != 0) {
            Singleton<KupaoData>.Instance.perfectStartTimes = 1;
            Player.Instance.AddBuff(prefectStartData.buff);

            SoundManager.PlayAudio("sys_perfect_start");

            Singleton<AssetMgr>.Instance.LoadEffect("ui_wanmeiqidong_effect001", delegate(GameObject prefab) {
                GameObject egg1 = Singleton<CachePools>.Instance.Alloc(prefab, Utils.Find("GUI/AnchorCenter").transform);
                egg1.transform.localPosition = Vector3.zero;
                egg1.transform.rotation = Quaternion.identity;
                egg1.transform.localScale = Vector3.one;
                StartCoroutine(Eff(egg1));
            }, false);

            Singleton<AssetMgr>.Instance.LoadEffect("role_sudux1_effect01", delegate(GameObject prefab) {
                GameObject egg = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects2);
                egg.transform.localPosition = Vector3.zero;
                egg.transform.rotation = Quaternion.identity;
                egg.transform.localScale = Vector3.one;
                // Started on the player rather than this object because Job destroys this object
                // after four seconds, which would stop its coroutines before a longer buff
                // duration ends and the effect is freed.
                Player.Instance.StartCoroutine(BuffEff(egg, ConfigBuffDataMgr.Get(prefectStartData.buff).duration));
            }, false);
        }
        else {
            Singleton<KupaoData>.Instance.perfectStartTimes = 0;
        }
        
        Player.Instance.enabled = true;
        CameraController.Instance.ChangeState("Normal", false);

        SingletonWindow<HUDPrepareWindow>.Instance.CloseWithAnimation();
        // Job waits one second before telling the mode the intro ended, then three more before
        // destroying this object, so the one-second Eff coroutine finishes first.
        StartCoroutine(Job());
    }

    IEnumerator Eff(GameObject eff) {
        yield return new WaitForSeconds(1f);
        Singleton<CachePools>.Instance.Free(eff);
    }

    IEnumerator BuffEff(GameObject eff, float time) {
        yield return new WaitForSeconds(time);
        Singleton<CachePools>.Instance.Free(eff);
    }
}
