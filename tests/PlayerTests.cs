/*
 * Covers the player-facing pieces: the menu's play and quit, the intro's fade, typing and scene
 * load, Bob's look, walk, jump and click-to-talk, and the one-time tip. Each test builds only the
 * components it needs with the World helpers and moves the host clock on by single frames or timed
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : World
{
    [Fact]
    public void MenuPlaysTheGameSceneAtNormalTimeAndQuits()
    {
        MenuManager menu = Add<MenuManager>("Menu");
        menu.gameSceneName = "Village";
        // Time scale starts at 0, so the test shows that PlayGame puts it back to 1.
        Time.timeScale = 0f;

        menu.PlayGame();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Village", SceneManager.GetActiveScene().name);

        Add<MenuManager>("Menu").QuitGame();
        Assert.Contains("Quit Game button pressed!", Host.Log);
        Assert.True(Host.HasQuit);
    }

    [Fact]
    public void IntroFadesInTypesItsStoryThenLoadsTheNextScene()
    {
        IntroManager intro = Add<IntroManager>("Intro");
        intro.paneDisplay = Add<Image>("Pane");
        intro.dialogueText = Text();
        intro.faderGroup = Add<CanvasGroup>("Fader");
        intro.fadeDuration = 0.5f;
        intro.nextSceneName = "Village";
        Sprite pane = new Sprite();
        intro.introSequence = new List<IntroFrame> { new IntroFrame { paneImage = pane, storyText = "Hi" } };

        Host.Frame();
        Assert.Same(pane, intro.paneDisplay.sprite);
        // After the first frame the pane shows while the fader is still almost transparent; the
        // next 0.6 s covers the 0.5 s fade-in.
        Assert.True(intro.faderGroup.alpha < 0.1f);

        Host.Run(0.6f);
        Assert.Equal(1f, intro.faderGroup.alpha);
        Assert.Equal("Hi", intro.dialogueText.text);
        // The text is typed, but the next scene has not loaded yet.
        Assert.NotEqual("Village", SceneManager.GetActiveScene().name);

        // Dwell 0.3 s, fade out 0.5 s, then a 0.2 s gap before the load.
        Host.Run(1.1f);
        Assert.Equal("Village", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BobLooksWalksAndTalksToTheNpcHeClicks()
    {
        DialogueManager dialogue = Dialogue();
        Floor();
        SimpleFPSController bob = Bob();
        DialogueNPC npc = Npc(Node("Nice weather."));
        npc.transform.position = new Vector3(5f, 1f, 0f);
        npc.gameObject.AddComponent<Collider>().size = new Vector3(1f, 2f, 1f);
        Host.Frame();

        Host.SetAxis("Mouse X", 45f);
        Host.SetAxis("Mouse Y", 60f);
        // One frame of look input turns Bob to face +x and tips the camera to look straight up.
        Host.Frame();
        Assert.Equal(Vector3.right, bob.transform.forward);
        Assert.Equal(Vector3.up, bob.playerCamera.transform.forward);

        Host.SetAxis("Mouse X", 0f);
        Host.SetAxis("Mouse Y", -45f);
        Host.Frame();
        Host.SetAxis("Mouse Y", 0f);
        Host.SetAxis("Vertical", 1f);
        Host.Run(0.5f);
        Host.SetAxis("Vertical", 0f);
        // Half a second of full Vertical moves Bob 2.5 units along +x, so he walks at 5 units per
        // second.
        Assert.Equal(new Vector3(2.5f, 1f, 0f), bob.transform.position);

        // The click reaches the NPC at x 5, which opens its dialogue, flags Bob as in dialogue and
        // frees the cursor.
        Click();
        Host.Run(1f);
        Assert.Equal("Nice weather.", dialogue.dialogueText.text);
        Assert.True(bob.isDialogueActive);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void JumpReachesAboutOneUnitUnderPlainGravity()
    {
        Floor();
        SimpleFPSController bob = Bob();
        // Bob settles on the floor for 0.2 s before the ground height is read.
        Host.Run(0.2f);
        float ground = bob.transform.position.y, top = ground;
        int apexFrame = 0;

        // Space is held for all 60 frames while the highest point and the frame it came on are
        // tracked.
        Host.SetKey(KeyCode.Space, true);
        for (int frame = 1; frame <= 60; frame++)
        {
            Host.Frame();
            if (bob.transform.position.y > top) { top = bob.transform.position.y; apexFrame = frame; }
        }

        // At 9.81 the apex of a 4.43 take-off comes after 0.45 s, 27 frames.
        Assert.InRange(top - ground, 0.9f, 1.05f);
        Assert.InRange(apexFrame, 25, 29);
    }

    [Fact]
    public void TipFadesInHoldsAndFadesOutOnlyOnce()
    {
        TipUIManager tips = Add<TipUIManager>("Tips");
        tips.tipText = Text();
        tips.canvasGroup = Add<CanvasGroup>("TipGroup");
        TipTrigger trigger = Add<TipTrigger>("TipZone");
        Collider bob = Add<Collider>("Bob");
        bob.tag = "Player";
        Host.Frame();

        trigger.gameObject.SendMessage("OnTriggerEnter", bob);
        // 0.35 s is enough to fade in fully with the trigger's text shown.
        Host.Run(0.35f);
        Assert.Equal(1f, tips.canvasGroup.alpha);
        Assert.Equal(trigger.tipContent, tips.tipText.text);

        // Two more seconds cover the hold and the fade out.
        Host.Run(2f);
        Assert.Equal(0f, tips.canvasGroup.alpha);

        trigger.gameObject.SendMessage("OnTriggerEnter", bob);
        Host.Run(0.35f);
        // A second entry leaves the alpha at 0, so the tip shows only once.
        Assert.Equal(0f, tips.canvasGroup.alpha);
    }
}
