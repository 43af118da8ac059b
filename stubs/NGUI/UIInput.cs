// Stand-in for NGUI's UIInput (the real NGUI is not available here): a text field whose value is
// the text of its label (the label field, or the first UILabel below it).
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;

    [SerializeField] protected string mValue = "";

    public string value
    {
        get
        {
            UILabel lbl = Label();
            return lbl != null ? lbl.text : mValue;
        }
        set
        {
            mValue = value ?? "";
            UILabel lbl = Label();
            if (lbl != null)
            {
                lbl.text = mValue;
            }
        }
    }

    private UILabel Label()
    {
        if (label == null)
        {
            label = GetComponentInChildren<UILabel>();
        }
        return label;
    }
}
