// The host: builds each scene in code, as the engine would load it, and plays its frames.
// Usage: dotnet run --project example -- <scene>
using System;
using System.Collections.Generic;
using MelroNex;
using UnityEditor;
using UnityEngine;

static class Program
{
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
    {
        { "hair", Hair },
        { "bones", Bones },
    };

    static int Main(string[] args)
    {
        if (args.Length != 1 || !scenes.ContainsKey(args[0]))
        {
            Console.WriteLine("usage: dotnet run --project example -- <scene>   scenes: " + string.Join(", ", scenes.Keys));
            return 2;
        }
        scenes[args[0]]();
        return 0;
    }

    static GameObject Make(string name, Vector3 position, Transform parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    /// <summary>Plays seconds of frames at 60 a second, calling every at each printEvery-th frame.</summary>
    static void Play(float seconds, int printEvery, Action<int> every)
    {
        int frames = (int)(seconds * 60);
        for (int f = 1; f <= frames; f++)
        {
            EngineLoop.RunFrame(1f / 60f);
            if (f % printEvery == 0) every(f);
        }
    }

    /// <summary>
    /// DynamicalSetup as the engine loads it: a horizontal hair chain tagged HairTest (each bone's
    /// local y pointing along the chain), a Sphere below it and a Wind object blowing along z.
    /// </summary>
    static void Hair()
    {
        GameObject root = Make("hairRoot", new Vector3(0, 2, 0), null, "HairTest");
        root.transform.rotation = Quaternion.Euler(0, 0, -90);
        Transform parent = root.transform;
        foreach (string name in new[] { "hair1", "hairPlait_L", "hair3", "hairTip" })
        {
            GameObject bone = new GameObject(name);
            bone.transform.parent = parent;
            bone.transform.localPosition = new Vector3(0, 0.3f, 0);
            bone.transform.localRotation = Quaternion.identity;
            parent = bone.transform;
        }
        Transform tip = parent;
        Make("Sphere", new Vector3(0.9f, 1.2f, 0), null, "Sphere");
        Make("Wind", new Vector3(0, 2, -3), null, "Wind");
        Make("Setup", Vector3.zero).AddComponent<DynamicalSetup>();

        Console.WriteLine("hair: tip of a 4-bone chain starting horizontal at " + tip.position);
        Play(4f, 15, f => Console.WriteLine("t=" + (f / 60f).ToString("F2") + "s tip " + tip.position));
    }

    /// <summary>
    /// A five-bone chain under a PhysicalBoneManager with a capsule, a box and a terrain in its
    /// way (the terrain with a friction material), a spherical wind zone and one bone limited to
    /// a 30 degree cone.
    /// </summary>
    static void Bones()
    {
        GameObject root = Make("chain", new Vector3(0, 3, 0));
        root.transform.rotation = Quaternion.Euler(0, 0, -90);
        Transform parent = root.transform;
        for (int i = 1; i <= 5; i++)
        {
            GameObject bone = new GameObject("bone" + i);
            bone.transform.parent = parent;
            bone.transform.localPosition = new Vector3(0, 0.4f, 0);
            bone.transform.localRotation = Quaternion.identity;
            parent = bone.transform;
        }
        Transform tip = parent;
        PhysicalBone chain = root.AddComponent<PhysicalBone>();
        chain.Initialize();
        chain.setBoneAttribute("bone2", new BoneAttribute { rotationLimit = true, maxRotationAngle = 30f });

        PhysicalBoneManager manager = Make("manager", Vector3.zero).AddComponent<PhysicalBoneManager>();
        manager.addBoneRoot(chain);

        GameObject capsule = Make("capsule", new Vector3(1.2f, 2.3f, 0));
        CapsuleCollider cc = capsule.AddComponent<CapsuleCollider>();
        cc.radius = 0.15f;
        cc.height = 1f;
        cc.direction = 2;
        capsule.transform.localScale = new Vector3(1, 1, 2);
        GameObject box = Make("box", new Vector3(0.5f, 2.2f, 0));
        box.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 1f);
        GameObject ground = Make("terrain", new Vector3(-5, 2.1f, -5));
        TerrainCollider terrain = ground.AddComponent<TerrainCollider>();
        terrain.terrainData.size = new Vector3(10, 1, 10);
        terrain.material = new PhysicMaterial { name = "rough", staticFriction = 0.9f, dynamicFriction = 0.5f };
        foreach (GameObject go in new[] { capsule, box, ground })
        {
            manager.addGlobalCollider(go.AddComponent<PhysicalBoneCollider>());
        }

        PhysicalBoneWindZone wind = Make("wind", new Vector3(-2, 3, 0)).AddComponent<PhysicalBoneWindZone>();
        wind.windMode = WindZoneMode.Spherical;
        wind.radius = 8f;

        Console.WriteLine("bones: tip of a 5-bone chain starting horizontal at " + tip.position);
        Play(4f, 15, f => Console.WriteLine("t=" + (f / 60f).ToString("F2") + "s tip " + tip.position));

        Console.WriteLine("gizmos:");
        EngineLoop.DrawGizmos();

        Editor inspector = Editor.CreateEditor(wind, typeof(PhysicalBoneWindZoneInspector));
        Console.WriteLine("wind-zone inspector, spherical:");
        inspector.OnInspectorGUI();
        wind.windMode = WindZoneMode.Directional;
        Console.WriteLine("wind-zone inspector, directional:");
        inspector.OnInspectorGUI();
        wind.useUnityWindZone = true;
        Console.WriteLine("wind-zone inspector, using the WindZone:");
        inspector.OnInspectorGUI();
    }
}
