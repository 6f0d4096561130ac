using UnityEngine;

public class BossBattleManager : MonoBehaviour
{
    // A global setup variable (Singleton pattern) so other scripts can talk to the Boss easy
    public static BossBattleManager Instance;

    void Awake()
    {
        // The last instance to wake up wins; nothing clears it on destroy.
        Instance = this;
    }

    // Called when the Boss is beaten
    public void OnBossDefeated()
    {
        Debug.Log("🎉 BOSS DEFEATED!");
    }
}
