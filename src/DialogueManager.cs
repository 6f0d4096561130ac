using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// What picking an option does: show another node, end the talk, or run the NPC's scene action.
/// </summary>
public enum OptionResult
{
    NextDialogue,
    EndConversation,
    StartSceneAction
}

/// <summary>
/// Serialized so option lists can be edited per node in the Inspector; which field matters depends
/// on resultType.
/// </summary>
[System.Serializable]
public class DialogueOption
{
    public string optionText;
    public OptionResult resultType;
    [Tooltip("Index of the node to load if result type is NextDialogue")]
    public int nextNodeIndex;
    [Tooltip("Unique label string to trigger specific custom actions (e.g. 'StartVolleyball')")]
    public string actionIdentifier;
}

/// <summary>
/// One line of NPC speech. A node with replaceIndex &gt;= 0 is never shown in sequence; it only
/// stands in for the default node at replaceIndex while requiredFlag is set.
/// </summary>
[System.Serializable]
public class DialogueNode
{
    [Header("Dialogue Content")]
    [TextArea(3, 5)]
    public string npcText;
    public List<DialogueOption> options;

    [Tooltip("The tag required to trigger this replacement text (e.g., 'VolleyWon').")]
    public string requiredFlag;
    [Header("Hot-Swap Settings (Optional)")]
    [Tooltip("Leave at -1 for a normal sequential line. Set to 0, 1, 2, etc. to REPLACE that specific default index when the flag below is true.")]
    public int replaceIndex = -1;
}

/// <summary>
/// Drives one conversation at a time through a single shared panel; only two option buttons exist,
/// so a node's third and later options are never shown or selectable.
/// </summary>
public class DialogueManager : MonoBehaviour
{
    public static DialogueManager Instance;

    [Header("UI Elements")]
    public GameObject dialoguePanel;
    public TextMeshProUGUI dialogueText;
    public Button option1Button;
    public Button option2Button;
    public TextMeshProUGUI option1Text;
    public TextMeshProUGUI option2Text;

    [Header("Settings")]
    public float typeSpeed = 0.03f;

    private SimpleFPSController playerController;

    private DialogueNPC currentNPC;
    private DialogueNode currentNode;
    private int currentNodeIndex;
    private bool isTyping;
    private string fullText;

    /// <summary>
    /// Static so flags outlive any one manager and are shared by every system that calls SetFlag or
    /// GetFlag.
    /// </summary>
    public static Dictionary<string, bool> GameFlags = new Dictionary<string, bool>();
    
    private void Awake()
    {
        Instance = this;
        dialoguePanel.SetActive(false);
        
        playerController = FindFirstObjectByType<SimpleFPSController>();
    }
    public static void SetFlag(string flagName, bool value)
    {
        GameFlags[flagName] = value;
    }

    public static bool GetFlag(string flagName)
    {
        // A flag never set reads as false, so callers need not register flags up front.
        return GameFlags.ContainsKey(flagName) && GameFlags[flagName];
    }
    
    private void Update()
    {
        if (dialoguePanel.activeSelf == false) 
        {
            return;
        }

        // Handle advancing if no options exist (triggered by Space or Left Click)
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            // First press while typing only completes the line; the same press never also
            // advances, because of the else.
            if (isTyping)
            {
                // Stops the typing coroutine so it cannot keep appending letters after the full
                // text is shown.
                StopAllCoroutines();
                dialogueText.text = fullText;
                isTyping = false;
                ShowOptions(); 
            }
            else
            {
                // Only auto-advance if there are NO choices available
                if (currentNode.options.Count == 0)
                {
                    // With no options, advancing walks node indices in order; running past the end
                    // or onto a replacement-only node ends the dialogue in DisplayNode.
                    DisplayNode(currentNodeIndex + 1);
                }
            }
        }

        // 🔥 Number choice selection handling ([1] / [2] Keys & Numeric Keypad)
        if (isTyping == false && currentNode != null && currentNode.options.Count > 0)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
            {
                SelectOption(0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
            {
                // Key 2 is ignored on single-option nodes rather than passed to SelectOption.
                if (currentNode.options.Count > 1)
                {
                    SelectOption(1);
                }
            }
        }
    }

