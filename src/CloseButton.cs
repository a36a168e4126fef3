/*
 * Close hides the parent of this object, not the object itself.
 */
using UnityEngine;

public class CloseButton : MonoBehaviour {

	public void Close()
	{
		this.gameObject.transform.parent.gameObject.SetActive(false);
	}
}
