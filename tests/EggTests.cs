/*
 * Drives the egg minigame end to end on the simulated host. Kitchen builds the battle manager, the
 * gameplay controller, a top-down camera and three tagged boxes, then starts the match with a
 * Space press. Drag turns world x positions into mouse drags on screen, and Contact calls the
 * collision handler by hand, so each test moves an egg from basket to pan to plate step by step.
 * CookAndPlate measures the score change from one plating, and the tests check state, popup text
 * and sprite colour along the way.
 */
using UnityEngine;
using Xunit;

public class EggTests : World
{
    /// <summary>
    /// Set by Kitchen for most tests; the timer test builds its own battle without a kitchen.
    /// </summary>
    private EggMinigameManager battle;
    private EggGameplayController cook;
    private Collider pan, plate;

    // The kitchen seen from a camera 10 units above the pan looking down; with a 90 degree view one
    // world unit is 54 pixels, so the basket, pan and plate sit at x = -4, 0 and 4 on the screen's
    // middle line. The match is running.
    private void Kitchen()
    {
        battle = EggBattle();
        cook = Add<EggGameplayController>("EggGameplay");
        Camera view = Add<Camera>("EggView");
        view.fieldOfView = 90f;
        view.transform.position = new Vector3(0f, 10f, 0f);
        view.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        battle.eggMinigameCamera = view.gameObject;
        cook.minigameCamera = view;
        // All bits are set, so no layer is filtered out of the controller's interaction checks.
        cook.interactionLayers = ~0;
        Box("Basket", -4f);
        pan = Box("Pan", 0f);
        plate = Box("Plate", 4f);
        cook.panTransform = pan.transform;
        // The egg spot is a child of the pan, one unit above it, so it moves with the pan.
        cook.perfectEggSpot = new GameObject("EggSpot").transform;
        cook.perfectEggSpot.SetParent(pan.transform);
        cook.perfectEggSpot.localPosition = Vector3.up;

        GameObject whole = Host.Prefab("Egg");
        whole.AddComponent<Rigidbody>();
        whole.AddComponent<Collider>();
        whole.AddComponent<EggPhysicsObject>();
        cook.unbrokenEggPrefab = whole;
        GameObject broken = Host.Prefab("BrokenEgg");
        broken.tag = "CookedEgg";
        broken.AddComponent<Rigidbody>();
        broken.AddComponent<Collider>();
        broken.AddComponent<CookedEggPhysics>();
        // The broken egg gets a child sprite; the first test finds that SpriteRenderer and reads
        // its colour as the egg cooks.
        new GameObject("EggSprite").AddComponent<SpriteRenderer>().transform.SetParent(broken.transform);
        cook.brokenEggPrefab = broken;

        // A frame runs before the battle starts, so every added component has had a frame first.
        Host.Frame();
        battle.StartEggBattle();
        // Space closes the tutorial panel and sets the match running, as the timer test checks.
        Press(KeyCode.Space);
    }

    private static Collider Box(string tag, float x)
    {
        Collider box = Add<Collider>(tag);
        box.tag = tag;
        box.transform.position = new Vector3(x, 0f, 0f);
        return box;
    }

    private static void Drag(float fromX, float toX)
    {
        // Screen x is 960 plus 54 pixels per world unit, so x = -4 is 744 and x = 4 is 1176; y 540
        // keeps the pointer on the middle line.
        Host.SetMousePosition(new Vector3(960f + fromX * 54f, 540f, 0f));
        // Button down on the first frame, moved on the second, released on the third, so the
        // controller sees a press, a drag and a release in that order.
        Host.SetMouseButton(0, true);
        Host.Frame();
        Host.SetMousePosition(new Vector3(960f + toX * 54f, 540f, 0f));
        Host.Frame();
        Host.SetMouseButton(0, false);
        Host.Frame();
    }

    /// <summary>
    /// Calls the egg's OnCollisionEnter directly with a Collision built from the other collider,
    /// instead of waiting for a physics contact.
    /// </summary>
    private static void Contact(Component egg, Collider other) => egg.gameObject.SendMessage("OnCollisionEnter", new Collision(other));

    private void DropEggInPan()
    {
        Drag(-4f, 0f);
        Contact(Object.FindFirstObjectByType<EggPhysicsObject>(), pan);
    }

    // Cooks in half-second frames, so the cook time is exact, then drops the egg on the plate.
    private int CookAndPlate(int halfSeconds)
    {
        int before = battle.playerScore;
        for (int i = 0; i < halfSeconds; i++) Host.Frame(0.5f);
        Drag(0f, 4f);
        Contact(Object.FindFirstObjectByType<CookedEggPhysics>(), plate);
        // The 0.4 s run lets the scoring that follows the plate contact finish before the score is
        // read.
        Host.Run(0.4f);
        // Only the points gained by this plating are returned, not the running total.
        return battle.playerScore - before;
    }