    public void StartDialogue(DialogueNPC npc)
    {
        currentNPC = npc;
        // Looked up again here, since a scene event may have swapped in another player object.
        playerController = FindFirstObjectByType<SimpleFPSController>();
        playerController.ToggleDialogueState(true);
        dialoguePanel.SetActive(true);
        DisplayNode(0);
    }

    /// <summary>
    /// Resolves the node for an index: a flagged replacement wins, otherwise the default node,
    /// otherwise the conversation ends.
    /// </summary>
    private void DisplayNode(int nodeIndex)
    {
        currentNodeIndex = nodeIndex;

        // 🔥 1. Find out if there is a specialized replacement line for this index
        DialogueNode overrideNode = null;
        // The first matching replacement in list order wins, so with two replacements for the same
        // index whose flags are both set, the earlier one is shown.
        for (int i = 0; i < currentNPC.dialogueNodes.Count; i++)
        {
            DialogueNode node = currentNPC.dialogueNodes[i];
            
            // If this node is assigned to replace this index AND its requirements are met:
            if (node.replaceIndex == nodeIndex && !string.IsNullOrEmpty(node.requiredFlag) && GetFlag(node.requiredFlag))
            {
                overrideNode = node;
                break; // Found a matching override, stop searching
            }
        }

        // 2. Resolve which node to show
        if (overrideNode == null)
        {
            // If there is NO override, check if this standard node itself is a "replacement-only" node
            if (nodeIndex < currentNPC.dialogueNodes.Count && currentNPC.dialogueNodes[nodeIndex].replaceIndex >= 0)
            {
                // It was an override node, but its flag was false, so we don't show it as a standard line.
                // This safely handles the end of the default list if all remaining lines are overrides.
                EndDialogue();
                return;
            }

            // Normal check for index out of range (end of sequence)
            if (nodeIndex >= currentNPC.dialogueNodes.Count)
            {
                EndDialogue();
                return;
            }

            // Fallback to the normal default node
            overrideNode = currentNPC.dialogueNodes[nodeIndex];
        }

        // Buttons are hidden before typing and reshown by ShowOptions once typing ends or is
        // skipped.
        currentNode = overrideNode;

        option1Button.gameObject.SetActive(false); 
        option2Button.gameObject.SetActive(false); 
        
        StartCoroutine(TypeText(currentNode.npcText));
    }

    /// <summary>
    /// Waits typeSpeed per character, so at 0.03 a 100-character line takes about 3 seconds.
    /// </summary>
    private IEnumerator TypeText(string text)
    {
        isTyping = true;
        fullText = text;
        dialogueText.text = "";

        foreach (char letter in text)
        {
            dialogueText.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }

        isTyping = false;
        ShowOptions();
    }

    private void ShowOptions()
    {
        if (currentNode.options.Count >= 1)
        {
            option1Button.gameObject.SetActive(true);
            option1Text.text = "[1] " + currentNode.options[0].optionText;
        }
        if (currentNode.options.Count >= 2)
        {
            option2Button.gameObject.SetActive(true);
            option2Text.text = "[2] " + currentNode.options[1].optionText;
        }
    }

    public void SelectOption(int optionIndex) 
    {
        // Guards direct calls from button events as well as key input.
        if (optionIndex >= currentNode.options.Count)
        {
            return;
        }

        DialogueOption choice = currentNode.options[optionIndex];

        switch (choice.resultType)
        {
            case OptionResult.NextDialogue:
                DisplayNode(choice.nextNodeIndex); 
                break;

            case OptionResult.EndConversation:
                EndDialogue();
                break;

            case OptionResult.StartSceneAction:
                // The action runs after EndDialogue, so a player it pauses (a cutscene, a flight)
                // stays paused.
                DialogueNPC npc = currentNPC;
                EndDialogue(); 
                npc.TriggerDialogueAction(choice.actionIdentifier);
                break;
        }
    }

    /// <summary>
    /// Clearing currentNode makes Update skip number-key handling until the next StartDialogue.
    /// </summary>
    private void EndDialogue()
    {
        dialoguePanel.SetActive(false);
        playerController.ToggleDialogueState(false);
        currentNode = null;
        currentNPC = null;
    }
}
