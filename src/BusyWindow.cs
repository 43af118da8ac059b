/*
 * NGUI overlay that registers itself as the static instance on Start, sets its panel depth to 8
 * and starts hidden.
 */
using UnityEngine;

public class BusyWindow : MonoBehaviour
{
	public static BusyWindow Instance;

	void Start()
	{
		Instance = this;
		Utils.SetNGUIPanelDepth(this.gameObject, 8);
		Close();
	}

	public void Open()	{ gameObject.SetActive(true); }
	public void Close()	{ gameObject.SetActive(false); }
}
