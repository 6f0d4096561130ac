/*
 * Drives the player's side of a volleyball match in two phases. While a serve is held, the ball is
 * pinned to the hand with physics off and the match timer paused, and a click launches it.
 * Otherwise a mouse press charges a hit; on release it sphere-casts forward and pushes the ball
 * with a force scaled by how long the button was held. Input is skipped while the dialogue panel
 * is up, during the manager's tutorial, or while preventClickThisFrame is set.
 */
using UnityEngine;

public class PlayerVolleyball : MonoBehaviour
{
    [Header("References")]
    public Transform ball;
    public Animator playerArmAnimator;
    public AudioSource audioSource;
    public AudioClip hitSound;

    [Header("Spike Settings")]
    public float maxChargeTime = 1.2f;
    public float baseForwardForce = 7f;
    public float baseUpwardForce = 4f;

    [Header("Serve Settings")]
    public Transform playerHand;
    public float serveForwardForce = 11f; // High forward thrust for the serve
    public float serveUpwardForce = 6f;   // Arc height for the serve

    [Header("Hit Reach Calibration")]
    public float hitReach = 3.5f;
    public float hitRadius = 1.2f;

    private float currentCharge;
    /// <summary>
    /// Set only by a press in the rally phase, so the click that fires a serve (that frame returns
    /// early) does not start a charge.
    /// </summary>
    private bool isCharging;
    private bool isHoldingServe = false;
    private Collider ballCollider;

    /// <summary>
    /// Cleared in LateUpdate, so once set it blocks input only for the rest of the current frame.
    /// </summary>
    [HideInInspector] public bool preventClickThisFrame = false;
    void Start()
    {
        if (ball != null)
        {
            ballCollider = ball.GetComponent<Collider>();
        }
    }

    /// <summary>
    /// Pauses the manager's timer and freezes the ball, so that Update can carry it on the hand
    /// until the player clicks.
    /// </summary>
    public void StartHoldingServe()
    {
        isHoldingServe = true;

        if (VolleyballManager.Instance != null)
            VolleyballManager.Instance.isTimerPaused = true;

        if (ball != null)
        {
            if (ballCollider == null) ballCollider = ball.GetComponent<Collider>();
            if (ballCollider != null) ballCollider.enabled = false;

            Rigidbody rb = ball.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Kinematic with zeroed velocities, so no leftover motion remains when the serve
                // releases the ball.
                rb.isKinematic = true;
                rb.linearVelocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
        }
    }

    void Update()
    {
        // 🛑 If the tutorial dialogue panel is active, skip this frame entirely!
        // It stops the player arm spin while leaving the whole game world fully alive!
        if (DialogueManager.Instance != null && DialogueManager.Instance.dialoguePanel.activeSelf)
            return;

        if (preventClickThisFrame) return;

        if (VolleyballManager.Instance != null && VolleyballManager.Instance.isTutorialActive) return;

        // --- PHASE 1: SERVE HOLDING STATE ---
        if (isHoldingServe)
        {
            if (ball != null && playerHand != null)
            {
                // Copied every frame while holding, so the ball follows the hand as it moves.
                ball.position = playerHand.position;
                ball.rotation = playerHand.rotation;
            }

            // Click to execute the serve!
            if (Input.GetMouseButtonDown(0))
            {
                isHoldingServe = false;

                if (VolleyballManager.Instance != null)
                {
                    VolleyballManager.Instance.isTimerPaused = false;
                    VolleyballManager.Instance.lastHitter = 1;
                }

                if (ball != null)
                {
                    if (ballCollider != null) ballCollider.enabled = true;

                    Rigidbody rb = ball.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        // The collider and physics are restored before the impulse, so the force
                        // takes effect.
                        rb.isKinematic = false;

                        // Separate, tunable variables for the Serve
                        Vector3 launchDir = transform.forward * serveForwardForce + Vector3.up * serveUpwardForce;
                        rb.AddForce(launchDir, ForceMode.Impulse);
                    }

                    if (playerArmAnimator)
                    {
                        playerArmAnimator.SetTrigger("Serve");
                    }

                    if (audioSource != null && hitSound != null)
                    {
                        audioSource.pitch = Random.Range(0.85f, 1.15f);
                        audioSource.PlayOneShot(hitSound);
                    }
                }
            }
            // The holding phase ends the frame here, so the same click cannot also start a charge
            // below.
            return;
        }

        // --- PHASE 2: ACTIVE RALLY SPIKING STATE ---
        if (Input.GetMouseButtonDown(0))
        {
            isCharging = true;
            currentCharge = 0f;
        }

        if (Input.GetMouseButton(0) && isCharging)
        {
            currentCharge += Time.deltaTime;
        }

        if (Input.GetMouseButtonUp(0) && isCharging)
        {
            TryToHitBall();
            isCharging = false;
        }
    }
    void LateUpdate()
    {
        preventClickThisFrame = false;
    }
    void TryToHitBall()
    {
        if (playerArmAnimator)
        {
            playerArmAnimator.SetTrigger("Hit");
        }

        // Only the first thing the sphere touches counts; if it is not tagged Ball, the swing
        // misses.
        if (Physics.SphereCast(transform.position, hitRadius, transform.forward, out RaycastHit hit, hitReach))
        {
            if (hit.collider.CompareTag("Ball"))
            {
                Rigidbody ballRb = hit.collider.GetComponent<Rigidbody>();
                if (ballRb != null)
                {
                    // Velocity is zeroed first, so the hit sets the ball's motion instead of
                    // adding to its incoming speed.
                    ballRb.linearVelocity = Vector3.zero; // Erase Serve momentum before spiking!
                    VolleyballManager.Instance.lastHitter = 1;

                    if (audioSource != null && hitSound != null)
                    {
                        audioSource.pitch = Random.Range(0.85f, 1.15f);
                        audioSource.PlayOneShot(hitSound);
                    }

                    // Charge maps to 0..1 over maxChargeTime, so holding longer than 1.2 seconds
                    // (by default) gives the same value as 1.2.
                    float forceMultiplier = Mathf.Clamp01(currentCharge / maxChargeTime);
                    Vector3 hitDirection = transform.forward;

                    // Above 0.92 (about 1.1 seconds held by default), the push is mostly upward: 4
                    // x 1.4 = 5.6 up and only 1.5 forward.
                    if (forceMultiplier > 0.92f)
                    {
                        Vector3 spikeForce = (Vector3.up * (baseUpwardForce * 1.4f)) + (hitDirection * 1.5f);
                        ballRb.AddForce(spikeForce, ForceMode.Impulse);
                    }
                    else
                    {
                        // Example: holding for 0.6 seconds gives 0.5, so the forward force is 7 +
                        // 5.5 = 12.5 and the upward force is 4 + 2 = 6.
                        float dynamicForward = baseForwardForce + (forceMultiplier * 11f);
                        float dynamicUpward = baseUpwardForce + (forceMultiplier * 4f);
                        ballRb.AddForce((hitDirection * dynamicForward) + (Vector3.up * dynamicUpward), ForceMode.Impulse);
                    }
                }
            }
        }
    }
}
