/*
 * Slides one door mesh, or two in opposite directions, between closed and open local positions
 * while a Player-tagged collider is inside this object's trigger. Start records the closed
 * positions once, Update eases each mesh toward its target every frame, and the trigger callbacks
 * only flip the shared flag that picks the target.
 */
using UnityEngine;

public class AutomaticDoor : MonoBehaviour
{
    [Header("Door Components")]
    [Tooltip("Drag the main or left visual door mesh here.")]
    public Transform doorMesh;
    [Tooltip("Check this if you want two doors splitting open away from each other.")]
    public bool isDoubleDoor;
    [Tooltip("Drag your second door mesh here (Only used if Double Door is checked).")]
    public Transform secondDoorMesh;

    [Header("Slide Settings")]
    [Tooltip("How far and in what direction the main door slides when opening.")]
    public Vector3 openOffset = new Vector3(0f, 0f, 3f);
    public float slideSpeed = 5f;

    private Vector3 closedPosition1;
    private Vector3 openPosition1;

    // Second door tracking variables
    private Vector3 closedPosition2;
    private Vector3 openPosition2;

    private bool isPlayerNear;

    void Start()
    {
        // Store configuration settings for the primary door
        if (doorMesh != null)
        {
            // The closed pose is wherever the mesh sits at Start.
            closedPosition1 = doorMesh.localPosition;
            openPosition1 = closedPosition1 + openOffset;
        }
        else
        {
            Debug.LogWarning("⚠️ AutomaticDoor is missing the main Door Mesh reference!");
        }

        // Store configuration settings for the potential secondary door
        if (isDoubleDoor && secondDoorMesh != null)
        {
            closedPosition2 = secondDoorMesh.localPosition;
            // The second door opens in exactly the opposite direction
            openPosition2 = closedPosition2 - openOffset;
        }
    }

    void Update()
    {
        // Smoothly move main/left door
        if (doorMesh != null)
        {
            Vector3 targetPosition1 = isPlayerNear ? openPosition1 : closedPosition1;
            // Lerp with a per-frame factor eases out: at slideSpeed 5 and 60 fps each frame closes
            // about a twelfth of the remaining gap.
            doorMesh.localPosition = Vector3.Lerp(doorMesh.localPosition, targetPosition1, Time.deltaTime * slideSpeed);
        }

        // Smoothly move right door if configured
        if (isDoubleDoor && secondDoorMesh != null)
        {
            Vector3 targetPosition2 = isPlayerNear ? openPosition2 : closedPosition2;
            secondDoorMesh.localPosition = Vector3.Lerp(secondDoorMesh.localPosition, targetPosition2, Time.deltaTime * slideSpeed);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerNear = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // One bool tracks presence, so any Player exit closes the door.
            isPlayerNear = false;
        }
    }
}
