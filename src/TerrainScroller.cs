using UnityEngine;

public class TerrainScroller : MonoBehaviour
{
    [Header("Scroll Settings")]
    public float scrollSpeed = 50f;

    [Tooltip("The exact length of ONE terrain block along the Z-axis")]
    public float chunkLength = 40f;

    [Header("The Terrain Chunks")]
    [Tooltip("Drag all your terrain chunks into this list in order!")]
    public Transform[] chunks;

    void Update()
    {
        // Recomputed every frame, so changing chunk count or length at runtime takes effect at
        // once.
        float totalLoopLength = chunkLength * chunks.Length;

        for (int i = 0; i < chunks.Length; i++)
        {
            // 1. Move each chunk backwards to fake forward movement
            chunks[i].Translate(Vector3.back * scrollSpeed * Time.deltaTime);

            // 2. If this chunk has moved past the point where it exits the camera view...
            if (chunks[i].position.z <= -chunkLength)
            {
                // -> Teleport it forward by exactly the total length of all chunks combined!
                chunks[i].position += Vector3.forward * totalLoopLength;
            }
        }
    }
}
