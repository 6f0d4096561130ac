using UnityEngine;

/// <summary>
/// The whole egg: kinematic while dragged, physical once dropped, and reports its first contact
/// only once.
/// </summary>
public class EggPhysicsObject : MonoBehaviour
{
    private Rigidbody rb;
    private bool hasCollided = false;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = true;  // Starts kinematic so your drag script can control it
            rb.useGravity = false;  // Gravity stays off until dropped
        }
    }

    public void DropEgg()
    {
        transform.SetParent(null); // Detach from any parent
        if (rb != null)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Blocks a second report from later contacts in the same or next physics step before
        // Destroy takes effect.
        if (hasCollided) return;

        // Print to console WHATEVER we hit so we can look at Unity's log
        Debug.Log($"💥 Whole Egg collided with: '{collision.gameObject.name}' | Tag: '{collision.gameObject.tag}'");

        if (collision.collider.CompareTag("Pan"))
        {
            hasCollided = true;
            EggGameplayController.Instance.OnEggHitPan(transform.position);
            // The whole egg is always destroyed on first contact; on the pan the controller spawns
            // the broken egg in its place.
            Destroy(gameObject);
        }
        else
        {
            // If it hit ANYTHING else, call a foul!
            hasCollided = true;
            EggGameplayController.Instance.OnEggHitFloor(transform.position);
            Destroy(gameObject);
        }
    }
}
