/*
 * Controls a showcase character built from two Animators: the root one runs In, Out, Out2 and
 * Stay, and the first child's runs Run, Born and the idles. PlayIn, PlayOut and PlayOut2 clear the
 * current idle, and inEnd or ChanteState starts the idle cycle. In the Idle state, Update swaps to
 * a new idle each time the current one passes its end. Each switch shows the matching idle effect
 * set. outEnd hands over to nextCityPlayer and hides this one, and ShowChangeClothesEff shows a
 * one-second effect for a player id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
public class CityPlayer : MonoBehaviour
{	public static readonly string Born = "Base Layer.born";
	public static readonly string Idle = "Base Layer.idle";
	public static readonly string Run = "Base Layer.run";
	public static readonly string In = "Base Layer.in";
	public static readonly string Out = "Base Layer.out";
	public static readonly string Out2 = "Base Layer.out2";
	public static readonly string Stay = "Base Layer.stay";
    /// <summary>
    /// Index 0 is the base idle; indexes 1 to 3 are the special idles chosen at random.
    /// </summary>
    private List<string> idles = new List<string>();
	private Animator animator;
	private Animator _animator;
    /// <summary>
    /// Child-animator state being watched for completion; empty means no idle cycle runs.
    /// </summary>
    private string idle = string.Empty;
    public CityPlayer nextCityPlayer;
    public GameObject shadow;
    /// <summary>
    /// When true, the next idle choice is a special idle instead of the base one.
    /// </summary>
    private bool isStart = false;
    public List<GameObject> idle01_effects = new List<GameObject>();
    public List<GameObject> idle02_effects = new List<GameObject>();
    public List<GameObject> other_effects = new List<GameObject>();
    public List<GameObject> skin_meshs = new List<GameObject>();
    public Animation idle02_animation = new Animation();
    PlayerFaceAnimation _faceAnim;
    // 主角换装特效
    private static string[] changeClothesEffs = 
	{"role_huanzhuangspe_effect01",
	"role_huanzhuangbun_effect01",
	"role_huanzhuangfar_effect01",
	"role_huanzhuangger_effect01",
	"role_huanzhuangpt_effect01"};


    private GameObject changeClothesEff;

    public enum State
    {
        Idle,
        Wujing
    }
    private State m_state = State.Idle;

    private string wujingIdle = "Base Layer.idle";

	void Awake()
	{
		animator = this.gameObject.GetComponent<Animator>();
		// Expects the character's animator on the first child; the root and child animators are
		// driven together.
		_animator = this.gameObject.transform.GetChild(0).gameObject.GetComponent<Animator>();
		_faceAnim = GetComponentInChildren<PlayerFaceAnimation>();
		if (_faceAnim == null)
		{
			Logger.Error("can't find PlayerFaceAnimation component!");
		}
        idles.Add(Idle);
        idles.Add("Base Layer.idle_001");
        idles.Add("Base Layer.idle_002");
        idles.Add("Base Layer.idle_003");
	}

    /// <summary>
    /// A state counts as finished only when it is the current state and normalizedTime exceeds 1.
    /// This means a clip that never reaches its end never triggers a switch.
    /// </summary>
    void Update()
    {
        if (State.Idle == m_state)
        {
            if (!idle.Equals(string.Empty) && IsPlayFinished(idle))
            {
                ChangeOtherIdle();
            }
        }
        else if (State.Wujing == m_state)
        {
            if (!idle.Equals(string.Empty) && IsPlayFinished(idle))
            {
                ChangeOtherWujingIdle();
            }
        }
    }

    /// <summary>
    /// Arms the idle cycle after an entrance. ChangeOtherIdle then sees isStart and picks a fresh
    /// special idle, clearing the flag. It also marks the main window's player as loaded.
    /// </summary>
    void inEnd()
    {
		isStart = true;
        idle = idles[Random.Range(1, idles.Count)];
        m_state = State.Idle;
		ChangeOtherIdle();
        if (SingletonWindow<MainWindow>.Instance != null)
        {
            SingletonWindow<MainWindow>.Instance.player.LoadDone = true;
        }
    }
    /// <summary>
    /// The next character is placed at local x 999 before its In animation starts, and this one is
    /// deactivated.
    /// </summary>
    void outEnd()
    {
        if (nextCityPlayer != null)
        {
            nextCityPlayer.gameObject.SetActive(true);
			nextCityPlayer.transform.localPosition = new Vector3(999,0,0);
            nextCityPlayer.GetComponent<CityPlayer>().PlayIn();
        }
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Clearing idle stops Update from switching idles until inEnd runs. The skin index is the
    /// clothes id minus 1, so clothes id 1 shows skin 0.
    /// </summary>
    public void PlayIn()
    {
        animator.Play(CityPlayer.In,0,0f);
        _animator.Play(CityPlayer.Run, 0, 0f);
        HideAllEffect();
        idle = string.Empty;

        Transform eff = transform.Find("role_huluwalvup_effect01");
        if (eff != null)
            eff.gameObject.SetActive(false);

        int id = GameData.GetPlayerClothes(GameData.globalData.curPlayerId);
        PlayWhichSkinMesh(id - 1);
    }
    public void PlayOut()
    {
        animator.Play(CityPlayer.Out,0,0f);
        _animator.Play(CityPlayer.Run, 0, 0f);
        HideAllEffect();
        idle = string.Empty;
    }
    public void PlayOut2()
    {
        animator.Play(CityPlayer.Out2,0,0f);
        _animator.Play(CityPlayer.Run, 0, 0f);
        HideAllEffect();
        idle = string.Empty;
    }
	private bool IsPlaying(string stateName)
	{
		return _animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
	}
	private bool IsPlayFinished(string stateName)
	{
		var state = _animator.GetCurrentAnimatorStateInfo(0);
		bool result = state.IsName(stateName)&&state.normalizedTime>1.0f;
        return result;
	}
    /// <summary>
    /// The integer Random.Range excludes its upper bound, so a special idle is an index from 1 to
    /// Count-1. A special idle is always followed by the base idle. After the base idle, 55 out of
    /// 100 rolls (values 0 to 54) repeat the base, and the rest pick a special. This means two
    /// specials never play back to back.
    /// </summary>
    private void ChangeOtherIdle()
    {
        if (isStart)
        {
            idle = idles[Random.Range(1, idles.Count)];
            isStart = false;
        }
        else if (!idle.Equals(idles[0]))
        {
			idle = idles[0];
        }
        else
        {
            int temp = Random.Range(0, 100);
            if (temp < 55)
            {
                idle = idles[0];
            }
            else
            {
                idle = idles[Random.Range(1, idles.Count)];
            }
        }
        if (idle.Equals(idles[0]))
        {
            PlayIdle01Effect();
        }
        else
        {
            PlayIdle02Effect();
        }
        // A zero CrossFade duration switches immediately, and the root is put back into Stay.
        _animator.CrossFade(idle, 0f, 0);
        animator.CrossFade(CityPlayer.Stay, 0f, 0);
    }

    void ChangeOtherWujingIdle()
    {
        _animator.CrossFade(wujingIdle, 0f, 0);
        animator.CrossFade(CityPlayer.Stay, 0f, 0);
    }
    /// <summary>
    /// Born plays with isStart set, so once Born finishes, Update follows it with a special idle.
    /// </summary>
    public void PlayerBorn()
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

		isStart = true;
        idle = CityPlayer.Born;
        HideAllEffect();

        _animator.CrossFade(idle, 0f, 0);
        animator.CrossFade(CityPlayer.Stay, 0f, 0);
    }
    /// <summary>
    /// Besides turning off effects, this resets the child animator's scale and stops the idle02
    /// animation so that no leftover idle effect remains.
    /// </summary>
    private void HideAllEffect()
    {
        for (int i = 0; i < idle01_effects.Count; i++)
        {
            idle01_effects[i].SetActive(false);
        }
        for (int i = 0; i < idle02_effects.Count; i++)
        {
            idle02_effects[i].SetActive(false);
        }
        if (idle02_animation != null)
        {
            idle02_animation.Stop();
        }
        _animator.transform.localScale = Vector3.one;
        if (changeClothesEff != null)
            changeClothesEff.SetActive(false);
    }

    public void ActiveOtherEffect(bool active)
    {
        for (int i = 0; i < other_effects.Count; i++)
        {
            other_effects[i].SetActive(active);
        }
    }

    /// <summary>
    /// Restarts every particle system by stopping and then playing it, so a reused effect starts
    /// from its beginning.
    /// </summary>
    private void PlayIdle01Effect()
    {
        for (int i = 0; i < idle01_effects.Count; i++)
        {
            idle01_effects[i].SetActive(true);
            ParticleSystem[] ps = idle01_effects[i].GetComponentsInChildren<ParticleSystem>();
            for (int j = 0; j < ps.Length; j++)
            {
                ps[j].Stop();
                ps[j].Play();
            }
        }
        for (int i = 0; i < idle02_effects.Count; i++)
        {
            idle02_effects[i].SetActive(false);
        }
        if (idle02_animation != null)
        {
            idle02_animation.Stop();
        }
        _animator.transform.localScale = Vector3.one;
    }

    public void ShowShadow(bool show)
    {
        if (shadow != null)
        {
            shadow.SetActive(show);
        }
    }
    private void PlayIdle02Effect()
    {
        for (int i = 0; i < idle01_effects.Count; i++)
        {
            idle01_effects[i].SetActive(false);
        }
        for (int i = 0; i < idle02_effects.Count; i++)
        {
            idle02_effects[i].SetActive(true);
            ParticleSystem[] ps = idle02_effects[i].GetComponentsInChildren<ParticleSystem>();
            for (int j = 0; j < ps.Length; j++)
            {
                ps[j].Stop();
                ps[j].Play();
            }
        }
        if (idle02_animation != null)
        {
            idle02_animation.Stop();
            idle02_animation.Play();
        }
        _animator.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Only the entry at index is active. An index outside the list throws when it is passed to the
    /// face animation.
    /// </summary>
    public void PlayWhichSkinMesh(int index)//index 从0开始
    {
        for (int i = 0; i < skin_meshs.Count; i++)
        {
            skin_meshs[i].SetActive((i == index));
        }
        _faceAnim.SetSuit(skin_meshs[index]);
    }

    /// <summary>
    /// The effect name index is playerId % 10 - 1, so id 13 uses entry 2. The first call loads and
    /// parents the effect asynchronously. Later calls restart it by toggling it off and on.
    /// </summary>
    public void ShowChangeClothesEff(int playerId)
    {
        if (changeClothesEff == null)
        {
            Singleton<AssetMgr>.Instance.LoadEffect(changeClothesEffs[playerId % 10 - 1], delegate(GameObject go)
            {
                var gameObj = Singleton<CachePools>.Instance.Alloc(go, gameObject.transform);
                gameObj.transform.localPosition = Vector3.zero;
                gameObj.transform.localRotation = Quaternion.identity;
                gameObj.transform.localScale = Vector3.one;
                changeClothesEff = gameObj;
            }, false);
        }
        else
        {
            changeClothesEff.SetActive(false);
            changeClothesEff.SetActive(true);
        }

        // Stops every coroutine on this component, including an earlier DelayHide, so the
        // one-second hide restarts from this call.
        StopAllCoroutines();
        StartCoroutine("DelayHide");
    }

    /// <summary>
    /// Clears idle and picks the first idle of the new state immediately instead of waiting for the
    /// current clip to end.
    /// </summary>
    public void ChanteState(State state)
    {
        m_state = state;
        idle = string.Empty;
        if (State.Idle == m_state)
        {
            ChangeOtherIdle();
        }
        else if (State.Wujing == m_state)
        {
            ChangeOtherWujingIdle();
        }
    }
    private IEnumerator DelayHide()
    {
        yield return new WaitForSeconds(1);
        if (changeClothesEff != null)
            changeClothesEff.SetActive(false);
    }
}
