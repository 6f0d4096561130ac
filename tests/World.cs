using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: the engine's state is static, so each test starts from an empty world.
/// </summary>
public abstract class World
{
    protected World()
    {
        Host.Reset();
        DialogueManager.GameFlags.Clear();
    }
}
