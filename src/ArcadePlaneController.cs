using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flies the plane from player input, owns the plane's health bar and hands the player over to the
/// wing for the boss fight.
/// </summary>
public class ArcadePlaneController : MonoBehaviour
{

    [Header("Propeller / Fan Settings")]
    public Transform propellerObject;
    public Vector3 propellerRotationAxis = Vector3.forward;
    public float maxPropellerSpeed = 2000f;

    [Header("Camera & Activation")]
    public Camera planeCamera;
    public bool isFlying;

    [Header("Health & Testing")]
    [Tooltip("Check this to automatically drop straight into the plane flying sequence on start.")]
    public bool testMode;
    public float currentHealth;
    public float maxHealth = 100f;

    [Header("Player Tracking Assignment")]
    [Tooltip("DRAG BOB HERE! This fixes the bug if he starts the scene deactivated.")]
    public SimpleFPSController playerFPSController;

    [Header("Wing-Walking")]
    [Tooltip("Place an empty GameObject on top of the plane's wing and drag it here.")]
    public Transform wingWalkSpot;

    [Header("Flight & Boss UI Setup")]
    public Slider planeHealthSlider; // Drag your sunHealthSlider here!
    public GameObject bossHealthBarObject; // Drag the BossHealthSlider object here!
    public GameObject PlanehealthSliderObject;

    // Hide from Inspector completely to prevent editor stale-link errors
    [HideInInspector] public bool controlsLocked;

    [Header("Flight Dynamics")]
    public float forwardSpeed = 25f;
    public float pitchSpeed = 60f;
    public float rollSpeed = 70f;
    public float yawSpeed = 40f;

    private float currentThrottle = 0f;

    void Awake()
    {
        // Aggressively find Bob even if his GameObject is deactivated in the scene hierarchy
        if (playerFPSController == null)
        {
            // The FindObjectsInactive.Include flag matters: without it a player object that starts
            // deactivated is not found and every later player step is skipped.
            playerFPSController = FindFirstObjectByType<SimpleFPSController>(FindObjectsInactive.Include);
        }

        if (planeCamera != null)
        {
            // The plane camera stays off until StartFlyingSequence, so the player's own camera
            // renders first.
            planeCamera.gameObject.SetActive(false);
        }

        // Initialize health parameters on startup
        currentHealth = maxHealth;
    }

    void Start()
    {
        // In test mode flight starts here, and the health bar shows because flight is active.
        if (testMode)
        {
            StartFlyingSequence();
        }

        // Initialize health on start
        currentHealth = maxHealth;
        // The slider's range must match maxHealth before a value is set, or the value is clamped
        // to the old range.
        if (planeHealthSlider != null)
        {
            planeHealthSlider.maxValue = maxHealth;
            planeHealthSlider.value = currentHealth;
            planeHealthSlider.gameObject.SetActive(isFlying || testMode); // Show bar if flight starts active
        }
    }

    /// <summary>
    /// Enters flight: full throttle, controls unlocked, health refilled, player locked and carried
    /// on the plane, plane camera and health bar shown.
    /// </summary>
    public void StartFlyingSequence()
    {
        isFlying = true;
        // Throttle is kept in 0..1 and scales forwardSpeed, so 1.0 starts at full speed (25 units
        // per second with the defaults).
        currentThrottle = 1.0f;
        controlsLocked = false;
        currentHealth = maxHealth; // Refresh health on fresh activation

        if (playerFPSController != null)
        {
            // Activated first because a player that starts inactive still has to be parented and
            // have its camera switched.
            playerFPSController.gameObject.SetActive(true);
            // Lock Bob's native door/movement script (pass TRUE)
            playerFPSController.ToggleDialogueState(true);

            if (playerFPSController.playerCamera != null)
            {
                playerFPSController.playerCamera.gameObject.SetActive(false);
            }

            // Parent Bob instantly to the plane chassis
            playerFPSController.transform.SetParent(transform);
            // Half a unit up from the plane's pivot in plane space; it follows the plane because
            // it is a child.
            playerFPSController.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        }

        if (planeCamera != null)
        {
            planeCamera.gameObject.SetActive(true);
        }

        if (planeHealthSlider != null)
        {
            planeHealthSlider.gameObject.SetActive(true);
            planeHealthSlider.value = currentHealth;
        }
    }

    /// <summary>
    /// Damage counts only while flying; at or below zero the plane crashes and GameOver puts it back
    /// at the checkpoint with full health.
    /// </summary>
    public void TakeDamage(float amount)
    {
        if (!isFlying) return; // No damage while landing or standing on the wing

        currentHealth -= amount;
        Debug.Log($"🔥 Plane hit! Remaining Health: {currentHealth}/{maxHealth}");

        if (currentHealth <= 0f)
        {
            Debug.LogError("💥 The plane crashed! Restarting phase...");
            GameManager.Instance.GameOver();
        }
    }

    /// <summary>
    /// Reverses StartFlyingSequence apart from the health bar, which stays as it is.
    /// </summary>
    public void StopFlyingSequence()
    {
        isFlying = false;
        currentThrottle = 0f;

        if (planeCamera != null)
        {
            planeCamera.gameObject.SetActive(false);
        }

        if (playerFPSController != null)
        {
            playerFPSController.transform.SetParent(null); // Detach Bob
            // Unlock Bob (pass FALSE)
            playerFPSController.ToggleDialogueState(false);

            if (playerFPSController.playerCamera != null)
            {
                playerFPSController.playerCamera.gameObject.SetActive(true); // Restore Bob's FPS camera
            }
        }
    }

