/*
 * Reacts when a flying plane enters this trigger. As an end checkpoint it fires once and hands the
 * plane to a cinematic staging sequence. As a boundary it plays a warning dialogue at most once
 * per cooldown window.
 */
using UnityEngine;

public class PlanePhaseTrigger : MonoBehaviour
{
    public enum TriggerType { EndCheckpoint, WrongWayBoundary }

    [Header("Trigger Type Configuration")]
    public TriggerType identity = TriggerType.EndCheckpoint;

    [Header("End Checkpoint Settings")]
    [Tooltip("Where the plane will smoothly fly and park itself when this trigger is hit.")]
    public Transform designatedStagingSpot;
    [Tooltip("The Dialogue NPC holder that starts the cutscene dialog conversation.")]
    public DialogueNPC cutsceneDialogue;

    [Header("Boundary Settings")]
    [Tooltip("The Dialogue NPC holder carrying the Scientist's warning lines.")]
    public DialogueNPC scientistWarningDialogue;
    public float boundaryCooldown = 8.0f;
    
    /// <summary>
    /// Starting far in the past lets the first boundary hit pass the cooldown check.
    /// </summary>
    private float lastTriggerTime = -999f;

    private void OnTriggerEnter(Collider other)
    {
        // Searching parents lets a hit on any child collider of the plane count; anything without
        // the controller, or a plane that is not flying, is ignored.
        ArcadePlaneController plane = other.GetComponentInParent<ArcadePlaneController>();
        if (plane == null || !plane.isFlying) return;

        if (identity == TriggerType.EndCheckpoint)
        {
            // 1. Turn off this trigger collider so the cutscene only plays once
            GetComponent<Collider>().enabled = false;

            // 2. Smoothly hand over camera and body control to cinematic sequence
            plane.StartCinematicPositioning(designatedStagingSpot, cutsceneDialogue);
        }
        else if (identity == TriggerType.WrongWayBoundary)
        {
            // With the 8 second default, a re-entry 5 seconds after the last warning is ignored,
            // and one at 9 seconds warns again.
            if (Time.time > lastTriggerTime + boundaryCooldown)
            {
                lastTriggerTime = Time.time;
                Debug.Log("🗺️ Player flew out of bounds! Scientist warning triggered.");
                
                if (scientistWarningDialogue != null)
                {
                    scientistWarningDialogue.Interact();
                }
            }
        }
    }
}
