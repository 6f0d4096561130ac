using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Owns the timed egg match: tutorial gate, countdown, a random chef score, the UI, and the result
/// flags read by dialogue.
/// </summary>
public class EggMinigameManager : MonoBehaviour
{
    public static EggMinigameManager Instance;

    [Header("Match Settings")]
    public float matchDuration = 120f; // 2 Minutes
    private float currentTimer;
    public bool isMatchActive;

    [Header("Scores")]
    public int playerScore;
    public int chefScore;

    [Header("UI Containers & Text")]
    public GameObject eggGameUIContainer; // 🔥 Holds Score, Timer, and Popup
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI popupText;

    [Header("Camera & Controls References")]
    public GameObject eggMinigameCamera; // The 2D perspective camera
    private SimpleFPSController playerFPSController; 
    private float chefScoreTimer;

    [Header("Tutorial")]
    public GameObject tutorialPanel;
    private bool isWaitingForTutorialClick;

    void Awake()
    {
        Instance = this;
        playerFPSController = FindFirstObjectByType<SimpleFPSController>();
        
        // Hide minigame UI and cameras on start
        if (eggGameUIContainer != null) eggGameUIContainer.SetActive(false);
        if (popupText != null) popupText.gameObject.SetActive(false);
        if (eggMinigameCamera != null) eggMinigameCamera.SetActive(false);
        
        // Hide the tutorial panel on start
        if (tutorialPanel != null) tutorialPanel.SetActive(false);
    }

    public void StartEggBattle()
    {
        // The timer is set here so the tutorial shows the full duration; DelayedStart sets it
        // again.
        currentTimer = matchDuration;
        UpdateTimerUI();

        // Check if there is a tutorial panel assigned
        if (tutorialPanel != null)
        {
            tutorialPanel.SetActive(true);
            // Update then waits only for Space and ignores the match clock until it is pressed.
            isWaitingForTutorialClick = true;
            // We pause minigame logic until the player clicks
        }
        else
        {
            // If no tutorial panel is assigned, start the game immediately with a normal physics delay
            StartCoroutine(DelayedStart());
        }
        if (ObjectiveManager.Instance != null)
        {
            // This prints the text at the very top of the screen
            ObjectiveManager.Instance.StartEggObjective();
        }
    }

    private IEnumerator DelayedStart()
    {
        // Wait for the current physics step to finish or just one frame gap
        yield return new WaitForEndOfFrame();

        // Initialize clean values
        playerScore = 0;
        chefScore = 0;
        currentTimer = matchDuration;
        chefScoreTimer = 0f;
        isMatchActive = true;

        // 🔥 1. Turn off the main FPS Camera, freeze player, and enable the 2D Perspective Camera
        if (playerFPSController != null && playerFPSController.playerCamera != null)
        {
            playerFPSController.playerCamera.gameObject.SetActive(false);
            // Reuses the dialogue lock to freeze player movement during the match.
            playerFPSController.ToggleDialogueState(true); // Locks player movement and controls
        }
        if (eggMinigameCamera != null) eggMinigameCamera.SetActive(true);

        // 🔥 2. Show the entire UI Holder at once
        if (eggGameUIContainer != null) eggGameUIContainer.SetActive(true);
        
        // Let the score text auto-size to fit
        if (scoreText != null) 
        {
            scoreText.enableAutoSizing = true;
        }

        UpdateScoreUI();
        StartCoroutine(ShowPopup("EGG BATTLE START!", 2f));
    }

