/*
 * Check the cutscene coordinator: a timeline swaps players only when it stops, the angry-sun event
 * needs both game wins and runs once, balloons can be thrown only once unlocked and put a fire
 * out, and a fire still present keeps the all-out flag off.
 */
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class CutsceneTests : World
{
    [Fact]
    public void PlayersSwapWhenTheDirectorStops()
    {
        SimpleFPSController oldBob = Bob("OldBob"), newBob = Bob("NewBob");
        newBob.gameObject.SetActive(false);
        PlayableDirector director = Add<PlayableDirector>("Timeline");
        director.duration = 2.0;
        CutsceneCoordinator coordinator = Coordinator(new SceneEvent
            { eventID = "SunAngry", director = director, playerToDeactivate = oldBob.gameObject, playerToActivate = newBob.gameObject });
        Host.Frame();

        // The outgoing player is paused at once, but the swap waits for the 2-second timeline to
        // stop, so nothing has changed at 1 s and the swap is done by 2.1 s.
        coordinator.TriggerEvent("SunAngry");
        Assert.True(oldBob.isDialogueActive);
        Host.Run(1f);
        Assert.True(oldBob.gameObject.activeSelf);

        Host.Run(1.1f);
        Assert.False(oldBob.gameObject.activeSelf);
        Assert.True(newBob.gameObject.activeSelf);
        Assert.False(newBob.isDialogueActive);

        // An unknown event ID is reported as an error line that names it.
        coordinator.TriggerEvent("Nowhere");
        Assert.Contains(Host.Log, line => line.StartsWith("Error: ") && line.Contains("Nowhere"));
    }

    [Fact]
    public void SunAngryFiresOnceAndOnlyWhenBothGamesAreWon()
    {
        ObjectiveManager objectives = Objectives();
        GameObject angrySun = new GameObject("AngrySun");
        angrySun.SetActive(false);
        CutsceneCoordinator coordinator = Coordinator(new SceneEvent { eventID = "SunAngry", playerToActivate = angrySun });
        Host.Frame();

        // One win alone must not trigger the event.
        DialogueManager.SetFlag("EggWon", true);
        coordinator.CheckDoubleWinCondition();
        Assert.False(angrySun.activeSelf);

        DialogueManager.SetFlag("VolleyWon", true);
        coordinator.CheckDoubleWinCondition();
        Assert.True(angrySun.activeSelf);
        Assert.Equal("- Check whats going on", objectives.objectiveText.text);

        // Checking again after hiding the sun shows that the event does not run a second time
        // while both flags stay set.
        angrySun.SetActive(false);
        coordinator.CheckDoubleWinCondition();
        Assert.False(angrySun.activeSelf);
    }

    [Fact]
    public void BalloonThrownOnceUnlockedPutsOutTheFireInItsSplash()
    {
        SimpleFPSController bob = Bob();
        WaterBalloonThrower thrower = bob.gameObject.AddComponent<WaterBalloonThrower>();
        thrower.throwPoint = bob.playerCamera.transform;
        GameObject balloon = Host.Prefab("WaterBalloon");
        balloon.AddComponent<Rigidbody>();
        balloon.AddComponent<Collider>();
        WaterBalloonProjectile projectile = balloon.AddComponent<WaterBalloonProjectile>();
        projectile.mainBalloonRenderer = new GameObject("Body").AddComponent<Renderer>();
        projectile.knotRenderer = new GameObject("Knot").AddComponent<Renderer>();
        projectile.mainBalloonRenderer.transform.SetParent(balloon.transform);
        projectile.knotRenderer.transform.SetParent(balloon.transform);
        thrower.waterBalloonPrefab = balloon;
        // Added because counting fires goes through the coordinator, as CheckRemainingFires in the
        // next test shows.
        Coordinator();
        Collider fire = Add<Collider>("Campfire");
        fire.tag = "Fire";
        fire.transform.position = new Vector3(0f, 1.6f, 3f);
        Host.Frame();

        Press(KeyCode.E);
        Assert.Null(Object.FindFirstObjectByType<WaterBalloonProjectile>());

        DialogueManager.SetFlag("WaterBalloonsUnlocked", true);
        Press(KeyCode.E);
        WaterBalloonProjectile thrown = Object.FindFirstObjectByType<WaterBalloonProjectile>();
        // Compared to 3 decimal places, since the velocity comes from float arithmetic.
        Assert.Equal(20f, thrown.GetComponent<Rigidbody>().linearVelocity.z, 3);
        Assert.NotEqual(Color.white, thrown.mainBalloonRenderer.material.color);
        // The thrown copy has its own child renderers with a tint, not the prefab's.
        Assert.NotSame(projectile.mainBalloonRenderer, thrown.mainBalloonRenderer);

        thrown.gameObject.SendMessage("OnTriggerEnter", fire);
        Host.Run(0.2f);
        // Compared with == because destroyed objects are still live references.
        Assert.True(fire == null && thrown == null);
        Assert.True(DialogueManager.GetFlag("AllFiresOut"));
    }

    [Fact]
    public void FiresAreNotAllOutWhileOneIsLeft()
    {
        CutsceneCoordinator coordinator = Coordinator();
        // Kept in no variable, because the GameObject constructor registers it with the engine, so
        // the fire check still finds it.
        new GameObject("Campfire") { tag = "Fire" };
        Host.Frame();

        coordinator.CheckRemainingFires();
        Assert.False(DialogueManager.GetFlag("AllFiresOut"));
    }
}
