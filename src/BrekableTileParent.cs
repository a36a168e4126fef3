using UnityEngine;
// Behaviour of Breakable Tile Parent
public class BrekableTileParent : MonoBehaviour
{
	BreakableTile[] childScripts;
	// Inits the array
	void Start()
	{
		// Children are gathered in Start, so a tile added later is not broken with the group.
		childScripts = this.GetComponentsInChildren<BreakableTile> ();
	}
	// Destroys the parent after the delay
	void SelfDestruct()
	{
		Destroy (gameObject);
	}
	// When one child is bounced off a bullet, the rest of the 3x3 should break
	public void BreakAllChildren()
	{
		foreach (BreakableTile child in childScripts) {
			child.Disable ();
		}
		// The 3-second delay gives each child's break animation time to finish before the parent
		// goes.
		Invoke ("SelfDestruct", 3f);
	}
}