    void Update()
    {
        // 1. If waiting on tutorial, check for spacebar input
        if (isWaitingForTutorialClick)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                isWaitingForTutorialClick = false;
                if (tutorialPanel != null) tutorialPanel.SetActive(false);
                
                // Trigger the matching sequence
                StartCoroutine(DelayedStart());
            }
            return;
        }

        if (isMatchActive == false) return;

        currentTimer -= Time.deltaTime;
        UpdateTimerUI();

        // The match ends in the frame the timer reaches zero, before the chef can score that
        // frame.
        if (currentTimer <= 0f)
        {
            EndMatch();
            return;
        }

        chefScoreTimer += Time.deltaTime;
        // Resetting to zero rather than subtracting drops the excess, so over 120s the chef scores
        // 11 or 12 times.
        if (chefScoreTimer >= 10.0f) // Chef scores every 10 seconds
        {
            chefScoreTimer = 0f;
            CalculateChefRandomScore();
        }
    }

    private void CalculateChefRandomScore()
    {
        // Equal chance to get -1 (Overcooked/Burnt/Dropped), 3, 5, or 7
        int[] outcomes = { -1, 3, 5, 7 };
        int earnedPoints = outcomes[Random.Range(0, outcomes.Length)];

        chefScore += earnedPoints;
        UpdateScoreUI();
        
        // Only 5 and 7 count as a masterpiece; 3 shows the messed-up text even though it adds
        // points.
        string logMsg = (earnedPoints > 3) ? "Chef cooked a masterpiece!" : "Chef messed up!";
        StartCoroutine(ShowPopup(logMsg, 1.0f));
    }

    public void AddPlayerPoints(int points, string reason)
    {
        // Points arriving outside a match, such as from an egg landing after time ran out, are
        // ignored.
        if (isMatchActive == false) return;

        playerScore += points;
        UpdateScoreUI();
        // Signed, so a penalty reads "-1 PTS" and a gain "+3 PTS".
        StartCoroutine(ShowPopup($"{reason} {points:+0;-0} PTS", 1.5f));
    }

    private void UpdateScoreUI()
    {
        if (scoreText != null)
        {
            scoreText.text = $"YOU: {playerScore}  |  CHEF: {chefScore}";
        }
    }

    private void UpdateTimerUI()
    {
        // Clamped so the last frame's overshoot below zero still shows 00:00.
        float safeTimer = Mathf.Max(0, currentTimer);
        int minutes = Mathf.FloorToInt(safeTimer / 60f);
        int seconds = Mathf.FloorToInt(safeTimer % 60f);
        if (timerText != null)
        {
            timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }
    }

    /// <summary>
    /// Overlapping popups share one text; an earlier coroutine can hide a newer message when its
    /// own wait ends.
    /// </summary>
    public IEnumerator ShowPopup(string message, float duration)
    {
        if (popupText == null) yield break;
        popupText.text = message;
        popupText.gameObject.SetActive(true);
        yield return new WaitForSeconds(duration);
        popupText.gameObject.SetActive(false);
    }

    private void EndMatch()
    {
        isMatchActive = false;

        // 🔥 Restore the player camera, objects, and controls
        if (playerFPSController != null && playerFPSController.playerCamera != null)
        {
            playerFPSController.playerCamera.gameObject.SetActive(true);
            playerFPSController.ToggleDialogueState(false); // Unlocks controls
        }
        if (eggMinigameCamera != null) eggMinigameCamera.SetActive(false);

        // 🔥 GLOBAL FINISH MARKER: Tells the entire game the egg battle has been concluded!
        DialogueManager.SetFlag("EggBattleFinished", true);

        string resultMsg;
        // Exactly one of EggWon, EggDraw and EggLost is true after every match.
        if (playerScore > chefScore)
        {
            resultMsg = "YOU WIN! 🍳";
            DialogueManager.SetFlag("EggWon", true);
            DialogueManager.SetFlag("EggDraw", false);
            DialogueManager.SetFlag("EggLost", false);

            if (ObjectiveManager.Instance != null)
            {
                ObjectiveManager.Instance.CompleteEggObjective();
            }
        }
        else if (playerScore == chefScore)
        {
            resultMsg = "DRAW!";
            DialogueManager.SetFlag("EggWon", false);
            DialogueManager.SetFlag("EggDraw", true);
            DialogueManager.SetFlag("EggLost", false);
        }
        else
        {
            resultMsg = "YOU LOST!";
            DialogueManager.SetFlag("EggWon", false);
            DialogueManager.SetFlag("EggDraw", false);
            DialogueManager.SetFlag("EggLost", true);
        }

        // Show end game report right on the now restored camera view
        if (scoreText != null) scoreText.text = resultMsg;

        // Hide the whole minigame UI after a short delay
        StartCoroutine(CloseUIAfterDelay());
        // 🔥 Directly trigger double win checking immediately when the egg minigame ends
        CutsceneCoordinator coordinator = FindFirstObjectByType<CutsceneCoordinator>(FindObjectsInactive.Include);
        if (coordinator != null)
        {
            coordinator.CheckDoubleWinCondition();
        }
    }

    private IEnumerator CloseUIAfterDelay()
    {
        yield return new WaitForSeconds(3f);
        if (eggGameUIContainer != null) eggGameUIContainer.SetActive(false);
    }
}
