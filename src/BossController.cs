using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boss state machine: health, the phase 2 switch, timed stuns, and the credits fade-in on defeat.
/// </summary>
public class BossController : MonoBehaviour
{
    public enum BossState
    {
        Intro,
        Phase1,
        Phase2,
        Stunned,
        Defeated
    }

    [Header("Stats")]
    public string bossName = "The Guardian";
    public float maxHealth = 300f;
    
    [Header("States")]
    public BossState currentState = BossState.Intro;
    public float currentHealth;

    [Header("Combat Settings")]
    public float temperatureDamage = 15f;                   // Temperature damage applied to the player on contact
    public float phaseTwoThreshold = 0.5f;                  // At 50% HP, boss enters Phase 2

    [Header("UI Integration")]
    [Tooltip("Drag your Canvas UI Slider here.")]
    public Slider healthBarSlider;

    [Header("Credits UI")]
    public CanvasGroup creditsPanel;

    private bool isDead = false;
    private float stunTimer = 0f;
    /// <summary>
    /// Holds the phase to resume after a stun; TakeDamage also updates it so a phase change during
    /// a stun is kept.
    /// </summary>
    private BossState stateBeforeStun = BossState.Phase1; // Tracks where to resume after stun

    void Start()
    {
        currentHealth = maxHealth;
        if (healthBarSlider != null)
        {
            healthBarSlider.maxValue = maxHealth;
            healthBarSlider.value = currentHealth;
            healthBarSlider.gameObject.SetActive(false); // Hidden until the boss fight actually starts
        }
    }

    void Update()
    {
        // Defeated also stops the stun countdown.
        if (isDead) return; // Stop all brainwaves if the Guardian is defeated

        // 1. Check for Stun FIRST. Boss freezes in place if stunned.
        if (currentState == BossState.Stunned)
        {
            stunTimer -= Time.deltaTime;

            // Once the timer hits 0, snap back to where she left off!
            if (stunTimer <= 0f)
            {
                currentState = stateBeforeStun;
                Debug.Log($"⚠️ {bossName} recovered from stun!");
            }
            return; // Skips movement checks while stunned
        }

        // 2. Run Normal AI if not stunned
        switch (currentState)
        {
            case BossState.Phase1:
                ExecutePhaseOneAI();
                break;

            case BossState.Phase2:
                ExecutePhaseTwoAI();
                break;
        }
    }

    // 🎯 Called by your Elemental Slot Machine when a Wind/Earth combo is matched!
    public void ApplyStun(float duration)
    {
        // An Intro boss cannot be stunned; stunning while already stunned restarts the timer but
        // keeps the phase that was saved first.
        if (isDead || currentState == BossState.Intro) return;

        // Remember which phase she was in so she doesn't reset to Phase 1!
        if (currentState != BossState.Stunned)
        {
            stateBeforeStun = currentState;
        }

        currentState = BossState.Stunned;
        stunTimer = duration;
    }

    private void ExecutePhaseOneAI()
    {

    }

    private void ExecutePhaseTwoAI()
    {

    }

    public void TakeDamage(float damage)
    {
        if (isDead)
        {
            Debug.Log($"🛡️ DAMAGE BLOCKED! isDead: {isDead} | State: {currentState}");
            return;
        }

        currentHealth -= damage;
        Debug.Log($"🎯 {bossName} hit! Health: {currentHealth}/{maxHealth}");

        // 🎯 UPDATE THE CANVAS UI SLIDER BAR HERE!
        if (healthBarSlider != null)
        {
            healthBarSlider.value = currentHealth;
        }

        // Also checks stateBeforeStun so crossing the threshold while stunned still moves the
        // resume target to Phase 2; with 300 max and 0.5 the switch happens at 150 or less.
        if (currentState == BossState.Phase1 || (currentState == BossState.Stunned && stateBeforeStun == BossState.Phase1))
        {
            if (currentHealth / maxHealth <= phaseTwoThreshold)
            {
                stateBeforeStun = BossState.Phase2;

                // A stunned boss stays stunned and goes to Phase 2 when the stun ends.
                if (currentState != BossState.Stunned)
                {
                    currentState = BossState.Phase2;
                }

                Debug.Log("⚠️ BOSS ENTERING PHASE 2!");
            }
        }

        // Health can go below zero; isDead makes sure DefeatBoss runs only once.
        if (currentHealth <= 0f)
        {
            DefeatBoss();
        }
    }

    public void StartBattle() // for the cutscene trigger!
    {
        currentState = BossState.Phase1;
        Debug.Log($"{bossName} Battle Started! Entering Phase 1.");
    }

    // 👉 Toggles on the Health Slider and starts the boss music
    public void ShowHealthBar()
    {
        if (healthBarSlider != null)
        {
            healthBarSlider.gameObject.SetActive(true);
        }

        if (MusicManager.Instance != null)
        {
            MusicManager.Instance.PlayBossMusic();
        }
    }

    private void DefeatBoss()
    {
        isDead = true;
        currentState = BossState.Defeated;

        // Hide health bar on victory
        if (healthBarSlider != null)
        {
            healthBarSlider.gameObject.SetActive(false);
        }

        if (MusicManager.Instance != null)
        {
            MusicManager.Instance.StopBossMusic();
        }

        if (BossBattleManager.Instance != null)
        {
            BossBattleManager.Instance.OnBossDefeated();
        }

        if (creditsPanel != null)
        {
            creditsPanel.gameObject.SetActive(true);
            StartCoroutine(FadeInCredits());
        }

        // The boss object is destroyed 4 s after death while the fade lasts 3 s; the coroutine
        // runs on this object.
        Destroy(gameObject, 4.0f);
    }

    private IEnumerator FadeInCredits()
    {
        float timer = 0f;
        float fadeDuration = 3.0f;

        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            creditsPanel.alpha = Mathf.Lerp(0f, 1f, timer / fadeDuration);
            yield return null;
        }
    }

    /// <summary>
    /// Balloons can hit as solid colliders or as triggers, so both paths call TakeDamage.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        // Check if we hit an object with our WaterBalloonProjectile script
        WaterBalloonProjectile balloon = collision.gameObject.GetComponent<WaterBalloonProjectile>();

        if (balloon != null)
        {
            TakeDamage(balloon.damage);
        }
    }

    // We also need this trigger just in case the balloon is "Is Trigger" instead of physical!
    void OnTriggerEnter(Collider other)
    {
        // 🛡️ Turn off contact damage to the player if boss is stunned or defeated
        if (other.CompareTag("Player") && currentState != BossState.Stunned && !isDead)
        {
            IceCounter iceCounter = other.GetComponent<IceCounter>();
            if (iceCounter != null)
            {
                iceCounter.ChangeTemp(temperatureDamage);
            }
        }

        WaterBalloonProjectile balloon = other.GetComponent<WaterBalloonProjectile>();
        if (balloon != null)
        {
            TakeDamage(balloon.damage);
        }
    }
}
