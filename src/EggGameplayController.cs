/*
 * Runs the player's side of the egg-cooking match as a state machine driven by the mouse. Clicking
 * the basket spawns a whole egg that follows the cursor, and releasing it hands the egg to
 * physics, whose collision calls OnEggHitPan or OnEggHitFloor. A pan hit swaps in a broken egg
 * parented to the pan, and a cook timer darkens its sprite until it is grabbed and dropped again,
 * ending in OnCookedEggHitPlate, OnCookedEggHitFloor or OnCookedEggReturnedToPan. Scoring goes
 * through EggMinigameManager.AddPlayerPoints, and misses and finished eggs reset to NeedEgg.
 */
using UnityEngine;

public class EggGameplayController : MonoBehaviour
{
    public static EggGameplayController Instance;

    public enum GameState { NeedEgg, HoldingEgg, Falling, Cooking, HoldingCookedEgg, FallingCooked, HandlingAnimation }
    /// <summary>
    /// NeedEgg is the only state that accepts a basket pick-up, and Cooking is the only one that
    /// accepts the double-click flip. ResetEggSystem returns here.
    /// </summary>
    public GameState currentState = GameState.NeedEgg;

    [Header("Placement Tweaks")]
    public float heightOffset = 0.25f; 
    [Tooltip("Adjust this to lay the 2D sprite flat relative to the pan! (Try 90, 0, 0 or -90, 0, 0)")]
    public Vector3 eggSpawnRotation = new Vector3(90f, 0f, 0f);

    [Header("Game Visual Objects")]
    public Transform panTransform; 
    public GameObject unbrokenEggPrefab; 
    public GameObject brokenEggPrefab;   
    [Tooltip("Place an empty child object inside your pan and assign it here to lock the center position.")]
    public Transform perfectEggSpot; 

    private GameObject currentEggInstance;
    private SpriteRenderer currentEggSpriteRenderer;
    private EggPhysicsObject fallingEggPhysics;
    private CookedEggPhysics cookedEggPhysics; 

    [Header("Cameras & Interactions")]
    public Camera minigameCamera; 
    public LayerMask interactionLayers; 

    /// <summary>
    /// Seconds the broken egg has spent in the Cooking state. It drives both the sprite colour and
    /// the plate score.
    /// </summary>
    private float cookTimer = 0f;
    private float lastClickTime = 0f;
    private const float doubleClickThreshold = 0.3f;

