/*
 * Keeps a line drawn from the rock straight up to height 3 until the rock breaks; any collision,
 * or a trigger from an object whose name contains PlayerBullet, disables its collider and sets the
 * Break animation, so it is hit only once.
 */
using UnityEngine;

public class HandBossRock : MonoBehaviour
{
    private Animator anim;
    private RaycastHit2D hit;
    private LineRenderer line;
    private bool die;

    // Use this for initialization
    void Start()
    {
        line = GetComponent<LineRenderer>();
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!die)
        {
            line.SetPosition(0, transform.position);
            line.SetPosition(1, new Vector3(transform.position.x, 3f, 1f));
        }
    }

    void DestroyBoulder()
    {
        Destroy(gameObject);
    }

    void OnCollisionEnter2D(Collision2D obj)
    {
        transform.GetComponent<Collider2D>().enabled = false;
        die = true;
        anim.SetBool("Break", true);
    }

    void OnTriggerEnter2D(Collider2D obj)
    {
        if (obj.gameObject.name.Contains("PlayerBullet"))
        {
            transform.GetComponent<Collider2D>().enabled = false;
            die = true;
            anim.SetBool("Break", true);
        }
    }
}
