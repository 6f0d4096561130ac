using UnityEngine;

/// <summary>
/// Moves in a straight line in world space; SetupFireball must be called or it stays still and is
/// never destroyed on a timer.
/// </summary>
public class BossFireball : MonoBehaviour
{
    public float movementSpeed = 30f;
    public float damage = 15f;
    public float maxLifetime = 6f;

    // Explosion VFX prefab spawned on impact
    public GameObject explosionEffect; 

    private Vector3 flyDirection;

    public void SetupFireball(Vector3 direction)
    {
        // Normalized so movementSpeed alone sets speed, whatever length the direction has.
        flyDirection = direction.normalized;
        Destroy(gameObject, maxLifetime);
    }

    void Update()
    {
        transform.Translate(flyDirection * movementSpeed * Time.deltaTime, Space.World);
    }

    private void OnTriggerEnter(Collider other)
    {
        // 💦 HIT WITH WATER BALLOON (Instant-Destroy Rule)
        WaterBalloonProjectile balloon = other.GetComponent<WaterBalloonProjectile>();
        if (balloon != null)
        {
            Debug.Log("💦 Fireball intercepted by Water Balloon!");
            Destroy(balloon.gameObject); // Only balloon is destroyed
            Explode();                   // 🎯 Plays the fire "dust cloud" explosion
            return;
        }

        // 🔥 HIT BOB (Apply heat, but NO knockback)
        if (other.CompareTag("Player"))
        {
            Debug.Log("🔥 Bob got hit by a fireball!");

            // Find the active IceCounter anywhere in the scene
            IceCounter iceCounter = Object.FindAnyObjectByType<IceCounter>();

            if (iceCounter != null)
            {
                // Adds the fireball's damage to his heat
                iceCounter.ChangeTemp(damage);
            }
            else
            {
                Debug.LogWarning("No active IceCounter component found in the scene layout.");
            }

            // EXPLODE ON IMPACT
            Explode(); 
            return;
        }
    }

    private void Explode()
    {
        // Spawn the dust puff explosion prefab
        if (explosionEffect != null)
        {
            Instantiate(explosionEffect, transform.position, Quaternion.identity);
        }

        // Destroy the flying fireball
        Destroy(gameObject);
    }
}
