/*
 * Captures what the scene-view gizmos and the wind-zone inspector print to the console and checks
 * that text. Printed swaps Console.Out for a StringWriter around one action, so each call returns
 * only that action's output. Gizmos are drawn through EngineLoop.DrawGizmos, with
 * Application.isPlaying switched to choose edit-time or play-time drawing.
 */
using System;
using System.IO;
using MelroNex;
using UnityEditor;
using UnityEngine;
using Xunit;

/// <summary>What the bone system draws in the scene view and shows in the wind-zone inspector.</summary>
public class GizmoTests : Scene
{
    /// <summary>
    /// The old writer is put back in finally, so a throwing action still leaves the console
    /// restored.
    /// </summary>
    static string Printed(Action act)
    {
        TextWriter console = Console.Out;
        StringWriter text = new StringWriter();
        Console.SetOut(text);
        try { act(); }
        finally { Console.SetOut(console); }
        return text.ToString();
    }

    [Fact]
    public void BonesDrawTheirSpheresAtEditTimeAndInPlay()
    {
        // A horizontal chain of three bones: bone1 is frozen, and bone2 gets a rotation limit
        // about z.
        BoneTests.Horizontal(3, out PhysicalBone chain, out _);
        chain.getBoneAttribute("bone1").freezed = true;
        chain.setBoneAttribute("bone2", new BoneAttribute { rotationLimit = true, rotationAxis = new Vector3(0, 0, 1) });

        Application.isPlaying = false;
        string edit = Printed(EngineLoop.DrawGizmos);
        Application.isPlaying = true;
        // Thirty played frames move the unfrozen bones before the second drawing.
        Play(30);
        string play = Printed(EngineLoop.DrawGizmos);

        // At edit time each bone is drawn at its children's mean: frozen gray, others red, the
        // rotation axis as a yellow line.
        Assert.Contains("gizmo wire sphere at (0.30, 2.00, 0.00) radius 0.100 red", edit);
        Assert.Contains("gizmo wire sphere at (0.60, 2.00, 0.00) radius 0.100 gray", edit);
        Assert.Contains("gizmo line (0.90, 2.00, -0.10) to (0.90, 2.00, 0.10) yellow", edit);
        // In play the unfrozen bones are drawn where they were simulated; the frozen one is drawn as at edit time.
        Assert.Equal(2, play.Split("radius 0.100 red").Length - 1);
        Assert.Contains("radius 0.100 gray", play);
        Assert.DoesNotContain("(0.30, 2.00, 0.00) radius 0.100 red", play);
    }

    [Fact]
    public void CollidersAndWindZonesDrawTheirShapes()
    {
        GameObject sphere = Make("sphere", new Vector3(1, 0, 0));
        sphere.AddComponent<SphereCollider>().radius = 0.5f;
        sphere.AddComponent<PhysicalBoneCollider>();
        GameObject capsule = Make("capsule", new Vector3(0, 0, 0));
        capsule.AddComponent<CapsuleCollider>();
        capsule.AddComponent<PhysicalBoneCollider>();
        GameObject box = Make("box", new Vector3(0, 3, 0));
        box.AddComponent<BoxCollider>();
        box.AddComponent<PhysicalBoneCollider>();
        PhysicalBoneWindZone directional = Make("wind", new Vector3(0, 5, 0)).AddComponent<PhysicalBoneWindZone>();
        PhysicalBoneWindZone spherical = Make("sphere wind", new Vector3(0, 6, 0)).AddComponent<PhysicalBoneWindZone>();
        spherical.windMode = WindZoneMode.Spherical;
        // This object has a Unity WindZone as well as the bone wind zone, and nothing is drawn at
        // its position.
        GameObject unity = Make("unity wind", new Vector3(0, 7, 0));
        unity.AddComponent<WindZone>();
        unity.AddComponent<PhysicalBoneWindZone>();
        Play(1);

        Application.isPlaying = false;
        string drawn = Printed(EngineLoop.DrawGizmos);

        Assert.Contains("gizmo wire sphere at (1.00, 0.00, 0.00) radius 0.500 blue", drawn);
        // A capsule of height 2 and radius 0.5: a cylinder mesh from one end, a sphere at each end.
        Assert.Contains("gizmo wire mesh Assets/PhysicalBone/Editor/CylinderMesh.fbx at (0.00, -0.50, 0.00) rotation (270.00, 0.00, 0.00) scale (0.50, 0.50, 1.00) blue", drawn);
        Assert.Contains("gizmo wire sphere at (0.00, 0.50, 0.00) radius 0.500 blue", drawn);
        Assert.Contains("gizmo wire mesh Assets/PhysicalBone/Editor/CubeMesh.fbx at (0.00, 3.00, 0.00) rotation (0.00, 0.00, 0.00) scale (1.00, 1.00, 1.00) blue", drawn);
        // The directional zone draws an arrow mesh scaled 70, and the spherical one a sphere of
        // radius 20, both cyan.
        Assert.Contains("gizmo wire mesh Assets/PhysicalBone/Editor/ArrowMesh.fbx at (0.00, 5.00, 0.00) rotation (0.00, 0.00, 0.00) scale (70.00, 70.00, 70.00) cyan", drawn);
        Assert.Contains("gizmo wire sphere at (0.00, 6.00, 0.00) radius 20.000 cyan", drawn);
        Assert.DoesNotContain("(0.00, 7.00, 0.00)", drawn);
    }

    [Fact]
    public void WindZoneInspectorShowsTheRadiusOnlyInSphericalModeAndHidesAllWhileUsingTheWindZone()
    {
        PhysicalBoneWindZone zone = Make("wind", Vector3.zero).AddComponent<PhysicalBoneWindZone>();
        zone.useUnityWindZone = false;
        // The inspector is created with Unity wind off, then printed in directional mode, in
        // spherical mode and with Unity wind on.
        Editor inspector = Editor.CreateEditor(zone, typeof(PhysicalBoneWindZoneInspector));

        string directional = Printed(inspector.OnInspectorGUI);
        zone.windMode = WindZoneMode.Spherical;
        string spherical = Printed(inspector.OnInspectorGUI);
        zone.useUnityWindZone = true;
        string unity = Printed(inspector.OnInspectorGUI);

        // Directional mode prints six fields in this order, each showing its default value.
        Assert.Equal(new[] { "useUnityWindZone: False", "windMode: Directional", "windMain: 1", "windTurbulence: 1", "windPulseFrequency: 0.5", "windPulseMagnitude: 0.01" },
            directional.Replace("inspector ", "").Trim().Split(Environment.NewLine));
        // Spherical mode prints radius 20 right after windMode. With useUnityWindZone on, only
        // that field is printed.
        Assert.Contains("inspector windMode: Spherical" + Environment.NewLine + "inspector radius: 20", spherical);
        Assert.Equal("inspector useUnityWindZone: True", unity.Trim());
    }
}