    [Fact]
    public void EggCooksInThePanAndScoresOnThePlate()
    {
        Kitchen();
        DropEggInPan();
        Assert.Equal(EggGameplayController.GameState.Cooking, cook.currentState);
        SpriteRenderer sprite = Object.FindFirstObjectByType<SpriteRenderer>();
        // The sprite's grandparent is the pan, so the broken egg was placed under the pan when it
        // landed.
        Assert.Same(pan.transform, sprite.transform.parent.parent);
        Assert.True(sprite.color.a < 0.1f);

        for (int i = 0; i < 16; i++) Host.Frame(0.5f);
        Assert.Equal(1f, sprite.color.a, 3);
        Assert.InRange(sprite.color.r, 0.8f, 0.95f);

        // The egg has already cooked 16 × 0.5 = 8 s, so plating with no extra time falls in the +5
        // band.
        Assert.Equal(5, CookAndPlate(0));
        Assert.Equal("PERFECTLY SUN-BAKED! +5 PTS", battle.popupText.text);
        Assert.Equal(EggGameplayController.GameState.NeedEgg, cook.currentState);
    }

    /// <summary>
    /// Half-second counts map to cook times: 7 is 3.5 s and 25 is 12.5 s, both -1; 15 is 7.5 s and
    /// 17 is 8.5 s, both +5.
    /// </summary>
    [Theory]
    [InlineData(7, -1)]
    [InlineData(15, 5)]
    [InlineData(17, 5)]
    [InlineData(25, -1)]
    public void PlateScoresByCookTimeBands(int halfSeconds, int points)
    {
        Kitchen();
        DropEggInPan();
        Assert.Equal(points, CookAndPlate(halfSeconds));
    }

    [Theory]
    [InlineData(1, -1, "FLIP FAILED! EGG DROPPED! -1 PTS", EggGameplayController.GameState.NeedEgg)]
    [InlineData(0, 3, "SICK PAN FLIP! 😎 +3 PTS", EggGameplayController.GameState.Cooking)]
    public void DoubleClickWhileCookingFlips(int seed, int points, string popup, EggGameplayController.GameState state)
    {
        Kitchen();
        DropEggInPan();
        Host.Run(1f);
        // The seed decides the flip: seed 1 drops the egg for -1 and returns to NeedEgg, seed 0
        // scores +3 and keeps cooking.
        Random.InitState(seed);

        // The pointer is moved well left of the basket at 744 pixels before two clicks in a row.
        Host.SetMousePosition(new Vector3(100f, 540f, 0f));
        Click();
        Click();
        Assert.Equal(points, battle.playerScore);
        Assert.Equal(popup, battle.popupText.text);
        Assert.Equal(state, cook.currentState);
    }

    [Fact]
    public void WholeEggMissingThePanCostsAPoint()
    {
        Kitchen();
        // The drag ends at x = 8, past the plate, and the egg then hits a collider named Table
        // that carries none of the tags Box sets.
        Drag(-4f, 8f);
        Contact(Object.FindFirstObjectByType<EggPhysicsObject>(), Add<Collider>("Table"));

        Assert.Equal(-1, battle.playerScore);
        Assert.Equal("MISSED THE PAN! -1 PTS", battle.popupText.text);
        Assert.Equal(EggGameplayController.GameState.NeedEgg, cook.currentState);
    }

    [Fact]
    public void BattleEndsWithTheResultWhenTheTimerRunsOut()
    {
        SimpleFPSController bob = Bob();
        ObjectiveManager objectives = Objectives();
        battle = EggBattle();
        battle.matchDuration = 15f;
        Host.Frame();

        battle.StartEggBattle();
        Assert.True(battle.tutorialPanel.activeSelf);
        Assert.Equal("00:15", battle.timerText.text);
        battle.AddPlayerPoints(4, "EARLY");
        // Points added before Space leave the score at 0, because the match is not yet active.
        Assert.Equal(0, battle.playerScore);

        Press(KeyCode.Space);
        Assert.True(battle.isMatchActive && bob.isDialogueActive && battle.eggMinigameCamera.activeSelf);
        Assert.False(bob.playerCamera.gameObject.activeSelf);

        battle.AddPlayerPoints(100, "TEST");
        // 16 s passes the 15 s duration; by then the chef has scored on its own, yet the 100
        // points still win.
        Host.Run(16f);
        Assert.NotEqual(0, battle.chefScore);
        Assert.Equal("YOU WIN! 🍳", battle.scoreText.text);
        Assert.True(DialogueManager.GetFlag("EggWon"));
        Assert.False(DialogueManager.GetFlag("EggLost") || DialogueManager.GetFlag("EggDraw"));
        Assert.Equal("- Talk to people", objectives.objectiveText.text);
        Assert.True(bob.playerCamera.gameObject.activeSelf);
        Assert.False(bob.isDialogueActive);
    }
}