    private bool isDraggingEgg = false;
    private bool isDraggingCookedEgg = false;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (minigameCamera == null) minigameCamera = Camera.main; 
    }

    void Update()
    {
        // Only process gameplay control when the match is running
        if (EggMinigameManager.Instance.isMatchActive == false) return;

        HandleMouseInput();
        HandleEggVisualFollow();
        HandleCookingVisuals();
    }

    void HandleMouseInput()
    {
        if (Input.GetMouseButtonDown(0)) 
        {
            // Checked before the raycast, so a second click during Cooking triggers the flip and
            // is not treated as a grab.
            if (Time.time - lastClickTime < doubleClickThreshold && currentState == GameState.Cooking)
            {
                // Clearing the time makes a third quick click start a new pair instead of flipping
                // again.
                lastClickTime = 0f;
                TriggerFlipQTE();
                return;
            }
            lastClickTime = Time.time;

            Ray ray = minigameCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out RaycastHit hit, 50f, interactionLayers))
            {
                if (hit.collider.CompareTag("Basket") && currentState == GameState.NeedEgg)
                {
                    isDraggingEgg = true;
                    currentState = GameState.HoldingEgg;

                    // The null check stops a second egg from spawning while one still exists.
                    // fallingEggPhysics is set only for a newly spawned egg.
                    if (currentEggInstance == null && unbrokenEggPrefab != null)
                    {
                        currentEggInstance = Instantiate(unbrokenEggPrefab, hit.point, Quaternion.identity);
                        fallingEggPhysics = currentEggInstance.GetComponent<EggPhysicsObject>();
                    }
                }
                else if (hit.collider.CompareTag("CookedEgg"))
                {
                    // A cooked egg can be grabbed while it cooks or while it is still falling
                    // after a drop, so it can be caught mid-air.
                    if (currentState == GameState.Cooking || currentState == GameState.FallingCooked)
                    {
                        isDraggingCookedEgg = true;
                        currentState = GameState.HoldingCookedEgg;

                        if (currentEggInstance != null)
                        {
                            cookedEggPhysics = currentEggInstance.GetComponent<CookedEggPhysics>();
                            if (cookedEggPhysics != null) cookedEggPhysics.OnGrab();
                        }
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0)) 
        {
            // Releasing drops an egg only while it is still held. The drop detaches it and turns
            // on gravity, and the egg's collision then decides between pan and floor.
            if (isDraggingEgg && currentState == GameState.HoldingEgg)
            {
                isDraggingEgg = false;
                currentState = GameState.Falling;
                if (fallingEggPhysics != null) fallingEggPhysics.DropEgg();
            }

            if (isDraggingCookedEgg && currentState == GameState.HoldingCookedEgg)
            {
                isDraggingCookedEgg = false;
                currentState = GameState.FallingCooked;
                if (cookedEggPhysics != null) cookedEggPhysics.DropEgg();
            }
        }
    }

    public void OnEggHitFloor(Vector3 hitPosition)
    {
        EggMinigameManager.Instance.AddPlayerPoints(-1, "MISSED THE PAN!");
        ResetEggSystem();
    }

    public void OnCookedEggReturnedToPan()
    {
        // The cook timer is left unchanged, so a returned egg carries on cooking from the time it
        // had reached.
        currentState = GameState.Cooking;
        isDraggingCookedEgg = false;

        PositionEggOnPan();

        if (cookedEggPhysics != null)
        {
            cookedEggPhysics.SetupCookingState();
        }
    }

    void HandleEggVisualFollow()
    {
        Ray ray = minigameCamera.ScreenPointToRay(Input.mousePosition);
        // The plane lies flat at the pan's height. The mouse ray is projected onto it to get a
        // drag point in world space.
        Plane horizontalPlane = new Plane(Vector3.up, panTransform.position); 

        if (isDraggingEgg && currentState == GameState.HoldingEgg && currentEggInstance != null)
        {
            // Raycast fails when the ray runs parallel to the plane or points away from it, and in
            // that case the egg keeps its last position for that frame.
            if (horizontalPlane.Raycast(ray, out float distance))
            {
                Vector3 followPoint = ray.GetPoint(distance);
                followPoint.y += heightOffset; 
                currentEggInstance.transform.position = followPoint;

                // 🔥 LOCK ROTATION FLAT
                currentEggInstance.transform.localRotation = Quaternion.Euler(eggSpawnRotation);
            }
        }
        else if (isDraggingCookedEgg && currentState == GameState.HoldingCookedEgg && currentEggInstance != null)
        {
            if (horizontalPlane.Raycast(ray, out float distance))
            {
                Vector3 followPoint = ray.GetPoint(distance);
                followPoint.y += heightOffset; 
                currentEggInstance.transform.position = followPoint;

                // 🔥 LOCK ROTATION FLAT
                currentEggInstance.transform.localRotation = Quaternion.Euler(eggSpawnRotation);
            }
        }
    }

    public void OnEggHitPan(Vector3 hitPosition)
    {
        // The whole egg that calls this destroys itself in its own collision handler right
        // afterwards, so currentEggInstance is simply replaced by the broken egg.
        currentState = GameState.Cooking;
        cookTimer = 0f;

        if (brokenEggPrefab != null)
        {
            Vector3 lockedSpawnPosition = (perfectEggSpot != null) ? perfectEggSpot.position : panTransform.position;

            currentEggInstance = Instantiate(brokenEggPrefab, lockedSpawnPosition, Quaternion.identity);
            
            // 🔥 Parent explicitly to the Pan to naturally copy its rotation!
            PositionEggOnPan();

            currentEggSpriteRenderer = currentEggInstance.GetComponentInChildren<SpriteRenderer>();
            SetEggVisualState(0.07843137f, 1f); 
        }
    }

    private void PositionEggOnPan()
    {
        if (currentEggInstance == null) return;

        // Parent to the moving pan transform
        currentEggInstance.transform.SetParent(panTransform, true);

        // SetParent kept the world position, so this snap is what centres the egg. Without a spot
        // the egg stays where it landed.
        if (perfectEggSpot != null) 
            currentEggInstance.transform.position = perfectEggSpot.position;

        // 🔥 IMPORTANT: This aligns the sprite's rotation PERFECTLY with the spinning pan bowl!
        currentEggInstance.transform.localRotation = Quaternion.Euler(eggSpawnRotation);
    }

    public void OnCookedEggHitPlate()
    {
        currentState = GameState.HandlingAnimation;
        int earnedPoints = 0;
        string feedback = "";

        // Score bands by seconds cooked: under 4 gives -1, 4 to under 7.5 gives 3, 7.5 to 8.5
        // gives 5, above 8.5 to 12 gives 3, and above 12 gives -1. For example, 8.0 seconds scores
        // 5 and 10 seconds scores 3.
        if (cookTimer < 4f) { earnedPoints = -1; feedback = "RAW EGG!"; }
        else if (cookTimer >= 4f && cookTimer < 7.5f) { earnedPoints = 3; feedback = "ALRIGHT COOK!"; }
        else if (cookTimer >= 7.5f && cookTimer <= 8.5f) { earnedPoints = 5; feedback = "PERFECTLY SUN-BAKED!"; }
        else if (cookTimer > 8.5f && cookTimer <= 12f) { earnedPoints = 3; feedback = "OVERCOOKED!"; }
        else if (cookTimer > 12f) { earnedPoints = -1; feedback = "CHARCOAL BURNT!"; }

        EggMinigameManager.Instance.AddPlayerPoints(earnedPoints, feedback);
        ResetEggSystem();
    }

    public void OnCookedEggHitFloor()
    {
        EggMinigameManager.Instance.AddPlayerPoints(-1, "DROPPED THE FOOD!");
        ResetEggSystem();
    }

    void HandleCookingVisuals()
    {
        // Runs only in Cooking, so the timer pauses while the egg is held or falling.
        if (currentState == GameState.Cooking && currentEggSpriteRenderer != null)
        {
            cookTimer += Time.deltaTime;

            float targetAlpha, targetValue;

            if (cookTimer < 7.5f) 
            {
                // Alpha rises linearly over the first 7.5 seconds. At 3.75 seconds, percent is 0.5
                // and alpha is about 0.54.
                float percent = cookTimer / 7.5f;
                targetAlpha = Mathf.Lerp(0.07843137f, 1f, percent);
                targetValue = 1f; 
            }
            else 
            {
                targetAlpha = 1f;
                // After 7.5 seconds, brightness falls over 4.5 seconds and clamps at 12, the same
                // point where the plate score turns to -1. At 9.75 seconds, brownPercent is 0.5
                // and the value is about 0.53.
                float brownPercent = Mathf.Clamp01((cookTimer - 7.5f) / 4.5f);
                targetValue = Mathf.Lerp(1f, 0.0627451f, brownPercent); 
            }

            SetEggVisualState(targetAlpha, targetValue);
        }
    }

    void SetEggVisualState(float targetAlpha, float targetValue)
    {
        if (currentEggSpriteRenderer == null) return;

        // Hue and saturation come from the sprite's current colour, and only brightness and alpha
        // are replaced, so the prefab's tint is kept.
        Color baseColor = currentEggSpriteRenderer.color;
        Color.RGBToHSV(baseColor, out float h, out float s, out _);
        Color result = Color.HSVToRGB(h, s, targetValue);
        result.a = targetAlpha; 
        currentEggSpriteRenderer.color = result;
    }

    void TriggerFlipQTE()
    {
        // Range with ints excludes 100, so the roll is 0 to 99 and the 59 values from 41 to 99
        // succeed. A success leaves the egg cooking, while a failure throws it away.
        int roll = UnityEngine.Random.Range(0, 100);
        if (roll > 40)
        {
            EggMinigameManager.Instance.AddPlayerPoints(3, "SICK PAN FLIP! 😎");
        }
        else
        {
            EggMinigameManager.Instance.AddPlayerPoints(-1, "FLIP FAILED! EGG DROPPED!");
            ResetEggSystem();
        }
    }

    void ResetEggSystem()
    {
        // Clears the drag flags and physics references and destroys the current egg, so the next
        // basket click starts fresh.
        cookTimer = 0f;
        isDraggingEgg = false;
        isDraggingCookedEgg = false;
        fallingEggPhysics = null;
        cookedEggPhysics = null;

        if (currentEggInstance != null) Destroy(currentEggInstance);
        currentState = GameState.NeedEgg;
    }
}
