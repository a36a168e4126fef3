/*
 * Advances the boss named HandBoss by one phase the first time an object whose name contains
 * player enters this trigger; later entries are ignored.
 */
using UnityEngine;

public class Trigger : MonoBehaviour {
    private GameObject HandBoss;
    private HandBoss2 bossController;
    private bool hit;

	// Use this for initialization
	void Start () 
    {
        hit = false;
        HandBoss = GameObject.Find("HandBoss");
        bossController = HandBoss.GetComponent<HandBoss2>();
	}
	
    void OnTriggerEnter2D(Collider2D obj)
    {
        if (obj.gameObject.name.Contains("player") && !hit)
        {
            bossController.Phase ++;
            hit = true;
        }
    }
}
