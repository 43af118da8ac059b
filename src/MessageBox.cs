/*
 * A shared dialog window shows a title, a message and up to four buttons whose visibility depends
 * on a Mode. The static Open overloads write text, mode and callbacks into
 * SingletonWindow<MessageBox>.Instance and then open it. Activation plays a sound and runs
 * Refresh, which copies that stored state onto the labels and buttons. Each click closes the
 * window, fires the one-shot closeActive with the Click kind, and only then calls the handler
 * stored for that button. Because all overloads write into that one instance, a field an overload
 * leaves unassigned keeps whatever the instance held before.
 */
using System;
using UnityEngine;
using static Utils;

public class MessageBox : SingletonWindow<MessageBox>
{
    /// <summary>
    /// In the Open overloads, Ok and OkCancel have their own label branches; every other mode falls
    /// to a shared last branch that only sets the middle button's text.
    /// </summary>
    public enum Mode
    {
        Ok,
        OkCancel,
        OkCancelMiddle,
        OkMultilingual,
        OkCancelMultilingual,
    }
    /// <summary>
    /// Reported to closeActive; the close button also reports Cancel, so a listener cannot tell
    /// close from cancel.
    /// </summary>
    public enum Click
    {
        Ok,
        Cancel,
        Middle,
    }

    /// <summary>
    /// Confirm and middle handlers receive the same m_handle_ok_args array, and every Open overload
    /// assigns the same delegate to both.
    /// </summary>
    System.Action<System.Array> m_handle_ok = null;
    System.Action<System.Array> m_handle_middle = null;
    System.Array m_handle_ok_args = null;
    /// <summary>
    /// Cancel and close handlers take no arguments; only the last Open overload gives close a
    /// handler different from cancel.
    /// </summary>
    VoidHandle m_handle_cancel = null;
    VoidHandle m_handle_close = null;

    /// <summary>
    /// One-shot listener: Close invokes it with the click kind and then sets it to null, so it must
    /// be assigned again for each opening that needs it.
    /// </summary>
    public System.Action<Click> closeActive;

    string m_text = string.Empty;
    string m_title = string.Empty;
    /// <summary>
    /// Label text for btn_sure, with m_cancel below for btn_cancel; Refresh leaves a label
    /// unchanged when its text is null or empty.
    /// </summary>
    string m_sure = string.Empty;
    string m_cancel = string.Empty;

    /// <summary>
    /// Despite its name, this is the label text for the middle button btn_sure2, not for btn_sure.
    /// </summary>
    string m_ok = string.Empty;

    Mode m_mode = Mode.OkCancel;

    GameObject m_go_cancel;
    GameObject m_go_ok;
    GameObject m_go_ok_middle;
    GameObject m_close;

    UILabel m_lab_title;
    UILabel m_lab_text;

    UILabel m_lb_sure;
    UILabel m_lb_cancel;
    UILabel m_lb_ok;
    public MessageBox()
        : base(WindowDef.LayerType.Message1)
    {
    }

    public override string Bundle { get { return "MessageBox"; } }

    /// <summary>
    /// Write-only setters; the stored delegates are read only when a button is clicked, so
    /// replacing one while the box is open affects the next click.
    /// </summary>
    public System.Action<System.Array> handleOk { set { m_handle_ok = value; } }

    public System.Action<System.Array> handleMiddle { set { m_handle_middle = value; } }

    public VoidHandle handleCancel { set { m_handle_cancel = value; } }

    public VoidHandle handleClose { set { m_handle_close = value; } }

    /// <summary>
    /// Setting mode while the window is open changes nothing visible until Refresh runs on the next
    /// activation.
    /// </summary>
    public Mode mode { get { return m_mode; } set { m_mode = value; } }

