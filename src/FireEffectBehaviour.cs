/*
 * A pooled fire effect that is kinematic when enabled, tumbles under physics once a player-named
 * collider touches its trigger, and hands itself back to ObjectPool one second after each enable.
 */
using UnityEngine;

public class FireEffectBehaviour : MonoBehaviour
{
    private Rigidbody2D rigidbody;
    
    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();
    }
    
    private void OnEnable()
    {
        rigidbody.isKinematic = true;
        Invoke("PoolObject", 1);
    }
    
    private void OnTriggerEnter2D(Collider2D obj)
    {
        if (obj.gameObject.name.Contains("player"))
        {
            rigidbody.isKinematic = false;
            rigidbody.AddTorque(100);
        }
    }
    
    private void PoolObject()
    {
        ObjectPool<Transform>.instance.Add(this.gameObject.transform);
    }
}
