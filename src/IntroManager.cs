using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI; // Required for Image display components

/// <summary>
/// One intro panel: the picture shown and the story line typed over it.
/// </summary>
[System.Serializable]
public class IntroFrame
{
    public Sprite paneImage;
    [TextArea(3, 5)]
    public string storyText;
}

/// <summary>
/// Plays each frame in list order as fade in, typed text, dwell, fade out, then loads the next
/// scene; the scene loads only after the last frame finishes.
/// </summary>
public class IntroManager : MonoBehaviour
{
    [Header("UI References")]
    public Image paneDisplay;                 // Drag your UI Image component here
    public TextMeshProUGUI dialogueText;      // Drag your TMPro text component here

    [Tooltip("Attach a CanvasGroup component to the parent panel so we can fade the text and image together.")]
    public CanvasGroup faderGroup;            // A CanvasGroup handles fading both image and text layers

    [Header("Cinematic Timing")]
    public float typeSpeed = 0.05f;           // How fast each letter shows up
    public float fadeDuration = 1.0f;         // How long each fade in/out takes
    public float waitAfterText = 0.3f;        // Dwell time after the text has finished typing

    [Header("Scene Transition")]
    [Tooltip("The exact name of your main game scene (e.g., 'MainLevel').")]
    public string nextSceneName;

    [Header("The Story Sequence")]
    public List<IntroFrame> introSequence;    // Add your panes and text strings here in the Inspector

    private void Start()
    {
        dialogueText.text = "";               // Clear out any leftover text
        faderGroup.alpha = 0f;                // Start completely invisible
        // Instantly start the intro scene sequence right as the game loads
        StartCoroutine(PlayIntroSequence());
    }

    IEnumerator PlayIntroSequence()
    {
        // With an empty or unassigned-but-empty list the loop is skipped and the next scene loads
        // right after start.
        foreach (var frame in introSequence)
        {
            // 1. Load the new background panel image
            paneDisplay.sprite = frame.paneImage;
            dialogueText.text = "";

            // 2. Dramatically fade them both INTO view
            yield return StartCoroutine(Fade(0f, 1f));

            // 3. Typewriter effect: reveal the text one letter at a time
            foreach (char letter in frame.storyText)
            {
                // Appending one char per step rebuilds the string each time, so a 100-letter line
                // at 0.05 s per letter takes about 5 seconds to type.
                dialogueText.text += letter;
                yield return new WaitForSeconds(typeSpeed);
            }

            // 4. Reading dwell time (Wait before fading out to next scene)
            yield return new WaitForSeconds(waitAfterText);

            // 5. Fade out completely to black
            yield return StartCoroutine(Fade(1f, 0f));

            // Tiny black space buffer before switching to the next panel
            yield return new WaitForSeconds(0.2f);
        }

        // 6. Sequence complete! Transition to the main gameplay scene
        Debug.Log("🌅 Intro complete! Loading Main Game...");
        SceneManager.LoadScene(nextSceneName);
    }

    // A clean utility function to handle smooth visual fading
    IEnumerator Fade(float startAlpha, float endAlpha)
    {
        float elapsed = 0f;
        // A zero or negative fadeDuration skips the loop, and the final assignment snaps straight
        // to the end alpha.
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            faderGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, elapsed / fadeDuration);
            yield return null;
        }
        // Forces the exact target alpha, because the last Lerp step can stop short of it or
        // overshoot the time.
        faderGroup.alpha = endAlpha;
    }
}
