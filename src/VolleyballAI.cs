/*
 * Drives a computer volleyball opponent with physics. Each fixed step it either chases and strikes
 * the ball while the ball is on its half of the net, or drifts back to the middle of its bounds.
 * Speed and hit power rise with playerScore, which VolleyballManager writes after each player
 * point. Serving runs as a coroutine that holds the ball kinematically above the serve spot,
 * waits, then launches it. Hits and serves both set lastHitter to 2 on VolleyballManager.Instance
 * and start a 0.8 s cooldown.
 */
using UnityEngine;
using System.Collections;

public class VolleyballAI : MonoBehaviour
{
    [Header("Game State")]
    public bool isMatchActive = false;

    [Header("Court Alignment")]
    [Tooltip("Check True if AI stands on the positive X side of the net. Check False if on the negative X side.")]
    public bool aiIsOnPositiveXSide = true; 

    [Header("AI Base Stats")]
    public float baseMoveSpeed = 4f;
    public float jumpForce = 6f; 
    public float aiReach = 2.5f;
    public Transform ball;
    public Transform net;
    public int playerScore = 0;

    [Header("Court Boundaries")]
    public float minX, maxX;
    public float minZ, maxZ;

    [Header("Audio & Animation")]
    public AudioSource audioSource;
    public AudioClip hitSound;
    public Animator aiAnimator; 

