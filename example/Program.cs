// The host's part for the game's opening, on the Unity stand-in: builds the scene's objects as the
// game joins them, sets their Inspector fields, then plays scripted frames with a player's input:
// Bob walks to the chef, talks to him, takes on the egg battle and lets the match run out.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The dialogue manager wakes first so that, as in the scene, the click that opens a talk is not also read as skipping the line.
DialogueManager dialogue = new GameObject("DialogueManager").AddComponent<DialogueManager>();
dialogue.dialoguePanel = new GameObject("DialoguePanel");
dialogue.dialogueText = Text("DialogueText");
dialogue.option1Button = new GameObject("Option1").AddComponent<Button>();
dialogue.option2Button = new GameObject("Option2").AddComponent<Button>();
dialogue.option1Text = Text("Option1Text");
dialogue.option2Text = Text("Option2Text");

GameObject floor = new GameObject("Floor");
floor.AddComponent<Collider>().size = new Vector3(40f, 1f, 40f);
floor.transform.position = new Vector3(0f, -0.5f, 0f);

GameObject bob = new GameObject("Bob") { tag = "Player" };
bob.transform.position = new Vector3(0f, 1f, 0f);
bob.AddComponent<CharacterController>();
SimpleFPSController controller = bob.AddComponent<SimpleFPSController>();
GameObject bobCamera = new GameObject("BobCamera") { tag = "MainCamera" };
bobCamera.transform.SetParent(bob.transform);
bobCamera.transform.localPosition = new Vector3(0f, 0.6f, 0f);
controller.playerCamera = bobCamera.AddComponent<Camera>();

ObjectiveManager objectives = new GameObject("ObjectiveManager").AddComponent<ObjectiveManager>();
objectives.objectiveText = Text("ObjectiveText");

GameObject chef = new GameObject("Chef");
chef.transform.position = new Vector3(0f, 1f, 6f);
chef.AddComponent<Collider>().size = new Vector3(1f, 2f, 1f);
DialogueNPC chefTalk = chef.AddComponent<DialogueNPC>();
chefTalk.dialogueNodes = new List<DialogueNode>
{
    new DialogueNode
    {
        npcText = "You think you can cook? Beat me at eggs!",
        options = new List<DialogueOption>
        {
            new DialogueOption { optionText = "Bring it on!", resultType = OptionResult.StartSceneAction, actionIdentifier = "StartEggBattle" },
            new DialogueOption { optionText = "Not now.", resultType = OptionResult.EndConversation }
        }
    }
};

EggMinigameManager eggBattle = new GameObject("EggMinigameManager").AddComponent<EggMinigameManager>();
eggBattle.eggGameUIContainer = new GameObject("EggGameUI");
eggBattle.scoreText = Text("EggScoreText");
eggBattle.timerText = Text("EggTimerText");
eggBattle.popupText = Text("EggPopupText");
eggBattle.eggMinigameCamera = new GameObject("EggCamera");
eggBattle.eggMinigameCamera.AddComponent<Camera>();
eggBattle.tutorialPanel = new GameObject("EggTutorial");

// The scene has loaded: Awake and Start run in the first frame.
Host.Frame();

System.Console.WriteLine("> Bob walks toward the chef");
Host.SetAxis("Vertical", 1f);
Host.Run(0.5f);
Host.SetAxis("Vertical", 0f);
System.Console.WriteLine($"  Bob stands at {bob.transform.position}");

System.Console.WriteLine("> Left click on the chef");
Press(() => Host.SetMouseButton(0, true), () => Host.SetMouseButton(0, false));
Host.Run(2f);
System.Console.WriteLine($"  Chef: {dialogue.dialogueText.text}");
System.Console.WriteLine($"  {dialogue.option1Text.text}   {dialogue.option2Text.text}");

System.Console.WriteLine("> Press 1");
Press(() => Host.SetKey(KeyCode.Alpha1, true), () => Host.SetKey(KeyCode.Alpha1, false));
System.Console.WriteLine($"  Tutorial shown: {eggBattle.tutorialPanel.activeSelf}, timer {eggBattle.timerText.text}");

System.Console.WriteLine("> Press Space on the tutorial");
Press(() => Host.SetKey(KeyCode.Space, true), () => Host.SetKey(KeyCode.Space, false));

System.Console.WriteLine("> The match runs out while the chef cooks");
Host.Run(119f);
System.Console.WriteLine($"  {eggBattle.timerText.text}  {eggBattle.scoreText.text}");
Host.Run(2f);

System.Console.WriteLine($"Objective: {objectives.objectiveText.text}");
System.Console.WriteLine($"Egg battle: {eggBattle.scoreText.text}");
return 0;

static TextMeshProUGUI Text(string name) => new GameObject(name).AddComponent<TextMeshProUGUI>();

// One frame with the input down, then one with it up again.
static void Press(System.Action down, System.Action up)
{
    down();
    Host.Frame();
    up();
    Host.Frame();
}
