/*
 * Holds one character's dialogue nodes and runs the scene actions its options name. Interact hands
 * this component to DialogueManager.StartDialogue, which walks dialogueNodes by index. When an
 * option of type StartSceneAction is picked, the manager closes the dialogue and then calls
 * TriggerDialogueAction with that option's actionIdentifier. The other fields are the scene
 * objects those actions move, show or hide.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogueNPC : MonoBehaviour
{
    /// <summary>
    /// Read by index in DialogueManager.DisplayNode. A node with replaceIndex -1 is shown in order.
    /// A node with replaceIndex 0 or more appears only in place of that index while its
    /// requiredFlag is set, and ends the conversation if it is reached in sequence.
    /// </summary>
    public List<DialogueNode> dialogueNodes;

    [Header("Match Setup")]
    public VolleyballAI aiOpponent;
    public GameObject player;
    public Transform playerCourtPosition;

    [Header("Flight Segment Setup")]
    public GameObject oldplayer;
    
    public GameObject Scientist;

    void Start()
    {
        // Keeps the volleyball opponent hidden until the StartVolleyball action turns it on.
        if (aiOpponent != null) 
        {
            aiOpponent.gameObject.SetActive(false);
        }
    }

    public void Interact()
    {
        // A dialogue already on screen is left alone, so interacting again mid-conversation does
        // not restart it at node 0.
        if (DialogueManager.Instance != null && DialogueManager.Instance.dialoguePanel.activeSelf == false)
        {
            DialogueManager.Instance.StartDialogue(this);
        }
    }

    /// <summary>
    /// Each label is tested in its own if, so a name that matches none of them does nothing.
    /// </summary>
    public void TriggerDialogueAction(string actionName)
    {
        if (actionName == "StartVolleyball")
        {
            if (player != null && playerCourtPosition != null)
            {
                // The CharacterController is switched off around the move so it does not hold the
                // player at the old position, and it is re-enabled only if one was found.
                CharacterController cc = player.GetComponent<CharacterController>();
                if (cc != null) cc.enabled = false; 

                player.transform.position = playerCourtPosition.position;
                player.transform.rotation = playerCourtPosition.rotation;

                if (cc != null) cc.enabled = true;  
            }

            if (aiOpponent != null)
            {
                aiOpponent.gameObject.SetActive(true); 
                aiOpponent.StartMatch();
            }
        }

        if (actionName == "StartEggBattle")
        {
            EggMinigameManager eggManager = FindFirstObjectByType<EggMinigameManager>();
            if (eggManager != null)
            {
                eggManager.StartEggBattle();
            }
        }
        
        if (actionName == "StartFlyingSegment")
        {
            // Trigger the aircraft transition!
            ArcadePlaneController plane = FindFirstObjectByType<ArcadePlaneController>();
            if (plane != null)
            {
                plane.StartFlyingSequence();
                // The old player is hidden only when a plane was found, so without one the player
                // stays active.
                oldplayer.SetActive(false);
                // 🔥 Create a savepoint
                GameManager.Instance.SaveCheckpoint();
            }
        }
        // The flag goes into DialogueManager's static GameFlags, where a node's requiredFlag can
        // test it to swap in other lines.
        if (actionName == "UnlockBalloons")
        {
            // 1. Store the unlock flag in the DialogueManager
            DialogueManager.SetFlag("WaterBalloonsUnlocked", true);
            
            // 2. Trigger In-Game Screen Popup
            EggMinigameManager eggManager = FindFirstObjectByType<EggMinigameManager>();
            if (eggManager != null)
            {
                eggManager.StartCoroutine(eggManager.ShowPopup("UNLOCKED: WATER BALLOONS!\nPress 'E' to throw and put out fires!", 4f));
            }
            
            Debug.Log("💧 Water Balloons unlocked via dialogue!");
            ObjectiveManager.Instance.SetDefaultObjective("- extinguish the fires then talk to the ");
        }
        if (actionName == "TeleportToHouse")
        {
            // Find the CutsceneCoordinator and fire the teleport event
            CutsceneCoordinator coordinator = FindFirstObjectByType<CutsceneCoordinator>(FindObjectsInactive.Include);
            // The search includes inactive objects, so a disabled coordinator is still found. The
            // objective and Scientist are updated even when no coordinator exists.
            if (coordinator != null)
            {
                coordinator.TriggerEvent("TeleportToHouse");
            }
            // Update Objective Banner
            ObjectiveManager.Instance.SetDefaultObjective("- Figure out who the Man is");
            Scientist.SetActive(true);
        }
        if (actionName == "PlayScientistCutscene")
        {
            // Find the CutsceneCoordinator and play the scientist lore scene
            CutsceneCoordinator coordinator = FindFirstObjectByType<CutsceneCoordinator>(FindObjectsInactive.Include);
            if (coordinator != null)
            {
                coordinator.TriggerEvent("ScientistLore");
            }
            ObjectiveManager.Instance.SetDefaultObjective("- Find out the truth");
        }
    }
}
