/*
 * Shows its tip text when the player enters, either once or on every entry, depending on
 * triggerOnce.
 */
using UnityEngine;

public class TipTrigger : MonoBehaviour
{
    [Header("Custom Tip Message")]
    [TextArea(3, 6)]
    public string tipContent = "- Tip: Press Space to Jump!";

    [Header("Trigger Rules")]
    [Tooltip("If checked, this specific prompt box will only activate once and never repeat.")]
    public bool triggerOnce = true;
    
    private bool hasBeenTriggered = false;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (triggerOnce && hasBeenTriggered) return;

            if (TipUIManager.Instance != null)
            {
                TipUIManager.Instance.ShowTip(tipContent);
                // Marked only after a tip was actually shown, so a missing tip manager does not
                // use up a one-time trigger.
                hasBeenTriggered = true;
            }
        }
    }
}
