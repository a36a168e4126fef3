/*
 * A wall tile that BreakTile sets breaking through its Animator and that Break destroys.
 */
using UnityEngine;

public class RedWallTiles : MonoBehaviour {

    private Animator anim;

	void Awake () {
        anim = GetComponent<Animator>();
	}

    public void BreakTile()
    {
        anim.SetBool("Break", true);
    }

    public void Break()
    {
        Destroy(gameObject);
    }
}
