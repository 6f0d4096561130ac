using UnityEngine;

/// <summary>
/// Keeps the flight checkpoint: where the plane was when the flight started, so that a crash puts
/// it back there and flies again.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    private ArcadePlaneController checkpointPlane;
    private Vector3 checkpointPosition;
    private Quaternion checkpointRotation;

    void Awake()
    {
        Instance = this;
    }

    public void SaveCheckpoint()
    {
        checkpointPlane = FindFirstObjectByType<ArcadePlaneController>();
        if (checkpointPlane == null) return;

        checkpointPosition = checkpointPlane.transform.position;
        checkpointRotation = checkpointPlane.transform.rotation;
    }

    public void GameOver()
    {
        if (checkpointPlane == null) return;

        checkpointPlane.transform.position = checkpointPosition;
        checkpointPlane.transform.rotation = checkpointRotation;
        // Refills the plane's health and seats the player again
        checkpointPlane.StartFlyingSequence();
    }
}
