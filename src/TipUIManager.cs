/*
 * Shows one tip at a time: it fades the text in, holds it, then fades it out. A new tip stops any
 * running fade and starts over with the new message.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TipUIManager : MonoBehaviour
{
    public static TipUIManager Instance;

    [Header("UI Components")]
    public TextMeshProUGUI tipText;
    [Tooltip("Add a CanvasGroup component to your text object and drag it here to enable smooth fading!")]
    public CanvasGroup canvasGroup;

    [Header("Timing Settings (In Seconds)")]
    public float fadeInDuration = 0.3f;
    public float displayDuration = 1.5f;
    public float fadeOutDuration = 0.4f;

    private Coroutine activeFadeRoutine;

    private void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);

        // Starts hidden so nothing shows before the first tip.
        if (canvasGroup != null) canvasGroup.alpha = 0f;
    }

    public void ShowTip(string message)
    {
        if (canvasGroup == null || tipText == null) return;

        if (activeFadeRoutine != null)
        {
            // Interrupting restarts the fade-in, so the alpha drops to near zero and the old
            // message is replaced at once.
            StopCoroutine(activeFadeRoutine);
        }
        activeFadeRoutine = StartCoroutine(FadeTipRoutine(message));
    }

    private IEnumerator FadeTipRoutine(string message)
    {
        tipText.text = message;

        // ⬆️ Fade In
        float timer = 0f;
        // With the defaults, the whole cycle takes about 0.3 + 1.5 + 0.4 = 2.2 seconds.
        while (timer < fadeInDuration)
        {
            timer += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(0f, 1f, timer / fadeInDuration);
            yield return null;
        }
        canvasGroup.alpha = 1f;

        // ⏳ Hold for reading time
        yield return new WaitForSeconds(displayDuration);

        // ⬇️ Fade Out
        timer = 0f;
        while (timer < fadeOutDuration)
        {
            timer += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(1f, 0f, timer / fadeOutDuration);
            yield return null;
        }
        canvasGroup.alpha = 0f;
        // Cleared when finished, so the next ShowTip has nothing to stop.
        activeFadeRoutine = null;
    }
}
