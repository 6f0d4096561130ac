/*
 * Manages a cooked egg's physics and reports where it lands to EggGameplayController. Resting 0.3
 * s on a Plate scores, touching a Pan reports a return, and any surface not tagged Basket or
 * CookedEgg counts as a floor hit and destroys the egg. The egg stays kinematic until DropEgg
 * hands it to gravity, and OnGrab freezes it again and cancels a pending plate score.
 */
using UnityEngine;

public class CookedEggPhysics : MonoBehaviour
{
    private Rigidbody rb;
    private Collider col;
    private bool hasScored = false;
    private bool isOnPlate = false;
    private bool isGrabbed = false;

    void Awake()
    {
        // Child lookups let the body and collider sit on a child object.
        rb = GetComponentInChildren<Rigidbody>();
        col = GetComponentInChildren<Collider>();
        SetupCookingState();
    }

    // 👉 Called when the egg is grabbed to freeze it in physical space
    public void OnGrab()
    {
        isGrabbed = true;
        isOnPlate = false;

        // Stop any scoring countdown timers if Bob snatches it off the plate quickly!
        StopAllCoroutines();

        if (rb != null)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }
    }

    public void SetupCookingState()
    {
        isGrabbed = false;
        isOnPlate = false;
        if (rb != null)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }
    }

    public void DropEgg()
    {
        isGrabbed = false;

        if (rb != null)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (hasScored || isGrabbed) return; // Ignore collisions if already scored or Bob is holding it!

        if (collision.collider.CompareTag("Plate"))
        {
            if (!isOnPlate)
            {
                isOnPlate = true;
                // isOnPlate stops a second countdown when the egg bounces on the plate.
                StartCoroutine(WaitAndScore());
            }
        }
        else if (collision.collider.CompareTag("Pan"))
        {
            EggGameplayController.Instance.OnCookedEggReturnedToPan();
        }
        else if (!collision.collider.CompareTag("Basket") && !collision.collider.CompareTag("CookedEgg"))
        {
            hasScored = true;
            EggGameplayController.Instance.OnCookedEggHitFloor();
            Destroy(gameObject);
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.collider.CompareTag("Plate"))
        {
            isOnPlate = false;
        }
    }

    private System.Collections.IEnumerator WaitAndScore()
    {
        yield return new WaitForSeconds(0.3f);
        // Rechecked after the wait because OnCollisionExit or OnGrab may have cleared isOnPlate;
        // hasScored blocks a second report.
        if (isOnPlate && !hasScored && !isGrabbed)
        {
            hasScored = true;
            EggGameplayController.Instance.OnCookedEggHitPlate();
            Destroy(gameObject);
        }
    }
}
