/*
 * Tests the arcade plane's flight sequence. Hangar builds a floor, Bob, and the plane 30 units
 * back on z with its own camera and health slider; Trigger adds a phase trigger of a chosen type.
 * The tests start and stop flight directly or through an NPC dialogue action, feed trigger entries
 * by SendMessage, and check where Bob is parented, which camera is on, health and respawn, and the
 * warning cooldown read from the host log.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlaneTests : World
{
    private SimpleFPSController bob;
    private ArcadePlaneController plane;

    // Bob starts the scene switched off; the plane has its own camera and health bar.
    private void Hangar(bool bobActive = false)
    {
        Floor();
        bob = Bob();
        // Bob is off by default; the flight test shows that StartFlyingSequence switches him on.
        bob.gameObject.SetActive(bobActive);
        plane = Add<ArcadePlaneController>("Plane");
        plane.gameObject.AddComponent<Collider>();
        plane.transform.position = new Vector3(0f, 0f, -30f);
        plane.planeCamera = Add<Camera>("PlaneCamera");
        plane.planeHealthSlider = Add<Slider>("PlaneHealth");
    }

    private static PlanePhaseTrigger Trigger(PlanePhaseTrigger.TriggerType identity)
    {
        PlanePhaseTrigger trigger = Add<PlanePhaseTrigger>("Trigger");
        trigger.identity = identity;
        // Marked as a trigger so the collider takes the OnTriggerEnter messages the tests send.
        trigger.gameObject.AddComponent<Collider>().isTrigger = true;
        return trigger;
    }

    [Fact]
    public void FlightSeatsBobTurnsWithTheMouseAndStops()
    {
        Hangar();
        Host.Frame();
        // Before flight the plane's camera is off.
        Assert.False(plane.planeCamera.gameObject.activeSelf);

        plane.StartFlyingSequence();
        Assert.True(bob.gameObject.activeSelf && bob.isDialogueActive);
        Assert.Same(plane.transform, bob.transform.parent);
        Assert.False(bob.playerCamera.gameObject.activeSelf);
        Assert.True(plane.planeCamera.gameObject.activeSelf && plane.planeHealthSlider.gameObject.activeSelf);

        Host.SetAxis("Mouse X", 1f);
        Host.Run(1f);
        // Mouse X held at 1 for 1 s yaws the plane to 40 degrees, and it flies forward from z -30
        // to past -10.
        Assert.True(Vector3.Distance(Quaternion.Euler(0f, 40f, 0f) * Vector3.forward, plane.transform.forward) < 0.01f);
        Assert.True(plane.transform.position.z > -10f);

        plane.StopFlyingSequence();
        Assert.Null(bob.transform.parent);
        Assert.True(bob.playerCamera.gameObject.activeSelf);
        Assert.False(plane.planeCamera.gameObject.activeSelf || bob.isDialogueActive);
    }

    [Fact]
    public void CrashPutsThePlaneBackAtTheCheckpointWithFullHealth()
    {
        Hangar(bobActive: true);
        Add<GameManager>("GameManager");
        DialogueNPC pilot = Npc();
        pilot.oldplayer = new GameObject("WalkingBob");
        Host.Frame();

        // Here flight starts through the pilot's dialogue action instead of StartFlyingSequence.
        pilot.TriggerDialogueAction("StartFlyingSegment");
        Host.Run(1f);
        plane.TakeDamage(60f);
        // 100 minus 60 leaves 40; a second 60 would go below zero, and instead the plane returns
        // to its start at z -30 with full health, still flying.
        Assert.Equal(40f, plane.currentHealth);

        plane.TakeDamage(60f);
        Assert.Equal(new Vector3(0f, 0f, -30f), plane.transform.position);
        Assert.Equal(100f, plane.currentHealth);
        Assert.True(plane.isFlying);
    }

    [Fact]
    public void DamageCountsOnlyWhileFlying()
    {
        Hangar();
        Host.Frame();

        plane.TakeDamage(30f);
        // The plane is not flying yet, so the damage is ignored.
        Assert.Equal(100f, plane.currentHealth);
    }

    [Fact]
    public void TestModeFliesWithTheHealthBarShown()
    {
        Hangar();
        // Set before the first frame, testMode makes the plane fly on its own with the slider
        // shown at 100.
        plane.testMode = true;
        Host.Frame();

        Assert.True(plane.isFlying);
        Assert.True(plane.planeHealthSlider.gameObject.activeSelf);
        Assert.Equal(100f, plane.planeHealthSlider.value);
    }

    [Fact]
    public void EndCheckpointParksThePlaneAndPutsBobOnTheWingForTheCutscene()
    {
        DialogueManager dialogue = Dialogue();
        Hangar(bobActive: true);
        Transform staging = new GameObject("Staging").transform;
        // Turned 90 degrees about y, so the staging spot faces +x.
        staging.rotation = Quaternion.Euler(0f, 90f, 0f);
        plane.wingWalkSpot = new GameObject("Wing").transform;
        plane.wingWalkSpot.SetParent(plane.transform);
        plane.wingWalkSpot.localPosition = new Vector3(2f, 1f, 0f);
        plane.bossHealthBarObject = new GameObject("BossHealth");
        MusicManager music = Add<MusicManager>("Music");
        music.musicSource = music.gameObject.AddComponent<AudioSource>();
        music.bossMusic = new AudioClip();
        PlanePhaseTrigger trigger = Trigger(PlanePhaseTrigger.TriggerType.EndCheckpoint);
        trigger.designatedStagingSpot = staging;
        trigger.cutsceneDialogue = Npc(Node("Look, the sun!"));
        Host.Frame();

        plane.StartFlyingSequence();
        // Entering disables the trigger's collider, so the end checkpoint fires once.
        trigger.gameObject.SendMessage("OnTriggerEnter", plane.GetComponent<Collider>());
        Assert.False(trigger.GetComponent<Collider>().enabled);

        Host.Run(4f);
        Assert.Equal(staging.position, plane.transform.position);
        Assert.Equal(staging.forward, plane.transform.forward);
        Assert.Null(bob.transform.parent);
        // Bob lands at the wing spot's local (2, 1, 0) turned 90 degrees about y from the staging
        // origin, which gives (0, 1, -2).
        Assert.Equal(new Vector3(0f, 1f, -2f), bob.transform.position);
        Assert.True(bob.playerCamera.gameObject.activeSelf && plane.bossHealthBarObject.activeSelf);
        Assert.False(plane.planeCamera.gameObject.activeSelf || plane.planeHealthSlider.gameObject.activeSelf);
        Assert.True(music.musicSource.isPlaying);
        Assert.Same(music.bossMusic, music.musicSource.clip);
        Assert.Equal("Look, the sun!", dialogue.dialogueText.text);
    }

    [Fact]
    public void WrongWayWarningComesAtMostOncePerCooldown()
    {
        DialogueManager dialogue = Dialogue();
        Hangar(bobActive: true);
        PlanePhaseTrigger boundary = Trigger(PlanePhaseTrigger.TriggerType.WrongWayBoundary);
        boundary.scientistWarningDialogue = Npc(Node("Turn back!"));
        Host.Frame();
        plane.StartFlyingSequence();

        // The first entry shows the warning; an entry right after it falls inside the cooldown and
        // logs nothing.
        boundary.gameObject.SendMessage("OnTriggerEnter", plane.GetComponent<Collider>());
        Assert.True(dialogue.dialoguePanel.activeSelf);
        boundary.gameObject.SendMessage("OnTriggerEnter", plane.GetComponent<Collider>());
        Host.Run(8.1f);
        // 8.1 s later the cooldown is over, so this third entry logs again, two log lines in all.
        boundary.gameObject.SendMessage("OnTriggerEnter", plane.GetComponent<Collider>());

        Assert.Equal(2, Host.Log.FindAll(line => line.Contains("flew out of bounds")).Count);
    }
}
