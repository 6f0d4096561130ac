using UnityEngine;

/// <summary>
/// Throws a water balloon from the throw point on E, once the balloons are unlocked in dialogue.
/// </summary>
public class WaterBalloonThrower : MonoBehaviour
{
    [Header("Throwing")]
    public GameObject waterBalloonPrefab;
    [Tooltip("Where balloons leave from and which way they fly, such as the player's camera.")]
    public Transform throwPoint;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E) && DialogueManager.GetFlag("WaterBalloonsUnlocked"))
        {
            GameObject balloon = Instantiate(waterBalloonPrefab, throwPoint.position, throwPoint.rotation);
            float throwSpeed = balloon.GetComponent<WaterBalloonProjectile>().throwSpeed;
            balloon.GetComponent<Rigidbody>().linearVelocity = throwPoint.forward * throwSpeed;
        }
    }
}
