/*
 * Exercise the dialogue system through key presses: typing, advancing and numbered options,
 * flagged replacement nodes, the scene actions the NPC can start, the player pause around talks
 * and cutscenes, and the objective banner. Talk builds the manager, the player and a talking NPC,
 * starts the talk and waits a second so the first line has finished typing; Option builds a choice
 * that goes to node 0 unless told otherwise.
 */
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class DialogueTests : World
{
    private DialogueManager dialogue;
    private SimpleFPSController bob;

    private DialogueNPC Talk(params DialogueNode[] nodes)
    {
        dialogue = Dialogue();
        bob = Bob();
        DialogueNPC npc = Npc(nodes);
        Host.Frame();
        npc.Interact();
        Host.Run(1f);
        return npc;
    }

    private static DialogueOption Option(string text, OptionResult result, int next = 0)
        => new DialogueOption { optionText = text, resultType = result, nextNodeIndex = next };

    [Fact]
    public void ConversationTypesAdvancesOffersOptionsAndEnds()
    {
        Talk(Node("Hello."),
             Node("Play?", Option("Go", OptionResult.NextDialogue, 2), Option("Stop", OptionResult.EndConversation)),
             Node("Bye."));
        Assert.True(dialogue.dialoguePanel.activeSelf);
        Assert.True(bob.isDialogueActive);
        Assert.Equal("Hello.", dialogue.dialogueText.text);

        // Space moves on from the finished first line; each option label is numbered by the key
        // that picks it.
        Press(KeyCode.Space);
        Host.Run(1f);
        Assert.Equal("[1] Go", dialogue.option1Text.text);
        Assert.Equal("[2] Stop", dialogue.option2Text.text);
        Assert.True(dialogue.option2Button.gameObject.activeSelf);

        // Key 1 picks Go, a NextDialogue option that points at node 2.
        Press(KeyCode.Alpha1);
        Host.Run(1f);
        Assert.Equal("Bye.", dialogue.dialogueText.text);

        // Space on the last node closes the panel and frees the player.
        Press(KeyCode.Space);
        Assert.False(dialogue.dialoguePanel.activeSelf);
        Assert.False(bob.isDialogueActive);
    }

    [Fact]
    public void FirstPressWhileTypingOnlyCompletesTheLine()
    {
        dialogue = Dialogue();
        Bob();
        DialogueNPC npc = Npc(Node("A rather long line to type."), Node("Next."));
        Host.Frame();
        npc.Interact();
        // Only one frame passes, so the line is still typing when Space comes, and that first
        // press must finish the line rather than advance.
        Host.Frame();

        Press(KeyCode.Space);
        Assert.Equal("A rather long line to type.", dialogue.dialogueText.text);

        Press(KeyCode.Space);
        Host.Run(1f);
        Assert.Equal("Next.", dialogue.dialogueText.text);
    }

    [Fact]
    public void ReplacementShowsOnlyWhileItsFlagIsSetAndEndsTheTalkInSequence()
    {
        // Node 1 stands in for node 0 only while VolleyWon is set; reached in order without the
        // flag, it is not shown and the talk ends after node 0.
        DialogueNode winner = Node("You won!");
        winner.replaceIndex = 0;
        winner.requiredFlag = "VolleyWon";
        DialogueNPC npc = Talk(Node("Hello."), winner);
        Assert.Equal("Hello.", dialogue.dialogueText.text);

        Press(KeyCode.Space);
        Assert.False(dialogue.dialoguePanel.activeSelf);

        // With the flag set, a new talk opens on the replacement text instead.
        DialogueManager.SetFlag("VolleyWon", true);
        npc.Interact();
        Host.Run(1f);
        Assert.Equal("You won!", dialogue.dialogueText.text);
    }

    [Fact]
    public void KeyTwoIsIgnoredOnAOneOptionNode()
    {
        Talk(Node("Leave?", Option("Yes", OptionResult.EndConversation)));

        // There is no second option, so key 2 is ignored and the talk stays open.
        Press(KeyCode.Alpha2);
        Assert.True(dialogue.dialoguePanel.activeSelf);

        Press(KeyCode.Alpha1);
        Assert.False(dialogue.dialoguePanel.activeSelf);
    }

    [Fact]
    public void SceneActionsStartTheirParts()
    {
        Dialogue();
        SimpleFPSController player = Bob();
        ObjectiveManager objectives = Objectives();
        EggMinigameManager battle = EggBattle();
        VolleyballManager referee = Add<VolleyballManager>("Referee");
        VolleyballAI opponent = Add<VolleyballAI>("Opponent");
        opponent.gameObject.AddComponent<Rigidbody>();
        Transform court = new GameObject("CourtSpot").transform;
        court.position = new Vector3(-6f, 1f, 0f);
        ArcadePlaneController plane = Add<ArcadePlaneController>("Plane");
        Add<GameManager>("GameManager");
        GameObject oldBob = new GameObject("OldBob"), houseBob = new GameObject("HouseBob"), scientist = new GameObject("Scientist");
        houseBob.SetActive(false);
        scientist.SetActive(false);
        Coordinator(new SceneEvent { eventID = "TeleportToHouse", playerToDeactivate = oldBob, playerToActivate = houseBob },
                    new SceneEvent { eventID = "ScientistLore" });
        DialogueNPC npc = Npc();
        npc.aiOpponent = opponent;
        npc.player = player.gameObject;
        npc.playerCourtPosition = court;
        npc.oldplayer = oldBob;
        npc.Scientist = scientist;
        // After the first frame the volleyball opponent is expected to stay hidden until its match
        // starts.
        Host.Frame();
        Assert.False(opponent.gameObject.activeSelf);

        // Moves the player onto the court spot and starts the match for both the opponent and the
        // referee.
        npc.TriggerDialogueAction("StartVolleyball");
        Assert.Equal(court.position, player.transform.position);
        Assert.True(opponent.gameObject.activeSelf && opponent.isMatchActive && referee.isMatchActive);

        // The player rides the plane as its child, and the old player object is switched off.
        npc.TriggerDialogueAction("StartFlyingSegment");
        Assert.True(plane.isFlying);
        Assert.Same(plane.transform, player.transform.parent);
        Assert.False(oldBob.activeSelf);

        // Sets the flag that lets the player throw balloons in CutsceneTests, shows a popup and
        // changes the default objective.
        npc.TriggerDialogueAction("UnlockBalloons");
        Assert.True(DialogueManager.GetFlag("WaterBalloonsUnlocked"));
        Assert.StartsWith("UNLOCKED: WATER BALLOONS!", battle.popupText.text);
        Assert.Equal("- extinguish the fires then talk to the ", objectives.defaultObjective);

        // Swaps in the house player as the TeleportToHouse scene event describes and brings out
        // the scientist.
        npc.TriggerDialogueAction("TeleportToHouse");
        Assert.True(houseBob.activeSelf && scientist.activeSelf);
        Assert.Equal("- Figure out who the Man is", objectives.defaultObjective);

        npc.TriggerDialogueAction("PlayScientistCutscene");
        Assert.Equal("- Find out the truth", objectives.defaultObjective);
    }

    [Fact]
    public void PlayerSwappedInIsPausedInTalkAndThroughTheCutsceneItStarts()
    {
        dialogue = Dialogue();
        Objectives();
        SimpleFPSController oldBob = Bob("OldBob"), houseBob = Bob("HouseBob"), labBob = Bob("LabBob");
        houseBob.gameObject.SetActive(false);
        labBob.gameObject.SetActive(false);
        PlayableDirector director = Add<PlayableDirector>("Timeline");
        director.duration = 2.0;
        Coordinator(new SceneEvent { eventID = "TeleportToHouse", playerToDeactivate = oldBob.gameObject, playerToActivate = houseBob.gameObject },
                    new SceneEvent { eventID = "ScientistLore", director = director, playerToDeactivate = houseBob.gameObject, playerToActivate = labBob.gameObject });
        DialogueOption watch = new DialogueOption { optionText = "Show me", resultType = OptionResult.StartSceneAction, actionIdentifier = "PlayScientistCutscene" };
        DialogueNPC npc = Npc(Node("The truth?", watch));
        npc.Scientist = new GameObject("Scientist");
        Host.Frame();

        // After the teleport, the house player is the one the talk pauses.
        npc.TriggerDialogueAction("TeleportToHouse");
        npc.Interact();
        Host.Run(1f);
        Assert.True(houseBob.isDialogueActive);

        // The option closes the panel but leaves the player paused, because it starts the
        // scientist cutscene, and the 2-second ScientistLore timeline then hands over to the lab
        // player.
        Press(KeyCode.Alpha1);
        Assert.False(dialogue.dialoguePanel.activeSelf);
        Assert.True(houseBob.isDialogueActive);

        // Once the timeline has stopped, the lab player is active and free to move.
        Host.Run(2.1f);
        Assert.True(labBob.gameObject.activeSelf);
        Assert.False(labBob.isDialogueActive);
    }

    [Fact]
    public void ObjectiveBannerListsActiveLinesOverTheDefault()
    {
        ObjectiveManager objectives = Objectives();
        Host.Frame();
        Assert.Equal("- Talk to people", objectives.objectiveText.text);

        // Called twice to check that a line is listed only once; lines show in the order they were
        // started, one per line.
        objectives.StartVolleyballObjective();
        objectives.StartVolleyballObjective();
        objectives.StartEggObjective();
        Assert.Equal("- Win the Volleyball game\n- Defeat the chef", objectives.objectiveText.text);

        // Completing an objective removes only its own line.
        objectives.CompleteVolleyballObjective();
        Assert.Equal("- Defeat the chef", objectives.objectiveText.text);

        objectives.CompleteEggObjective();
        // With no active lines left, the banner falls back to the default, which was just replaced
        // here.
        objectives.SetDefaultObjective("- Check whats going on");
        Assert.Equal("- Check whats going on", objectives.objectiveText.text);
    }
}
