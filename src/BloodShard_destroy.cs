/*
 * Hands its own GameObject to the parent BloodShard's DestroyShard.
 */
using UnityEngine;

public class BloodShard_destroy : MonoBehaviour {
  void DestroyBoulder() {
    GetComponentInParent<BloodShard>().DestroyShard(gameObject);
  }
}