    /// <summary>
    /// The slider is written every frame from currentHealth, so TakeDamage does not touch it.
    /// </summary>
    void Update()
    {
        // Continually syncs slider value to plane's current health
        if (planeHealthSlider != null && planeHealthSlider.gameObject.activeSelf)
        {
            planeHealthSlider.value = currentHealth;
        }

        SpinPropeller();

        // The propeller keeps spinning even when flight input is off or locked.
        if (!isFlying || controlsLocked) return;

        // Throttle Adjustments
        float throttleInput = Input.GetAxis("Vertical");
        // Up/down input changes throttle by at most 1 per second; holding it for half a second
        // from 1.0 gives 0.5.
        currentThrottle = Mathf.Clamp01(currentThrottle + (throttleInput * Time.deltaTime));

        // Steering & Pitch controls
        float rollInput = Input.GetAxis("Horizontal");    // A/D or Left/Right arrows
        float pitchInput = -Input.GetAxis("Mouse Y");     // Forward/Backward mouse flight pitch
        float yawInput = Input.GetAxis("Mouse X");        // Side-to-side yaw rotation

        HandleFlight(pitchInput, rollInput, yawInput);
    }

    /// <summary>
    /// Translate and Rotate work in local space, so forward always follows the plane's nose.
    /// </summary>
    private void HandleFlight(float pitch, float roll, float yaw)
    {
        // Forward motion kept constant at simple, graceful speeds
        transform.Translate(Vector3.forward * (currentThrottle * forwardSpeed) * Time.deltaTime);

        // Axis rotations
        transform.Rotate(Vector3.right * (pitch * pitchSpeed) * Time.deltaTime, Space.Self);
        // Negated so that positive roll input turns the other way around the nose axis.
        transform.Rotate(Vector3.forward * (-roll * rollSpeed) * Time.deltaTime, Space.Self);
        transform.Rotate(Vector3.up * (yaw * yawSpeed) * Time.deltaTime, Space.Self);
    }

    private void SpinPropeller()
    {
        if (propellerObject != null)
        {
            // Idles at 150 degrees per second when not flying.
            float targetSpinSpeed = isFlying ? maxPropellerSpeed : 150f;
            propellerObject.Rotate(propellerRotationAxis * targetSpinSpeed * Time.deltaTime, Space.Self);
        }
    }

    public void StartCinematicPositioning(Transform targetSpot, DialogueNPC dialogueToTrigger)
    {
        StartCoroutine(CinematicPositioningRoutine(targetSpot, dialogueToTrigger));
    }

    /// <summary>
    /// Over 3 seconds moves the plane onto targetSpot with control locked, then after 0.3 s puts
    /// the player on the wing, switches to the boss UI and music and starts the cutscene dialogue.
    /// </summary>
    private IEnumerator CinematicPositioningRoutine(Transform targetSpot, DialogueNPC dialogueToTrigger)
    {
        // controlsLocked is never cleared here, so flight input stays off after the landing.
        controlsLocked = true;

        float elapsed = 0f;
        float duration = 3.0f;
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        Quaternion targetRot = targetSpot.rotation;

        // t can pass 1 on the last frame; the snap after the loop sets the exact end pose.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;
            transform.position = Vector3.Lerp(startPos, targetSpot.position, t);
            transform.rotation = Quaternion.Slerp(startRot, targetRot, t);
            yield return null;
        }

        transform.position = targetSpot.position;
        transform.rotation = targetRot;
        Debug.Log("🎯 Plane safely positioned!");
        yield return new WaitForSeconds(0.3f);

        // Re-enable Bob, unparent him, and restore his default FPS Camera view
        if (playerFPSController != null && wingWalkSpot != null)
        {
            // Unparented first so the wing spot is used as a world pose rather than an offset from
            // the plane.
            playerFPSController.transform.SetParent(null);
            playerFPSController.gameObject.SetActive(true);
            
            CharacterController cc = playerFPSController.GetComponent<CharacterController>();
            // A CharacterController that is enabled overrides a direct position change, so it is
            // turned off around the teleport.
            if (cc != null) cc.enabled = false;

            playerFPSController.transform.position = wingWalkSpot.position;
            playerFPSController.transform.rotation = wingWalkSpot.rotation;

            if (cc != null) cc.enabled = true;

            // Reset Bob's custom animation overrides and camera back to FPS View
            playerFPSController.ToggleDialogueState(false);

            if (playerFPSController.playerCamera != null)
            {
                playerFPSController.playerCamera.gameObject.SetActive(true);
            }

            if (planeCamera != null)
            {
                planeCamera.gameObject.SetActive(false);
            }

            Debug.Log("🧍 Bob successfully unparented, teleported to wing, and FPS camera restored!");

            // Close out Plane health slider & OPEN BOSS HEALTH SLIDER!
            if (planeHealthSlider != null)
            {
                planeHealthSlider.gameObject.SetActive(false);
            }

            if (bossHealthBarObject != null)
            {
                bossHealthBarObject.SetActive(true);
            }

            if (MusicManager.Instance != null)
            {
                MusicManager.Instance.PlayBossMusic();
            }
            else
            {
                Debug.LogWarning("MusicManager instance was not found in the scene.");
            }

            // Bob stands on the wing: the cutscene conversation starts
            if (dialogueToTrigger != null)
            {
                dialogueToTrigger.Interact();
            }
        }
    }
}