    private Rigidbody rb;
    private bool isGrounded = true;
    private float hitCooldown = 0f;
    /// <summary>
    /// Sign of the X direction used for hits and serves: -1 when standing on positive X, +1
    /// otherwise.
    /// </summary>
    private float dirMultiplier = -1f; 

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        dirMultiplier = aiIsOnPositiveXSide ? -1f : 1f;
    }

    void FixedUpdate()
    {
        // Nothing moves and the cooldown does not tick until the match is active and a ball is
        // assigned.
        if (!isMatchActive || ball == null) return;
        
        hitCooldown -= Time.fixedDeltaTime;

        // Example: playerScore 4 gives 4 + 4 * 0.5 = 6 units/s chase speed; return-to-center moves
        // at half of this.
        float currentMoveSpeed = baseMoveSpeed + (playerScore * 0.5f);
        // A ball exactly at the net's X counts as the other side, so the AI retreats.
        bool ballIsOnAiSide = aiIsOnPositiveXSide ? (ball.position.x > net.position.x) : (ball.position.x < net.position.x);

        if (ballIsOnAiSide)
        {
            TrackBall(currentMoveSpeed);
            CheckForHit();
        }
        else
        {
            ReturnToCenter(currentMoveSpeed);
        }
    }

    void TrackBall(float speed)
    {
        // Keeps the body's own height so only X and Z follow the ball; vertical motion comes from
        // Jump and gravity.
        Vector3 targetPos = new Vector3(ball.position.x, rb.position.y, ball.position.z);
        
        targetPos.x = Mathf.Clamp(targetPos.x, Mathf.Min(minX, maxX), Mathf.Max(minX, maxX));
        targetPos.z = Mathf.Clamp(targetPos.z, Mathf.Min(minZ, maxZ), Mathf.Max(minZ, maxZ));

        // MoveTowards never overshoots, so each step covers at most speed * fixedDeltaTime toward
        // the clamped target.
        Vector3 nextPos = Vector3.MoveTowards(rb.position, targetPos, speed * Time.fixedDeltaTime);
        rb.MovePosition(nextPos);

        // Jumps only when the ball is more than 2 units above, within 4 units in straight-line
        // distance, and the AI is grounded.
        if (ball.position.y > rb.position.y + 2f && Vector3.Distance(rb.position, ball.position) < 4f && isGrounded)
        {
            Jump();
        }
    }

    void ReturnToCenter(float speed)
    {
        // Midpoint of the bounds, e.g. minX 2 and maxX 10 give X 6.
        Vector3 centerPos = new Vector3((minX + maxX) / 2f, rb.position.y, (minZ + maxZ) / 2f);
        Vector3 nextPos = Vector3.MoveTowards(rb.position, centerPos, speed * 0.5f * Time.fixedDeltaTime);
        rb.MovePosition(nextPos);
    }

    void Jump()
    {
        // The grounded check is repeated here because ServeRoutine calls Jump without testing
        // isGrounded.
        if (isGrounded && rb != null)
        {
            rb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
            isGrounded = false;
        }
    }

    void CheckForHit()
    {
        float distance = Vector3.Distance(rb.position, ball.position);
        // The cooldown stops the AI from hitting again on following physics steps while the ball
        // is still within reach.
        if (distance <= aiReach && hitCooldown <= 0)
        {
            Rigidbody ballRb = ball.GetComponent<Rigidbody>();
            
            if (ballRb != null)
            {
                // Zeroing velocity first makes the shot depend only on the impulse below, not on
                // the ball's incoming motion.
                ballRb.linearVelocity = Vector3.zero;
                if (VolleyballManager.Instance != null) VolleyballManager.Instance.lastHitter = 2; 

                if (audioSource != null && hitSound != null)
                {
                    audioSource.pitch = Random.Range(0.85f, 1.2f);
                    audioSource.PlayOneShot(hitSound);
                }

                if (aiAnimator) aiAnimator.SetTrigger("Hit");

                float sideVariation = Random.Range(-0.3f, 0.3f); 
                // Example: dirMultiplier -1 and sideVariation 0.3 give (-1, 0.6, 0.3), normalized
                // to about (-0.83, 0.50, 0.25).
                Vector3 hitDir = new Vector3(dirMultiplier, 0.6f, sideVariation).normalized;

                // Example: playerScore 5 gives an impulse of 10 + 5 * 0.4 = 12.
                float aiHitPower = 10f + (playerScore * 0.4f); 
                ballRb.AddForce(hitDir * aiHitPower, ForceMode.Impulse);
                hitCooldown = 0.8f;
            }
        }
    }

    IEnumerator ServeRoutine()
    {
        // X is maxX shifted by one unit against dirMultiplier and Z is the court's middle; the AI
        // is placed there directly.
        Vector3 serveSpot = new Vector3(maxX - (1f * dirMultiplier), rb.position.y, (minZ + maxZ) / 2f);
        transform.position = serveSpot;
        ball.position = serveSpot + (Vector3.up * 2.5f);

        Rigidbody ballRb = ball.GetComponent<Rigidbody>();
        if (ballRb != null)
        {
            ballRb.linearVelocity = Vector3.zero;
            ballRb.angularVelocity = Vector3.zero;
            // Kinematic so the ball hangs 2.5 units above the serve spot during the wait instead
            // of falling.
            ballRb.isKinematic = true; 
        }

        yield return new WaitForSeconds(1.5f);

        // If the match ended during the wait, the ball stays kinematic and no serve is made.
        if (!isMatchActive) yield break;

        if (ballRb != null)
        {
            ballRb.isKinematic = false;
            if (VolleyballManager.Instance != null) VolleyballManager.Instance.lastHitter = 2; 

            if (audioSource != null && hitSound != null)
            {
                audioSource.pitch = Random.Range(0.85f, 1.2f);
                audioSource.PlayOneShot(hitSound);
            }

            if (aiAnimator) aiAnimator.SetTrigger("Serve");

            // Mix underhand and jump serve patterns
            if (Random.value > 0.4f)
            {
                // About 60% of serves: an impulse of 8 along dirMultiplier and 6 upward.
                ballRb.AddForce(new Vector3(dirMultiplier * 8f, 6f, 0f), ForceMode.Impulse);
            }
            else
            {
                // The other 40%: a flatter, faster serve with random sideways spread, plus a jump
                // if grounded.
                Jump();
                ballRb.AddForce(new Vector3(dirMultiplier * 13f, 4.5f, Random.Range(-1f, 1f)), ForceMode.Impulse);
            }
        }
        // The cooldown is set even when the ball has no Rigidbody, which blocks an immediate hit
        // after the serve.
        hitCooldown = 0.8f;
    }

    /// <summary>
    /// With a manager present, the manager resets the match and picks the server; otherwise the AI
    /// serves directly.
    /// </summary>
    public void StartMatch()
    {
        isMatchActive = true;

        if (VolleyballManager.Instance != null)
        {
            VolleyballManager.Instance.StartMatch();
        }
        else
        {
            StartServeDelay();
        }
    }

    public void StartServeDelay()
    {
        StartCoroutine(ServeRoutine());
    }

    void OnCollisionEnter(Collision collision)
    {
        // Grounded is restored by contact with an object tagged Ground or whose name contains
        // Floor; other collisions leave it false.
        if (collision.gameObject.CompareTag("Ground") || collision.gameObject.name.Contains("Floor"))
        {
            isGrounded = true;
        }
    }
}
