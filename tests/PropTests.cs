/*
 * Checks four small scene props, each built alone and run for a set time: the automatic double
 * door, the billboard, the self-rotating spinner and the terrain scroller whose chunks loop.
 */
using UnityEngine;
using Xunit;

public class PropTests : World
{
    [Fact]
    public void DoubleDoorSlidesOpenWhileThePlayerIsInside()
    {
        AutomaticDoor door = Add<AutomaticDoor>("Door");
        door.isDoubleDoor = true;
        door.doorMesh = new GameObject("Left").transform;
        door.secondDoorMesh = new GameObject("Right").transform;
        door.doorMesh.SetParent(door.transform);
        door.secondDoorMesh.SetParent(door.transform);
        Collider bob = Add<Collider>("Bob");
        bob.tag = "Player";
        Host.Frame();

        door.gameObject.SendMessage("OnTriggerEnter", bob);
        Host.Run(3f);
        // After 3 s inside, the halves have slid apart along local z, the left to +3 and the right
        // to -3.
        Assert.Equal(new Vector3(0f, 0f, 3f), door.doorMesh.localPosition);
        Assert.Equal(new Vector3(0f, 0f, -3f), door.secondDoorMesh.localPosition);

        door.gameObject.SendMessage("OnTriggerExit", bob);
        Host.Run(3f);
        // After leaving, both halves return to their closed position at zero.
        Assert.Equal(Vector3.zero, door.doorMesh.localPosition);
        Assert.Equal(Vector3.zero, door.secondDoorMesh.localPosition);
    }

    [Fact]
    public void BillboardFacesTheMainCamerasWayUprightUnlessUnlocked()
    {
        Camera view = Add<Camera>("MainCamera");
        view.tag = "MainCamera";
        view.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
        Billboard tree = Add<Billboard>("Tree");
        Billboard sun = Add<Billboard>("Sun");
        sun.unlockYRotation = true;

        Host.Frame();
        Vector3 level = view.transform.forward;
        level.y = 0f;
        // The tree takes the camera's forward with y removed and renormalised, so it stays
        // upright; the unlocked sun takes the forward with its tilt.
        Assert.Equal(level.normalized, tree.transform.forward);
        Assert.Equal(view.transform.forward, sun.transform.forward);
    }

    [Fact]
    public void SelfRotationSpinsAboutUpAtItsSpeed()
    {
        SelfRotation spinner = Add<SelfRotation>("Spinner");
        spinner.Speed = 60f;
        spinner.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
        Vector3 forward = spinner.transform.forward;

        Host.Run(2f);
        // It keeps its lean: its up still stands 30 degrees off world up.
        Assert.Equal(Mathf.Cos(30f * Mathf.Deg2Rad), (spinner.transform.rotation * Vector3.up).y, 3);
        // 60 degrees per second for 2 s is a 120 degree turn about world up.
        Assert.True((spinner.transform.forward - Quaternion.AngleAxis(120f, Vector3.up) * forward).magnitude < 1e-3f);
    }

    [Fact]
    public void TerrainChunkPastTheEndJumpsAheadByTheLoop()
    {
        TerrainScroller scroller = Add<TerrainScroller>("Terrain");
        scroller.chunks = new[] { new GameObject("Chunk0").transform, new GameObject("Chunk1").transform };
        scroller.chunks[1].position = new Vector3(0f, 0f, 40f);

        Host.Run(1f);
        // After 1 s chunk 1 is at -10 and chunk 0, having passed the end, sits at 30, so they are
        // 40 apart again as they started, with chunk 0 now in front.
        Assert.Equal(30f, scroller.chunks[0].position.z, 2);
        Assert.Equal(-10f, scroller.chunks[1].position.z, 2);
    }
}
