/*
 * Spins the object about the world up axis by Speed degrees per second.
 */
using UnityEngine;

public class SelfRotation : MonoBehaviour
{
    public float Speed;

    public void Update()
    {
        transform.Rotate(Vector3.up, Speed * Time.deltaTime, Space.World);
    }

}
