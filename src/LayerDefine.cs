/*
 * Holds scene root transforms for roles, items, environments and effects, exposing the last
 * awakened instance through a static field.
 */
using UnityEngine;

public class LayerDefine : MonoBehaviour {

	public static LayerDefine Instance;
	public Transform Roles;
	public Transform Items;
	public Transform Environments;
	public Transform Effects;
	public Transform Effects2;
	// Use this for initialization
	private void Awake()
	{
		Instance = this;
	}
	void Update () {
	
	}
	public Item[] AllItems()
	{
		return Items.GetComponentsInChildren<Item>();
	}
}
