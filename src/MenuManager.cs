using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    [Header("Scene Configuration")]
    [Tooltip("The exact name of your main gameplay scene.")]
    public string gameSceneName = "SampleScene";

    // 1. Function to call when clicking PLAY
    public void PlayGame()
    {
        // A paused menu may have left timeScale at 0, which would freeze the loaded scene's
        // time-based movement and fades.
        Time.timeScale = 1f; // Ensure standard time is running before transition
        // The name must match a scene included in the build settings or the load fails.
        SceneManager.LoadScene(gameSceneName);
    }

    // 2. Function to call when clicking EXIT GAME
    public void QuitGame()
    {
        Debug.Log("Quit Game button pressed!");

        // Closes the application on a compiled build file
        Application.Quit();
    }
}
