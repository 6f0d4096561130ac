using UnityEngine;

/// <summary>
/// Turns this object to face the same way as the camera, not toward the camera's position.
/// </summary>
public class Billboard : MonoBehaviour
{
    [Tooltip("Check this to allow the sprite to tilt up/down with the camera (Great for the Sun!). Keep unchecked for trees/props.")]
    public bool unlockYRotation = false;
    public Transform camTransform;

    private void Start()
    {
        if (camTransform == null)
        {
            // This throws if no camera is tagged MainCamera.
            camTransform = Camera.main.transform;
        }
    }

    // LateUpdate ensures this runs AFTER the camera script calculates the player's movement for the frame
    void LateUpdate()
    {
        if (camTransform != null)
        {
            // Look perfectly straight at the camera
            Vector3 targetPos = transform.position + camTransform.forward;

            // If we are NOT tracking the Y axis, flatten the target height to the object's level
            if (unlockYRotation == false)
            {
                // Flattening the target keeps the object upright and turns it only about Y.
                targetPos.y = transform.position.y;
            }

            transform.LookAt(targetPos);
        }
    }
}
