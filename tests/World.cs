/*
 * Its helpers build the game's objects with their fields wired as the scene expects and return the
 * main component for the test to adjust. Press and Click each take two frames, down and then up.
 * Egg, plane, dialogue and objective builders give each manager the text fields and panels it
 * reads.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: the engine's state is static, so each test starts from an empty world, and
/// builds the game's objects the way the scene joins them.
/// </summary>
public abstract class World
{
    protected World()
    {
        Host.Reset();
        // The game flags are cleared here, apart from the host reset.
        DialogueManager.GameFlags.Clear();
    }

    protected static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    protected static TextMeshProUGUI Text() => Add<TextMeshProUGUI>("Text");

    // One frame with the key down, then one with it up again.
    protected static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Frame();
        Host.SetKey(key, false);
        Host.Frame();
    }

    protected static void Click()
    {
        Host.SetMouseButton(0, true);
        Host.Frame();
        Host.SetMouseButton(0, false);
        Host.Frame();
    }

    // Bob: tagged Player, a character controller and a camera tagged MainCamera at eye height.
    protected static SimpleFPSController Bob(string name = "Bob")
    {
        GameObject bob = new GameObject(name) { tag = "Player" };
        // Starts one unit up, so he stands on the floor whose top is at 0.
        bob.transform.position = Vector3.up;
        bob.AddComponent<CharacterController>();
        SimpleFPSController controller = bob.AddComponent<SimpleFPSController>();
        GameObject eyes = new GameObject("Camera") { tag = "MainCamera" };
        eyes.transform.SetParent(bob.transform);
        // The camera sits 0.6 above Bob's origin, so the eye starts at height 1.6.
        eyes.transform.localPosition = new Vector3(0f, 0.6f, 0f);
        controller.playerCamera = eyes.AddComponent<Camera>();
        return controller;
    }

    // A floor whose top is at height 0.
    protected static void Floor()
    {
        Collider floor = Add<Collider>("Floor");
        floor.size = new Vector3(40f, 1f, 40f);
        // A box 1 unit thick centred at -0.5 has its top at -0.5 + 0.5 = 0; it spans 40 by 40
        // units.
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
    }

    protected static DialogueManager Dialogue()
    {
        DialogueManager dialogue = Add<DialogueManager>("DialogueManager");
        dialogue.dialoguePanel = new GameObject("DialoguePanel");
        dialogue.dialogueText = Text();
        dialogue.option1Button = Add<Button>("Option1");
        dialogue.option2Button = Add<Button>("Option2");
        dialogue.option1Text = Text();
        dialogue.option2Text = Text();
        return dialogue;
    }

    protected static DialogueNPC Npc(params DialogueNode[] nodes)
    {
        DialogueNPC npc = Add<DialogueNPC>("Npc");
        // With no nodes passed, params gives an empty array, so the list is empty, not null.
        npc.dialogueNodes = nodes.ToList();
        return npc;
    }

    protected static DialogueNode Node(string text, params DialogueOption[] options)
        => new DialogueNode { npcText = text, options = options.ToList() };

    protected static ObjectiveManager Objectives()
    {
        ObjectiveManager objectives = Add<ObjectiveManager>("ObjectiveManager");
        objectives.objectiveText = Text();
        return objectives;
    }

    protected static EggMinigameManager EggBattle()
    {
        EggMinigameManager battle = Add<EggMinigameManager>("EggMinigameManager");
        battle.eggGameUIContainer = new GameObject("EggUI");
        battle.scoreText = Text();
        battle.timerText = Text();
        battle.popupText = Text();
        battle.eggMinigameCamera = new GameObject("EggCamera");
        battle.tutorialPanel = new GameObject("EggTutorial");
        return battle;
    }

    protected static CutsceneCoordinator Coordinator(params SceneEvent[] events)
    {
        CutsceneCoordinator coordinator = Add<CutsceneCoordinator>("CutsceneCoordinator");
        // The events are copied into a new list, so the coordinator does not hold the caller's
        // array.
        coordinator.sceneEvents = new List<SceneEvent>(events);
        return coordinator;
    }
}
