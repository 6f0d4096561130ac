/*
 * A thrown water balloon that shrinks to nothing over its lifetime and then bursts, or bursts
 * sooner on touching anything other than the Player. Bursting spawns a splash, destroys every
 * object within splashRadius that is tagged Fire or has Fire in its name, destroys the balloon,
 * and asks the CutsceneCoordinator to check the remaining fires shortly after. hasExploded makes
 * sure the burst runs once, whether it is reached through the delayed collision call, a fire
 * trigger or the timer.
 */
using UnityEngine;
using System.Collections;

public class WaterBalloonProjectile : MonoBehaviour
{
    [Header("Damage & Explosion Settings")]
    public float damage = 10f;
    public float lifetime = 3f; 
    public float splashRadius = 4f; 
    public float throwSpeed = 20f;
    public GameObject waterSplashEffect; 

    [Header("Visual Parts")]
    public Renderer mainBalloonRenderer; 
    public Renderer knotRenderer;        

    private Vector3 originalScale;
    /// <summary>
    /// Set by the first burst; later calls return immediately.
    /// </summary>
    private bool hasExploded = false;

    void Start()
    {
        originalScale = transform.localScale;
        ChooseRandomColorTheme();
        StartCoroutine(FadeOutAndDestroy());
    }

    private void ChooseRandomColorTheme()
    {
        // Both renderers are required; if either is missing the prefab's colors stay.
        if (mainBalloonRenderer == null || knotRenderer == null) return;

        // .material gives this balloon its own material instance, so recoloring does not change
        // other balloons that share the asset.
        Material balloonMat = mainBalloonRenderer.material;
        Material knotMat = knotRenderer.material;

        // The integer Range excludes its upper bound, so the index is 0, 1 or 2: red, light blue
        // or green, each with a darker knot.
        int colorIndex = Random.Range(0, 3);
        switch (colorIndex)
        {
            case 0: balloonMat.color = Color.red; knotMat.color = new Color(0.5f, 0.0f, 0.0f); break;
            case 1: balloonMat.color = new Color(0.4f, 0.7f, 1.0f); knotMat.color = new Color(0.0f, 0.15f, 0.6f); break;
            case 2: balloonMat.color = Color.green; knotMat.color = new Color(0.0f, 0.45f, 0.0f); break;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Ignore collisions with the player character
        if (collision.gameObject.CompareTag("Player")) return;

        // Bursts 0.05 s after contact rather than immediately.
        Invoke(nameof(ExplodeBalloon), 0.05f);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player")) return;

        // Fire triggers burst the balloon at once, without the collision delay.
        if (other.CompareTag("Fire") || other.gameObject.name.Contains("Fire"))
        {
            ExplodeBalloon();
        }
    }

    private void ExplodeBalloon()
    {
        if (hasExploded) return;
        hasExploded = true;

        if (waterSplashEffect != null) Instantiate(waterSplashEffect, transform.position, Quaternion.identity);

        // ~0 queries every layer, and Collide includes trigger colliders, so fires that use
        // triggers are found too.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, splashRadius, ~0, QueryTriggerInteraction.Collide);
        foreach (var hit in hitColliders)
        {
            if (hit.CompareTag("Fire") || hit.gameObject.name.Contains("Fire"))
            {
                Destroy(hit.gameObject);
            }
        }

        Destroy(gameObject);

        // The check runs 0.1 s later because Destroy takes effect at the end of the frame, and the
        // destroyed fires must be gone by then.
        CutsceneCoordinator coordinator = FindFirstObjectByType<CutsceneCoordinator>();
        if (coordinator != null)
        {
            coordinator.Invoke(nameof(CutsceneCoordinator.CheckRemainingFires), 0.1f);
        }
    }

    IEnumerator FadeOutAndDestroy()
    {
        float timer = 0f;
        while (timer < lifetime)
        {
            timer += Time.deltaTime;
            float scaleFactor = Mathf.Lerp(1f, 0f, timer / lifetime);
            transform.localScale = originalScale * scaleFactor;
            yield return null;
        }
        // Reaching the end of lifetime bursts the balloon even if it never hit anything.
        ExplodeBalloon(); 
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, splashRadius);
    }
}
