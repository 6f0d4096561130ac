/*
 * A ball entering this zone scores for the opposite side: a ball landing on the player's side
 * gives the AI a point, and any other zone gives the player one.
 */
using UnityEngine;

public class ScoreZone : MonoBehaviour
{
    [Tooltip("Check true if this zone belongs to the player's side. Uncheck for AI side.")]
    public bool isPlayerSideZone;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Ball"))
        {
            if (isPlayerSideZone)
            {
                VolleyballManager.Instance.ScorePoint(false, "STUPID NPC SCORED!");
            }
            else
            {
                VolleyballManager.Instance.ScorePoint(true, "PLAYER SCORED!");
            }
        }
    }
}
