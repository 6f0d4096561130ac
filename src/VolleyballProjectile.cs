using UnityEngine;
using System.Collections;

/// <summary>
/// Thrown volleyball that damages a BossController on contact and shrinks away after its lifetime.
/// </summary>
public class VolleyballProjectile : MonoBehaviour
{
    [Header("Projectile Settings")]
    public float damage = 10f;
    public float lifetime = 1f; 
    public GameObject impactEffect; 

    private Vector3 originalScale;

    void Start()
    {
        originalScale = transform.localScale;
        StartCoroutine(FadeOutAndDestroy());
    }

    void OnCollisionEnter(Collision collision)
    {
        Debug.Log("💥 Volleyball collided with: " + collision.gameObject.name + " (Tag: " + collision.gameObject.tag + ")");

        // If it hits the Player, completely ignore and fly THROUGH them! Do not destroy on contact.
        if (collision.gameObject.CompareTag("Player"))
        {
            Debug.Log("🛡️ Ignored collision with Player!");
            return;
        }

        // Deal damage to the Boss
        BossController boss = collision.gameObject.GetComponent<BossController>();
        if (boss != null)
        {
            // Any other surface destroys the ball without dealing damage.
            boss.TakeDamage(damage);
        }

        // Spawn splash effect (optional)
        if (impactEffect != null)
        {
            Instantiate(impactEffect, transform.position, Quaternion.identity);
        }

        // Destroy volleyball instantly upon hitting Boss or the ground
        Destroy(gameObject);
    }

    IEnumerator FadeOutAndDestroy()
    {
        float timer = 0f;

        while (timer < lifetime)
        {
            timer += Time.deltaTime;

            // Shrink the scale linearly from 1 to 0
            float scaleFactor = Mathf.Lerp(1f, 0f, timer / lifetime);
            transform.localScale = originalScale * scaleFactor;

            yield return null;
        }

        // Timeout path: no damage and no impact effect.
        Destroy(gameObject);
    }
}
