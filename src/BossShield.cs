/*
 * Absorbs player bullets entering the trigger: zeroes their speed, disables their collider, sets
 * Dissipate and plays their explosion. Health starts at 2 and changes only through the property.
 */
using UnityEngine;

public class BossShield : MonoBehaviour {
  int health;

  void Start() {
    health = 2;
  }
  public int Health {
    get {return health;}
    set {health = value;}
  }
  void OnTriggerEnter2D(Collider2D obj) {
    if (obj.gameObject.name.Contains("PlayerBullet")) {
      obj.gameObject.GetComponent<PlayerBulletBehavior>().speed = 0;
      obj.gameObject.GetComponent<Collider2D>().enabled = false;
      obj.gameObject.GetComponent<Animator>().SetBool("Dissipate", true);
      obj.gameObject.GetComponent<PlayerBulletBehavior>().explosion.Play();
    }
  }
}
