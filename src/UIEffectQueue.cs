/*
 * Keeps a renderer's draw order tied to an NGUI widget by setting its material's render queue to
 * the widget's draw-call queue plus an offset, every frame, in edit mode as well.
 */
using UnityEngine;

/*
这个作用是：修改硬编码的层级，Unity中似乎硬编码的renderQueue，所以卡片之间的特效层次无法固化，FX和Card用的相同的layer，但卡片的可能会比FX高，万一特效就出卡图之下。
*/
[ExecuteInEditMode()]
public class UIEffectQueue : MonoBehaviour {

	public UIWidget basewidget;
	public int rendererOffset;
	public bool runOnce;
	void Update () {
		Renderer r = this.renderer;
		if(basewidget == null)
		{
			// Falls back to a widget on the same object when none is assigned.
			basewidget = this.GetComponent<UIWidget>();
		}
		if(basewidget != null && basewidget.drawCall != null && r != null)
		{
			// E.g. queue 3000 and offset 2 give 3002; results of 0 or less are not applied, and
			// the change goes to the shared material, so every renderer using it moves too.
			int newqueue = basewidget.drawCall.renderQueue+rendererOffset;
			if(newqueue > 0)
				r.sharedMaterial.renderQueue = newqueue;
		}
		// runOnce stops updates after the first frame only in play mode; in the editor it keeps
		// running.
		if(runOnce && Application.isPlaying)
		{
			this.enabled = false;
		}
	}
}
