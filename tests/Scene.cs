using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene and plays frames as the host does.</summary>
public abstract class Scene
{
    protected Scene()
    {
        EngineLoop.Clear();
        Application.isPlaying = true;
        Random.InitState(1);
        H3MP.Mod.managerObject = null;
        H3MP.GameManager.currentPlayerBody = null;
        H3MP.GameManager.OnPlayerBodyInit = null;
    }

    protected static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        return Program.Make(name, position, parent);
    }

    protected static void Play(int frames, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < frames; i++) EngineLoop.RunFrame(deltaTime);
    }
}
