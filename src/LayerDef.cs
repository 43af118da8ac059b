/*
 * Names of Unity layers, plus a helper that turns layer names into a bit mask.
 */
using UnityEngine;
 
public static class LayerDef {
	public const string Skybox = "Skybox";
	public const string Model = "Model";
	public const string UI_Inner = "UI_Inner";
	public const string Model_Mid = "Model_Mid";
	public const string UI = "UI";
	public const string OverlayUI = "OverlayUI";
    public const string Floor = "Floor";

  

	/// <summary>
	/// ORs in one bit per layer name, masking the index with 31 to keep it in 0 to 31. For example,
	/// layers 5 and 8 give 0x120, and no names gives 0.
	/// </summary>
	public static int BitMask(params string[] names) {
		int mask = 0;

		foreach (var name in names)
			mask |= 1 << (LayerMask.NameToLayer(name) & 31);

		return mask;
	}
}
