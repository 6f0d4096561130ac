/*
 * Runs a timed volleyball match as a scene-wide singleton. StartMatch resets score and clock,
 * shows the UI and an optional tutorial, and gives the first serve to the player. ScorePoint adds
 * to a tally, copies the player's count into the AI to scale its difficulty, and calls
 * ResetForServe so the scorer serves next. The clock counts down only while isTimerPaused is
 * false, which this class sets only when the AI is about to serve. At zero, EndMatch records the
 * result as dialogue flags, notifies the objective and cutscene systems, and disables the AI.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class VolleyballManager : MonoBehaviour
{
    /// <summary>
    /// Set to the last instance that ran Awake; other scripts reach the manager through it.
    /// </summary>
    public static VolleyballManager Instance;

    [Header("Match Settings")]
    public float matchDuration = 120f;
    
    private float currentTimer;
    public bool isMatchActive = false;
    public bool isTimerPaused = false;
    /// <summary>
    /// Reset to 0 on every serve reset; VolleyballAI writes 2 on its hits and serves.
    /// </summary>
    public int lastHitter = 0;

    [Header("Game Flow & UI")]
    public GameObject matchBoundaries; 
    public GameObject tutorialPanel; 
    
    /// <summary>
    /// While true, Update only waits for a click to dismiss the tutorial, and the clock does not
    /// run.
    /// </summary>
    [HideInInspector] public bool isTutorialActive = false;

    [Header("Scores")]
    public int playerScore = 0;
    public int aiScore = 0;

    [Header("UI References")]
    public GameObject gameUIContainer; 
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI popupText;

    [Header("Audio")]
    public AudioSource audioSource;       
    public AudioClip whistleSound;        

    [Header("References")]
    public VolleyballAI aiScript;
    public PlayerVolleyball playerScript;
    public Transform ball;

    void Awake()
    {
        Instance = this;
        if (gameUIContainer != null) gameUIContainer.SetActive(false);
        if (popupText != null) popupText.gameObject.SetActive(false);
        if (tutorialPanel != null) tutorialPanel.SetActive(false);
        
        // Ensure boundary walls are completely inactive during cutscene
        if (matchBoundaries != null) matchBoundaries.SetActive(false);
    }

    public void StartMatch()
    {
        currentTimer = matchDuration;
        playerScore = 0;
        aiScore = 0;
        
        isMatchActive = true;
        // Starts paused; ResetForServe(true, ...) below leaves it paused because the player serves
        // first.
        isTimerPaused = true; 

        if (gameUIContainer != null) gameUIContainer.SetActive(true);
        if (matchBoundaries != null) matchBoundaries.SetActive(true); 

        UpdateScoreUI();

        if (tutorialPanel != null)
        {
            tutorialPanel.SetActive(true);
            // The tutorial gate is raised only when a panel exists, so without one play proceeds
            // at once.
            isTutorialActive = true;
        }

        if (ObjectiveManager.Instance != null)
        {
            ObjectiveManager.Instance.StartVolleyballObjective();
        }

        ResetForServe(true, "MATCH START!"); 
    }

    void Update()
    {
        if (isTutorialActive)
        {
            if (Input.GetMouseButtonDown(0))
            {
                isTutorialActive = false;
                if (tutorialPanel != null) tutorialPanel.SetActive(false);
                // Marks the dismissing click for the player script through preventClickThisFrame.
                if (playerScript != null) playerScript.preventClickThisFrame = true; 
            }
            // Returning here keeps the timer frozen for as long as the tutorial is up.
            return;
        }

        if (isMatchActive && !isTimerPaused)
        {
            currentTimer -= Time.deltaTime;
            UpdateTimerUI();

            // Checked after UpdateTimerUI, so the final frame shows 00:00, since negative time is
            // clamped there.
            if (currentTimer <= 0)
            {
                EndMatch();
            }
        }
    }

    public void ScorePoint(bool playerScored, string reasonText)
    {
        // Points scored after the match ends are ignored, including their whistle.
        if (!isMatchActive) return; 

        if (audioSource != null && whistleSound != null)
        {
            audioSource.pitch = 1f; 
            audioSource.PlayOneShot(whistleSound);
        }

        if (playerScored)
        {
            playerScore++;
            // The AI reads this count to scale its move speed and hit power; the AI's own score
            // has no such effect.
            if (aiScript != null) aiScript.playerScore = playerScore;
        }
        else
        {
            aiScore++;
        }

        UpdateScoreUI();
        // Whoever scored serves next.
        ResetForServe(playerScored, reasonText);
    }

    void UpdateScoreUI()
    {
        if (scoreText != null) scoreText.text = playerScore.ToString() + " - " + aiScore.ToString();
    }

    void UpdateTimerUI()
    {
        // Example: 75.9 s gives minutes 1 and seconds 15, shown as 01:15.
        float safeTimer = Mathf.Max(0, currentTimer);
        int minutes = Mathf.FloorToInt(safeTimer / 60f);
        int seconds = Mathf.FloorToInt(safeTimer - minutes * 60);
        if (timerText != null) timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }
    public void ResetForServe(bool playerServesNext, string message)
    {
        // Clears the last hitter so the new rally starts with no hitter recorded.
        lastHitter = 0;
        StartCoroutine(ShowPopup(message, 1.5f));

        if (ball != null)
        {
            Rigidbody ballRb = ball.GetComponent<Rigidbody>();
            if (ballRb != null)
            {
                ballRb.linearVelocity = Vector3.zero;
                ballRb.angularVelocity = Vector3.zero;
            }
        }

        if (playerServesNext)
        {
            if (playerScript != null) playerScript.StartHoldingServe();
        }
        else
        {
            // The clock resumes only on this branch; a player serve leaves isTimerPaused as it
            // was.
            isTimerPaused = false;
            if (aiScript != null) aiScript.StartServeDelay();
        }
    }

    IEnumerator ShowPopup(string message, float duration)
    {
        // Without a popup label the coroutine ends at once.
        if (popupText == null) yield break;
        popupText.text = message;
        popupText.gameObject.SetActive(true);
        yield return new WaitForSeconds(duration);
        popupText.gameObject.SetActive(false);
    }

    private void EndMatch()
    {
        isMatchActive = false;
        
        // Turn off boundary walls so the player can freely walk out of bounds later
        if (matchBoundaries != null) matchBoundaries.SetActive(false); 

        if (audioSource != null && whistleSound != null)
        {
            audioSource.pitch = 1f;
            audioSource.PlayOneShot(whistleSound);
        }
        
        // A tie first picks the AI-wins message and is then overridden with the draw text.
        string resultMsg = (playerScore > aiScore) ? "PLAYER WINS!!" : "STUPID NPC WINS!!";
        if (playerScore == aiScore) resultMsg = "DRAW!";
        
        if (scoreText != null) scoreText.text = resultMsg; 
        StartCoroutine(ShowPopup("MATCH OVER!", 5f)); 

        // Below, exactly one of the three outcome flags is set true and the other two false.
        DialogueManager.SetFlag("VolleyballFinished", true);

        if (playerScore > aiScore)
        {
            DialogueManager.SetFlag("VolleyWon", true);
            DialogueManager.SetFlag("VolleyDraw", false);
            DialogueManager.SetFlag("VolleyLost", false);

            if (ObjectiveManager.Instance != null)
            {
                // Only a win completes the volleyball objective.
                ObjectiveManager.Instance.CompleteVolleyballObjective();
            }
        }
        else if (playerScore == aiScore)
        {
            DialogueManager.SetFlag("VolleyWon", false);
            DialogueManager.SetFlag("VolleyDraw", true);
            DialogueManager.SetFlag("VolleyLost", false);
        }
        else
        {
            DialogueManager.SetFlag("VolleyWon", false);
            DialogueManager.SetFlag("VolleyDraw", false);
            DialogueManager.SetFlag("VolleyLost", true);
        }

        StartCoroutine(CloseUIAfterDelay());

        // Searches inactive objects too, so a disabled coordinator is still found.
        CutsceneCoordinator coordinator = FindFirstObjectByType<CutsceneCoordinator>(FindObjectsInactive.Include);
        if (coordinator != null) coordinator.CheckDoubleWinCondition();

        // Deactivating the AI stops its FixedUpdate and its running coroutines.
        if (aiScript != null) aiScript.gameObject.SetActive(false);
    }

    IEnumerator CloseUIAfterDelay()
    {
        // Hides the match UI container 0.3 s after the match ends.
        yield return new WaitForSeconds(0.3f); 
        if (gameUIContainer != null) gameUIContainer.SetActive(false);
    }
}
