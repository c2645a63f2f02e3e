// The host: builds each scene in code, as the engine would load it, and plays its frames.
// Usage: dotnet run --project example -- <scene>
using System;
using System.Collections.Generic;
using MelroNex;
using UnityEditor;
using UnityEngine;

static partial class Program
{
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
    {
        { "hair", Hair },
        { "bones", Bones },
        { "rope", Rope },
        { "bear", Bear },
        { "walk", Walk },
        { "mech", Mech },
        { "seat", Seat },
        { "tablet", Tablet },
        { "kick", KickScene },
        { "areas", Areas },
        { "avatar", AvatarScene },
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

    internal static GameObject Make(string name, Vector3 position, Transform parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    /// <summary>Hangs one bone after another under root, each length along its parent's local y; returns the last.</summary>
    internal static Transform Chain(Transform root, float length, params string[] names)
    {
        Transform parent = root;
        foreach (string name in names)
        {
            GameObject bone = new GameObject(name);
            bone.transform.parent = parent;
            bone.transform.localPosition = new Vector3(0, length, 0);
            bone.transform.localRotation = Quaternion.identity;
            parent = bone.transform;
        }
        return parent;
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
        Transform tip = Chain(root.transform, 0.3f, "hair1", "hairPlait_L", "hair3", "hairTip");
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
        Transform tip = Chain(root.transform, 0.4f, "bone1", "bone2", "bone3", "bone4", "bone5");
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

    /// <summary>A camera tagged MainCamera 10 above the origin, looking straight down (screen up is +z).</summary>
    internal static void TopCamera()
    {
        GameObject cam = Make("Main Camera", new Vector3(0, 10, 0), null, "MainCamera");
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        cam.AddComponent<Camera>();
    }

    /// <summary>The physics engine's part: a body that reaches the ground is stopped on it and told of the contact.</summary>
    static bool Land(Rigidbody body, float bottom, Collider ground, bool wasTouching)
    {
        float top = ground.transform.position.y + 0.05f;
        if (body.transform.position.y - bottom > top + 1e-4f) return false;
        body.velocity = Vector3.zero;
        body.transform.position = new Vector3(body.transform.position.x, top + bottom, body.transform.position.z);
        Collision contact = new Collision { collider = ground };
        body.gameObject.SendMessage(wasTouching ? "OnCollisionStay" : "OnCollisionEnter", contact);
        return true;
    }

    internal static Collider Ground(string name, float height)
    {
        BoxCollider box = Make(name, new Vector3(0, height - 0.05f, 0)).AddComponent<BoxCollider>();
        box.size = new Vector3(20, 0.1f, 20);
        return box;
    }

    /// <summary>The mouse position over a point of the ground plane, for the top camera.</summary>
    internal static Vector3 Pixel(float x, float z)
    {
        float perUnit = Screen.height / 2f / (10f * Mathf.Tan(30f * Mathf.Deg2Rad));
        return new Vector3(Screen.width / 2f + x * perUnit, Screen.height / 2f + z * perUnit, 0);
    }

    /// <summary>
    /// A rope handle (RopeController) with a hanging bone chain; Attach keeps the bear at the
    /// chain's end plus an offset. The mouse grabs the handle and drags it across the plane.
    /// </summary>
    static void Rope()
    {
        TopCamera();
        Collider plane = Ground("plane", 0f);
        // Off the origin: a plane hit at exactly (0,0,0) reads to RopeController as no sample yet.
        GameObject handle = Make("ropeHandle", new Vector3(0, 3, 1));
        RopeController rope = handle.AddComponent<RopeController>();
        rope.ropeCollider = handle.AddComponent<SphereCollider>();
        rope.ropeCollider.radius = 0.3f;
        rope.planeCollider = plane;
        GameObject chainRoot = Make("rope", new Vector3(0, 3, 1), handle.transform);
        chainRoot.transform.rotation = Quaternion.Euler(0, 0, 180);
        Transform end = Chain(chainRoot.transform, 0.4f, "rope1", "rope2", "rope3", "rope4");
        PhysicalBone chain = chainRoot.AddComponent<PhysicalBone>();
        Make("manager", Vector3.zero).AddComponent<PhysicalBoneManager>().addBoneRoot(chain);
        GameObject bear = Make("bear", Vector3.zero);
        Attach attach = Make("attach", Vector3.zero).AddComponent<Attach>();
        attach.ropeEnd = end;
        attach.bear = bear.transform;
        attach.offset = new Vector3(0, -0.5f, 0);

        Action<string> print = what => Console.WriteLine(what.PadRight(26) + " handle " + handle.transform.position + "  rope end " + end.position + "  bear " + bear.transform.position);
        Input.mousePosition = Pixel(0, 1);
        EngineLoop.RunFrame(1f / 60f);
        print("before");
        Input.Set("mouse0", true);
        EngineLoop.RunFrame(1f / 60f);
        print("grabbed (first sample)");
        for (int i = 1; i <= 60; i++)
        {
            Input.mousePosition = Pixel(i * 0.05f, 1);
            EngineLoop.RunFrame(1f / 60f);
            if (i % 15 == 0) print("dragging, mouse x " + (i * 0.05f).ToString("F2"));
        }
        Input.Set("mouse0", false);
        EngineLoop.RunFrame(1f / 60f);
        print("released");
        for (int i = 1; i <= 60; i++)
        {
            Input.mousePosition = Pixel(3 - i * 0.05f, 1);
            EngineLoop.RunFrame(1f / 60f);
        }
        print("mouse moved, not held");
        Play(1f, 30, f => print("rope settling"));
    }

    /// <summary>
    /// BearControl on a bear over the ground, dragged along a plane one unit up: grab, drag,
    /// release, fall and coast, stop on the ground, then ButtonDown reloads level 0.
    /// </summary>
    static void Bear()
    {
        BearControl control = null;
        Application.levels[0] = () =>
        {
            TopCamera();
            Collider ground = Ground("ground", 0f);
            Collider plane = Ground("dragPlane", 1f);
            GameObject bear = Make("bear", new Vector3(0, 0.5f, 0));
            bear.AddComponent<Rigidbody>();
            control = bear.AddComponent<BearControl>();
            control.bearCollider = bear.AddComponent<CapsuleCollider>();
            control.bearCollider.radius = 0.3f;
            control.bearCollider.height = 1f;
            control.planeCollider = plane;
            control.terrianCollider = ground;
        };
        Application.LoadLevel(0);
        bool touching = true;
        Action<string> frame = what =>
        {
            EngineLoop.RunFrame(1f / 60f);
            Rigidbody body = control.GetComponent<Rigidbody>();
            Collider ground = GameObject.Find("ground").GetComponent<Collider>();
            touching = Land(body, 0.5f, ground, touching);
            if (what != null) Console.WriteLine(what.PadRight(22) + " bear " + body.transform.position + (body.useGravity ? "  gravity on" : "  held") + (touching ? "  on the ground" : ""));
        };

        Input.mousePosition = Pixel(0, 0);
        frame("resting");
        Input.Set("mouse0", true);
        frame("grabbed");
        for (int i = 1; i <= 30; i++)
        {
            Input.mousePosition = Pixel(i * 0.04f, i * 0.02f);
            frame(i % 10 == 0 ? "dragging" : null);
        }
        // Released while still moving: the last drag step is the one the bear coasts with.
        Input.mousePosition = Pixel(31 * 0.04f, 31 * 0.02f);
        Input.Set("mouse0", false);
        frame("released");
        for (int i = 1; i <= 40; i++) frame(i % 5 == 0 ? "falling, coasting" : null);
        frame("after the contact");
        control.ButtonDown();
        Rigidbody reset = control.GetComponent<Rigidbody>();
        Console.WriteLine("ButtonDown: level 0 rebuilt, bear at " + reset.transform.position);
    }

    /// <summary>
    /// BodyController on a character with an animator and a rigidbody, a wind object turned by Q
    /// and E, and a Demo02Camera following it from behind and above at the frame rate it caps.
    /// </summary>
    static void Walk()
    {
        GameObject body = Make("character", Vector3.zero);
        Animator animator = body.AddComponent<Animator>();
        Rigidbody rig = body.AddComponent<Rigidbody>();
        rig.useGravity = false;
        body.AddComponent<HumanoidTwister>();
        BodyController controller = body.AddComponent<BodyController>();
        GameObject wind = Make("wind", new Vector3(0, 2, -2));
        controller.windObj = wind.transform;
        GameObject cam = Make("Main Camera", new Vector3(0, 5, -10), null, "MainCamera");
        cam.AddComponent<Camera>();
        cam.AddComponent<Demo02Camera>().follow = body.transform;
        Collider ground = Ground("ground", 0f);

        EngineLoop.RunFrame(1f / 60f);
        float dt = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
        Console.WriteLine("the camera caps the frame rate at " + Application.targetFrameRate + ": frames of " + dt + " s");
        Action<string, int> play = (what, frames) =>
        {
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.RunFrame(dt);
                Land(rig, 0f, ground, true);
            }
            Console.WriteLine(what.PadRight(24) + " at " + body.transform.position + " facing " + body.transform.eulerAngles.y.ToString("F0")
                + "  Speed " + animator.GetFloat("Speed").ToString("F2") + " Jump " + animator.GetBool("Jump") + " Action " + animator.GetInteger("Action")
                + "  wind " + wind.transform.position + " turned " + wind.transform.eulerAngles.y.ToString("F0")
                + "  camera " + cam.transform.position);
        };

        play("standing", 1);
        Input.SetAxis("Vertical", 1f);
        play("forward 1 s", 10);
        Input.SetAxis("Vertical", 0f);
        Input.SetAxis("Horizontal", 1f);
        play("right 1 s", 10);
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Vertical", -1f);
        play("back 1 s", 10);
        Input.SetAxis("Vertical", 0.05f);
        play("stick in the dead zone", 5);
        Input.SetAxis("Vertical", 0f);
        Input.Set("Jump", true);
        play("jump held", 1);
        Input.Set("Jump", false);
        Input.Set("Alpha1", true);
        play("key 1", 1);
        Input.Set("Alpha1", false);
        animator.currentStateTag = "spActions";
        play("action playing", 1);
        animator.currentStateTag = "";
        Input.Set("Alpha2", true);
        play("key 2", 1);
        Input.Set("Alpha2", false);
        Input.Set("Q", true);
        play("Q held 3 s", 30);
        Input.Set("Q", false);
        Input.Set("E", true);
        play("E held 1 s", 10);
        Input.Set("E", false);
        play("camera settling 3 s", 30);
    }
}
