/*
 * Drives a loading overlay: Awake registers the component as the static Instance, puts its panel
 * at depth 8, caches its widgets and hides the login button. Callers then use Open, SetTip,
 * SetProgress and Close while loading runs.
 */
using UnityEngine;

public class LoadingWindow : MonoBehaviour
{
    private UILabel progress_;
    private UISlider progressbar_;
    private UILabel tip_;
    private UITexture advice_;
    private GameObject login_btn_;
    public static LoadingWindow Instance;
    public bool Logined;
    void Awake()
    {
        Instance = this;
        Utils.SetNGUIPanelDepth(gameObject, 8);
        progress_ = transform.Find("AnchorBottom/Progress").GetComponent<UILabel>();
        tip_ = transform.Find("AnchorBottom/Tip").GetComponent<UILabel>();
        progressbar_ = transform.Find("AnchorBottom/ProgressBar").GetComponent<UISlider>();

        login_btn_ = transform.Find("AnchorBottom/BTN-Login").gameObject;
        UIEventListener.Get(login_btn_).onClick = OnLogin;
        login_btn_.SetActive(false);

        SetTip(string.Empty);
        SetProgress(0);
    }

    void Start()
    {
    }

    public void Open()
    {
        gameObject.SetActive(true);
        SetTip(string.Empty);
        SetProgress(0);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// The argument is ignored: this always marks Logined and closes the overlay.
    /// </summary>
    public void ShowLogin(bool show)
    {
        Logined = true;
        Close();
    }
    public void SetTip(string tip)
    {
        tip_.text = tip;
    }

    /// <summary>
    /// Progress is a percentage. The bar gets progress/100, but the label adds 2 and caps at 100,
    /// so 0 shows "2%" and 98 or more shows "100%".
    /// </summary>
    public void SetProgress(int progress)
    {
        if (progressbar_ != null)
        {
            progressbar_.value = progress * 0.01f;
        }
        if (progress_ != null)
        {
            progress_.text = Mathf.Min(2 + progress, 100) + "%";
        }
    }

    void OnLogin(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        ShowLogin(false);
        Close();
    }
}
