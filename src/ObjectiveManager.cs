/*
 * Keeps a single scene-wide objective panel. Sub-boss objectives are added and removed through
 * paired start and complete calls, and each change redraws the text. While no sub-boss objective
 * is active, the panel falls back to a default line, which can be replaced at runtime.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ObjectiveManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its own GameObject in Awake.
    /// </summary>
    public static ObjectiveManager Instance;

    [Header("UI Reference")]
    public TextMeshProUGUI objectiveText;

    [Header("Default Settings")]
    public string defaultObjective = "- Talk to people";
    
    /// <summary>
    /// Holds entries in the order they were started; the Contains checks keep each entry in it at
    /// most once.
    /// </summary>
    private List<string> activeObjectives = new List<string>();

    // The specific text lines for our sub-boss objectives
    private const string VOLLEYBALL_OBJ = "- Win the Volleyball game";
    private const string EGG_OBJ = "- Defeat the chef";

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    void Start()
    {
        UpdateObjectiveUI();
    }

    // ==========================================
    // PUBLIC API
    // ==========================================

    public void SetDefaultObjective(string newDefault)
    {
        // Shows on screen only while no sub-boss objective is active, because a non-empty list
        // hides the default.
        defaultObjective = newDefault;
        UpdateObjectiveUI();
    }

    // ==========================================
    // VOLLEYBALL TARGETS
    // ==========================================

    public void StartVolleyballObjective()
    {
        // A repeated start call is ignored, so the line is never listed twice.
        if (!activeObjectives.Contains(VOLLEYBALL_OBJ))
        {
            activeObjectives.Add(VOLLEYBALL_OBJ);
            UpdateObjectiveUI();
        }
    }

    public void CompleteVolleyballObjective()
    {
        // Completing an objective that was never started does nothing and skips the redraw.
        if (activeObjectives.Contains(VOLLEYBALL_OBJ))
        {
            activeObjectives.Remove(VOLLEYBALL_OBJ);
            UpdateObjectiveUI();
        }
    }

    // ==========================================
    // EGG CHEF TARGETS
    // ==========================================

    public void StartEggObjective()
    {
        if (!activeObjectives.Contains(EGG_OBJ))
        {
            activeObjectives.Add(EGG_OBJ);
            UpdateObjectiveUI();
        }
    }

    public void CompleteEggObjective()
    {
        if (activeObjectives.Contains(EGG_OBJ))
        {
            activeObjectives.Remove(EGG_OBJ);
            UpdateObjectiveUI();
        }
    }

    // ==========================================
    // INTERNAL UI RENDERER
    // ==========================================

    public void UpdateObjectiveUI()
    {
        if (objectiveText == null) return;

        // Example: with both objectives started, the panel shows two lines in start order; once
        // both are completed it shows the default again.
        if (activeObjectives.Count > 0)
        {
            // Join all currently active entries with line breaks
            objectiveText.text = string.Join("\n", activeObjectives);
        }
        else
        {
            // If nothing is active, show the default narrative line
            objectiveText.text = defaultObjective;
        }
    }
}
