/*
 * Runs the sun boss's attack loop. While idle, a countdown runs; when it expires, one of three
 * attacks is picked at random, an animator trigger fires, and delayed invokes make the attack
 * spawn fireballs and then return the boss to idle. Attacks aim at the player from the mouth or
 * from both hands. Every projectile goes through one spawn helper, which points it along its
 * direction and passes that direction to a BossFireball component if the prefab has one.
 */
using UnityEngine;

public class SunBossAI : MonoBehaviour
{
    public enum AttackState { Idle, RingOfFire, BigFireball, HandWave }

    [Header("AI State")]
    public AttackState currentAttack = AttackState.Idle;
    public float timeBetweenAttacks = 3.0f;
    private float attackTimer;
    /// <summary>
    /// Guards ExecuteAttackByState so the attack fires once, even if both an animation event and
    /// the delayed invoke call it.
    /// </summary>
    private bool hasExecutedAttack = false;

    [Header("References")]
    public Transform playerTarget;
    public Animator sunAnimator;

    [Header("Fireball Prefabs")]
    public GameObject regularFireballPrefab;
    public GameObject bigFireballPrefab;

    [Header("Spawn Vectors")]
    public Transform centerMouthSpawn;       // Front face of the sun sphere
    public Transform leftHandSpawn;          // Left tentacle tip coordinate
    public Transform rightHandSpawn;         // Right tentacle tip coordinate

    [Header("3D Attack Customization")]
    [Range(6, 24)] public int ringFireballCount = 12;
    public float ringSpreadFactor = 0.2f;
    public float waveSpreadAngle = 40f;
    public int waveFireballCount = 5;

    void Start()
    {
        attackTimer = timeBetweenAttacks;

        // Failsafe if the target was not assigned in the Inspector
        if (playerTarget == null)
        {
            // Falls back to the object tagged Player; if none exists, the boss stays idle, since
            // Update needs a target.
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null) playerTarget = playerObj.transform;
        }
    }

    void Update()
    {
        // Wait while an attack is running or there is no target
        if (currentAttack != AttackState.Idle || playerTarget == null) return;

        // The countdown runs only while idle, so the gap between attacks is counted from when the
        // last attack ended.
        attackTimer -= Time.deltaTime;

        if (attackTimer <= 0f)
        {
            ChooseRandomAttack();
        }
    }

    void ChooseRandomAttack()
    {
        // The integer overload excludes the upper bound, so the result is 1, 2 or 3, one per
        // attack case.
        int randomAttack = Random.Range(1, 4);
        attackTimer = timeBetweenAttacks;
        hasExecutedAttack = false;

        switch (randomAttack)
        {
            case 1:
                currentAttack = AttackState.RingOfFire;
                if (sunAnimator != null) sunAnimator.SetTrigger("TriggerRing");
                break;
            case 2:
                currentAttack = AttackState.BigFireball;
                if (sunAnimator != null) sunAnimator.SetTrigger("TriggerBigFireball");
                break;
            case 3:
                currentAttack = AttackState.HandWave;
                if (sunAnimator != null) sunAnimator.SetTrigger("TriggerWave");
                break;
        }

        // Fallback safety timers to ensure attacks fire mechanically
        Invoke(nameof(ExecuteAttackByState), 0.5f);
        // Returns the boss to idle 2.5 seconds after the choice; with the 3 second default, and if
        // nothing ends the attack sooner, the next attack is picked about 5.5 seconds after this
        // one.
        Invoke(nameof(AnimEvent_EndAttack), 2.5f);
    }

    public void ExecuteAttackByState()
    {
        if (hasExecutedAttack) return;
        hasExecutedAttack = true;

        switch (currentAttack)
        {
            case AttackState.RingOfFire: TriggerRingOfFire(); break;
            case AttackState.BigFireball: TriggerBigFireball(); break;
            case AttackState.HandWave: TriggerHandWave(); break;
        }
    }

    // =========================================================
    // --- 100% AXIS-AGNOSTIC ATTACK LOADERS ---
    // =========================================================

    public void TriggerRingOfFire()
    {
        if (playerTarget == null || centerMouthSpawn == null) return;

        // Ring offsets are built in the plane perpendicular to this aim direction, so the ring
        // surrounds the line to the player whichever way the boss faces.
        Vector3 baseAimDir = (playerTarget.position - centerMouthSpawn.position).normalized;
        Quaternion lookRotation = Quaternion.LookRotation(baseAimDir);

        for (int i = 0; i < ringFireballCount; i++)
        {
            // With 12 fireballs, each one sits 30 degrees further around the circle.
            float angleDegrees = i * (360f / ringFireballCount);
            Vector3 localCirclePos = new Vector3(Mathf.Cos(angleDegrees * Mathf.Deg2Rad), Mathf.Sin(angleDegrees * Mathf.Deg2Rad), 0f);

            Vector3 worldCircleOffset = lookRotation * localCirclePos;
            // A unit offset scaled by 0.2 tilts each shot about 11.3 degrees off the aim line, so
            // the ring widens as it travels.
            Vector3 scatterDir = (baseAimDir + worldCircleOffset * ringSpreadFactor).normalized;

            SpawnProjectile(regularFireballPrefab, centerMouthSpawn.position, scatterDir);
        }
    }

    public void TriggerBigFireball()
    {
        if (playerTarget == null || centerMouthSpawn == null) return;

        Vector3 aimDirection = (playerTarget.position - centerMouthSpawn.position).normalized;
        SpawnProjectile(bigFireballPrefab, centerMouthSpawn.position, aimDirection);
    }

    public void TriggerHandWave()
    {
        // A missing hand point falls back to the boss's own position.
        SpawnFanSpread(leftHandSpawn != null ? leftHandSpawn : transform);
        SpawnFanSpread(rightHandSpawn != null ? rightHandSpawn : transform);
    }

    private void SpawnFanSpread(Transform handOrigin)
    {
        if (playerTarget == null) return;

        Vector3 baseAimDir = (playerTarget.position - handOrigin.position).normalized;
        // With the defaults of 40 degrees and 5 fireballs, the shots go at -20, -10, 0, 10 and 20
        // degrees around world up from the aim line.
        float startAngle = -(waveSpreadAngle / 2f);
        float step = waveSpreadAngle / (waveFireballCount - 1);

        for (int i = 0; i < waveFireballCount; i++)
        {
            Vector3 rotatedDir = Quaternion.AngleAxis(startAngle + (step * i), Vector3.up) * baseAimDir;
            SpawnProjectile(regularFireballPrefab, handOrigin.position, rotatedDir);
        }
    }

    private void SpawnProjectile(GameObject prefab, Vector3 origin, Vector3 direction)
    {
        if (prefab == null) return;
        GameObject spawnedFB = Instantiate(prefab, origin, Quaternion.LookRotation(direction));
        BossFireball fbComponent = spawnedFB.GetComponent<BossFireball>();
        if (fbComponent != null) fbComponent.SetupFireball(direction);
    }

    public void AnimEvent_EndAttack()
    {
        currentAttack = AttackState.Idle;
    }
}
