using UnityEngine;

/// <summary>
/// Plays the level music, switches to the boss track for the fight and back to what played before.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance;

    [Header("Audio")]
    public AudioSource musicSource;
    public AudioClip bossMusic;

    private AudioClip musicBeforeBoss;

    void Awake()
    {
        Instance = this;
    }

    public void PlayBossMusic()
    {
        // A second call while the boss track plays changes nothing, so the music to go back to is kept.
        if (musicSource.isPlaying && musicSource.clip == bossMusic) return;

        musicBeforeBoss = musicSource.isPlaying ? musicSource.clip : null;
        musicSource.clip = bossMusic;
        musicSource.Play();
    }

    public void StopBossMusic()
    {
        // Back to the music that played before the boss, or silence if there was none.
        musicSource.clip = musicBeforeBoss;
        if (musicBeforeBoss != null) musicSource.Play();
        else musicSource.Stop();
    }
}
