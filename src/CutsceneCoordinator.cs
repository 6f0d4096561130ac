using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

[System.Serializable]
public class SceneEvent
{
    public string eventID; // e.g., "SunAngry"
    [Tooltip("Leave this blank if it's just an instant teleport!")]
    public PlayableDirector director; // The cinematic to play
    [Tooltip("The Bob that gets turned OFF")]
    public GameObject playerToDeactivate;
    [Tooltip("The new Bob that gets turned ON")]
    public GameObject playerToActivate;
}

/// <summary>
/// Runs named scene events: it can play a Timeline and then swap which player object is active.
/// </summary>
public class CutsceneCoordinator : MonoBehaviour
{
    [Header("Scene & Cutscene Events")]
    public List<SceneEvent> sceneEvents;

    private SceneEvent activeEvent;
    private bool sunCutscenePlayed = false; 

    // Called by DogGameController, VolleyballGameManager, or DoorInteractable 
    public void CheckDoubleWinCondition()
    {
        // 🛡️ FUSE CHECK: If the sequence has already been played, safely abort!
        if (sunCutscenePlayed) return; 

        // Bob flips a switch at his house to say he won and finished his duty
        bool eggWon = DialogueManager.GetFlag("EggWon");
        bool volleyWon = DialogueManager.GetFlag("VolleyWon");

        // 🔥 HE WON BOTH! Trigger the Sun finale (but only ONE time!)
        if (eggWon && volleyWon)
        {
            // Set before TriggerEvent so a second call can never fire the finale again.
            sunCutscenePlayed = true; // 💣 Blow the fuse so it never plays again
            TriggerEvent("SunAngry"); // Plays Teleport + Cinemachine brain logic
            ObjectiveManager.Instance.SetDefaultObjective("- Check whats going on");
        }
    }

    public void CheckRemainingFires()
    {
        // Find all fires still tagged in the scene
        GameObject[] remainingFires = GameObject.FindGameObjectsWithTag("Fire");

        // Done only when no Fire-tagged object is left.
        if (remainingFires.Length == 0)
        {
            DialogueManager.SetFlag("AllFiresOut", true);
            Debug.Log("🔥 All fires extinguished! The Scientist has new dialogue.");
        }
    }

    // Called by DialogueNPC OnBeforeDialogueStart, or by your House interaction script
    public void TriggerEvent(string id)
    {
        // 1. Find the event requested
        activeEvent = sceneEvents.Find(e => e.eventID == id);
        if (activeEvent == null)
        {
            Debug.LogError($"❌ Could not find Scene Event with ID: {id}");
            return;
        }

        gameObject.SetActive(true); // Ensure this coordinator object is awake

        // 2. Without a cinematic (Timeline), swap players instantly
        if (activeEvent.director == null)
        {
            SwapPlayers();
            return;
        }

        // 3. PAUSE BOB'S INPUT during the cinematic
        if (activeEvent.playerToDeactivate != null)
        {
            SimpleFPSController oldBobController = activeEvent.playerToDeactivate.GetComponent<SimpleFPSController>();
            if (oldBobController != null)
            {
                oldBobController.ToggleDialogueState(true); // Pauses his input loop & camera
            }
        }

        // 4. PLAY THE CINEMATIC
        activeEvent.director.gameObject.SetActive(true);
        // Unsubscribed in OnCutsceneFinished, so each play adds the handler once.
        activeEvent.director.stopped += OnCutsceneFinished;
        activeEvent.director.Play();

        Debug.Log($"▶️ Cutscene '{id}' successfully triggered!");
    }

    // 5. When the Timeline Track finishes natively, execute the clean swap!
    private void OnCutsceneFinished(PlayableDirector director)
    {
        if (activeEvent != null)
        {
            activeEvent.director.stopped -= OnCutsceneFinished;
            SwapPlayers();
        }
    }

    /// <summary>
    /// Expects activeEvent to be set; it switches off the old player before the new one is switched
    /// on.
    /// </summary>
    private void SwapPlayers()
    {
        // Officially drops the old player managed state
        if (activeEvent.playerToDeactivate != null)
        {
            activeEvent.playerToDeactivate.SetActive(false);
        }

        // Grabs the new player script and grants native unlocking access!
        if (activeEvent.playerToActivate != null)
        {
            activeEvent.playerToActivate.SetActive(true);
            SimpleFPSController newBobController = activeEvent.playerToActivate.GetComponent<SimpleFPSController>();
            if (newBobController != null)
            {
                newBobController.ToggleDialogueState(false); // Gives control back
            }
        }

        Debug.Log($"🔄 Transition complete for event: {activeEvent.eventID}");
    }
}
