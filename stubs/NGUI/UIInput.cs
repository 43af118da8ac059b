// Stand-in for NGUI's UIInput (the real NGUI is not available here): a text field whose value is
// the text of its label, if it has one.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;

    [SerializeField] protected string mValue = "";

    public string value
    {
        get { return label != null ? label.text : mValue; }
        set
        {
            mValue = value ?? "";
            if (label != null)
            {
                label.text = mValue;
            }
        }
    }
}