    protected override void OnStart()
    {
        base.OnStart();

        // btn_sure2 is the middle button; it routes to OnClickMiddle and m_handle_middle.
        Register("btn_sure").onClick = OnClickOk;
        Register("btn_cancel").onClick = OnClickCancel;
        Register("btn_sure2").onClick = OnClickMiddle;
        Register("btn_close").onClick = OnClickClose;

        m_go_cancel = Find("btn_cancel");
        m_go_ok = Find("btn_sure");
        m_go_ok_middle = Find("btn_sure2");
        m_close = Find("btn_close");

        m_lab_title = Find<UILabel>("lab_title");
        m_lab_text = Find<UILabel>("lab_text");

        m_lb_sure = Find<UILabel>("btn_sure/Label");
        m_lb_cancel = Find<UILabel>("btn_cancel/Label");
        m_lb_ok = Find<UILabel>("btn_sure2/Label");

        // All four buttons start hidden; Refresh later shows the set that matches the current
        // mode.
        m_go_cancel.SetActive(false);
        m_go_ok.SetActive(false);
        m_go_ok_middle.SetActive(false);
        m_close.SetActive(false);
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            // Text and buttons are reapplied on each activation, picking up whatever the last Open
            // call stored.
            SoundManager.PlayAudio("sys_winfly");
            Refresh();
        }
    }

    /// <summary>
    /// The base window closes first, then closeActive fires once and is cleared; the clicked
    /// button's own handler runs only after this returns.
    /// </summary>
    public void Close(Click click)
    {
        base.Close();
        if (closeActive != null)
        {
            closeActive(click);
            closeActive = null;
        }
    }

    /// <summary>
    /// Reported as Click.Cancel, but runs m_handle_close, which equals m_handle_cancel unless the
    /// last Open overload set a separate handleClose.
    /// </summary>
    void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close(Click.Cancel);
        if (m_handle_close != null)
            m_handle_close();
    }

    /// <summary>
    /// Passes the stored okArgs, which is null when the caller gave none.
    /// </summary>
    void OnClickOk(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close(Click.Ok);
        if (m_handle_ok != null)
            m_handle_ok(m_handle_ok_args);
    }

    /// <summary>
    /// Uses the same argument array as the confirm button.
    /// </summary>
    void OnClickMiddle(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close(Click.Middle);
        if (m_handle_middle != null)
            m_handle_middle(m_handle_ok_args);
    }

    void OnClickCancel(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close(Click.Cancel);
        if (m_handle_cancel != null)
            m_handle_cancel();
    }

    void Refresh()
    {
        // Mode to buttons: Ok shows the middle button plus close, OkCancel and OkCancelMultilingual
        // show confirm and cancel, OkCancelMiddle shows only the middle button, and OkMultilingual
        // shows confirm, cancel and close.
        if (m_mode == Mode.OkCancel || m_mode == Mode.OkCancelMultilingual)
        {
            m_go_cancel.SetActive(true);
            m_go_ok.SetActive(true);
            m_go_ok_middle.SetActive(false);
            m_close.SetActive(false);
        }
        else if (m_mode == Mode.Ok)
        {
            m_go_cancel.SetActive(false);
            m_go_ok.SetActive(false);
            m_go_ok_middle.SetActive(true);
            m_close.SetActive(true);
        }
        else if (m_mode == Mode.OkCancelMiddle)
        {
            m_go_cancel.SetActive(false);
            m_go_ok.SetActive(false);
            m_go_ok_middle.SetActive(true);
            m_close.SetActive(false);
        }
        else if (m_mode == Mode.OkMultilingual)
        {
            m_go_cancel.SetActive(true);
            m_go_ok.SetActive(true);
            m_go_ok_middle.SetActive(false);
            m_close.SetActive(true);
        }

        m_lab_title.text = m_title;
        // Null or empty text keeps the label's current text, which may still be from an earlier
        // opening.
        if (m_cancel != null && m_cancel != string.Empty)
        {
            m_lb_cancel.text = m_cancel;
        }
        if (m_ok != null && m_ok != string.Empty)
        {
            m_lb_ok.text = m_ok;
        }
        if (m_sure != null && m_sure != string.Empty)
        {
            m_lb_sure.text = m_sure;
        }

        // lab_text must carry a TextPicture_UILabel; otherwise the as cast yields null and setting
        // srcText throws.
        TextPicture_UILabel uil = m_lab_text as TextPicture_UILabel;
        uil.srcText = m_text;
    }

    /// <summary>
    /// Opens with optional custom confirm and cancel labels; lb_sure also becomes the middle
    /// button's text. In Ok mode a non-null lb_sure is kept even when empty, so an empty string
    /// leaves m_ok empty and Refresh keeps the middle label's previous text. OkCancel replaces null
    /// or empty labels with multilingual entries 19 and 20. handleOk serves both confirm and
    /// middle, and handleCancel serves both cancel and close.
    /// </summary>
    public static void Open(string title, string message, string lb_sure = null, string lb_cancel = null,
        Mode mode = Mode.OkCancel, System.Action<System.Array> handleOk = null, System.Array okArgs = null, VoidHandle handleCancel = null)
    {

        // '^' marks line breaks: "Line1^Line2" becomes two lines. A null message throws here
        // before any state is written.
        message = message.Replace('^', '\n');
        SingletonWindow<MessageBox>.Instance.m_title = title;
        SingletonWindow<MessageBox>.Instance.m_text = message;
        SingletonWindow<MessageBox>.Instance.m_sure = lb_sure;
        SingletonWindow<MessageBox>.Instance.m_cancel = lb_cancel;
        SingletonWindow<MessageBox>.Instance.mode = mode;
        // m_ok starts as lb_sure; OkCancel never overrides it, and the last branch replaces it
        // only when lb_sure is null or empty.
        SingletonWindow<MessageBox>.Instance.m_ok = lb_sure;

        if (mode == Mode.Ok)
        {
            if (lb_sure != null)
            {
                SingletonWindow<MessageBox>.Instance.m_ok = lb_sure;
            } else {
                // Multilingual entry 19 is the default text for the confirm and middle buttons,
                // and entry 20 below is the default for cancel.
                ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(19);
                SingletonWindow<MessageBox>.Instance.m_ok = item.value;
            }
        }
        else if (mode == Mode.OkCancel)
        {
            if (lb_sure == null || lb_sure == string.Empty)
            {
                ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(19);
                SingletonWindow<MessageBox>.Instance.m_sure = item.value;
            }
            if (lb_cancel == null || lb_cancel == string.Empty)
            {
                ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(20);
                SingletonWindow<MessageBox>.Instance.m_cancel = item.value;
            }
        }
        else
        {
            if (lb_sure == null || lb_sure == string.Empty)
            {
                ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(19);
                SingletonWindow<MessageBox>.Instance.m_ok = item.value;
            }
        }
        SingletonWindow<MessageBox>.Instance.handleOk = handleOk;
        SingletonWindow<MessageBox>.Instance.handleMiddle = handleOk;
        SingletonWindow<MessageBox>.Instance.m_handle_ok_args = okArgs;
        SingletonWindow<MessageBox>.Instance.handleCancel = handleCancel;
        SingletonWindow<MessageBox>.Instance.handleClose = handleCancel;
        SingletonWindow<MessageBox>.Instance.Open();
    }

    /// <summary>
    /// Binds to the Mode-taking overload below, because Mode.OkCancel cannot convert to a string
    /// label parameter.
    /// </summary>
    public static void Open(string title, string message)
    {
        Open(title, message, Mode.OkCancel);
    }

    /// <summary>
    /// Always uses the multilingual defaults, and assigns m_sure and m_cancel only in OkCancel and
    /// m_ok only outside it, so every other label keeps the instance's earlier text.
    /// </summary>
    public static void Open(string title, string message,
        Mode mode = Mode.OkCancel, System.Action<System.Array> handleOk = null, System.Array okArgs = null, VoidHandle handleCancel = null)
    {
        message = message.Replace('^', '\n');
        SingletonWindow<MessageBox>.Instance.m_title = title;
        SingletonWindow<MessageBox>.Instance.m_text = message;
        SingletonWindow<MessageBox>.Instance.mode = mode;
        SingletonWindow<MessageBox>.Instance.handleOk = handleOk;
        SingletonWindow<MessageBox>.Instance.handleMiddle = handleOk;

        if (mode == Mode.Ok)
        {
            ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(19);
            SingletonWindow<MessageBox>.Instance.m_ok = item.value;
        }
        else if (mode == Mode.OkCancel)
        {
            ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(19);
            SingletonWindow<MessageBox>.Instance.m_sure = item.value;

            item = ConfigMultilingualDataMgr.Get(20);
            SingletonWindow<MessageBox>.Instance.m_cancel = item.value;
        }
        else
        {
            ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(19);
            SingletonWindow<MessageBox>.Instance.m_ok = item.value;
        }
        SingletonWindow<MessageBox>.Instance.m_handle_ok_args = okArgs;
        SingletonWindow<MessageBox>.Instance.handleCancel = handleCancel;
        SingletonWindow<MessageBox>.Instance.handleClose = handleCancel;
        SingletonWindow<MessageBox>.Instance.Open();
    }

    /// <summary>
    /// Defaults to OkCancelMiddle. In modes other than Ok and OkCancel, lb_close supplies the
    /// middle button text, falling back to entry 19; in Ok mode lb_sure is used instead.
    /// handleClose is stored separately from handleCancel.
    /// </summary>
    public static void Open(string title, string message,
        string lb_sure = null, string lb_cancel = null,string lb_close = null,
        Mode mode = Mode.OkCancelMiddle, System.Action<System.Array> handleOk = null, System.Array okArgs = null, VoidHandle handleCancel = null, VoidHandle handleClose = null)
    {

        message = message.Replace('^', '\n');
        SingletonWindow<MessageBox>.Instance.m_title = title;
        SingletonWindow<MessageBox>.Instance.m_text = message;
        SingletonWindow<MessageBox>.Instance.m_sure = lb_sure;
        SingletonWindow<MessageBox>.Instance.m_cancel = lb_cancel;
        SingletonWindow<MessageBox>.Instance.mode = mode;

        if (mode == Mode.Ok)
        {
            if (lb_sure != null)
            {
                SingletonWindow<MessageBox>.Instance.m_ok = lb_sure;
            } else {
                ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(19);
                SingletonWindow<MessageBox>.Instance.m_ok = item.value;
            }
        }
        else if (mode == Mode.OkCancel)
        {
            if (lb_sure == null || lb_sure == string.Empty)
            {
                ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(19);
                SingletonWindow<MessageBox>.Instance.m_sure = item.value;
            }
            if (lb_cancel == null || lb_cancel == string.Empty)
            {
                ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(20);
                SingletonWindow<MessageBox>.Instance.m_cancel = item.value;
            }
        }
        else
        {
            if (lb_close == null || lb_close == string.Empty)
            {
                ConfigMultilingualData item = ConfigMultilingualDataMgr.Get(19);
                lb_close = item.value;
            }
            SingletonWindow<MessageBox>.Instance.m_ok = lb_close;
        }
        SingletonWindow<MessageBox>.Instance.handleOk = handleOk;
        SingletonWindow<MessageBox>.Instance.handleMiddle = handleOk;
        SingletonWindow<MessageBox>.Instance.m_handle_ok_args = okArgs;
        SingletonWindow<MessageBox>.Instance.handleCancel = handleCancel;
        SingletonWindow<MessageBox>.Instance.handleClose = handleClose;
        SingletonWindow<MessageBox>.Instance.Open();
    }
}
