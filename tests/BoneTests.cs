/*
 * Tests how a PhysicalBoneManager steps PhysicalBone chains: fixed step timing, smoothing between
 * steps, frozen bones, attribute lookup, rotation limits, self-collision and the bone axis. Chain
 * builds a root at a given pose with bones named bone1 to boneN and initializes a PhysicalBone on
 * it. It then registers the chain with a fresh manager. Time advances either through Play or
 * through EngineLoop.RunFrame with explicit frame lengths. Several tests run the same scene twice,
 * once with a setting off and once on, clearing the loop in between, and compare the two results.
 */
using System;
using MelroNex;
using UnityEngine;
using Xunit;

/// <summary>The bone chain: fixed steps, smoothing, frozen bones, attributes, limits, self-collision, bone axis.</summary>
public class BoneTests : Scene
{
    /// <summary>A chain of bones of the given length from start, each bone's local y pointing along it.</summary>
    internal static Transform Chain(int bones, float length, Vector3 start, Quaternion rotation, out PhysicalBone chain, out PhysicalBoneManager manager)
    {
        GameObject root = Make("root", start);
        root.transform.rotation = rotation;
        string[] names = new string[bones];
        for (int i = 0; i < bones; i++) names[i] = "bone" + (i + 1);
        // Program.Chain returns the last transform it creates, which callers treat as the tip.
        Transform tip = Program.Chain(root.transform, length, names);
        chain = root.AddComponent<PhysicalBone>();
        // The chain is initialized before it is handed to the manager.
        chain.Initialize();
        manager = Make("manager", Vector3.zero).AddComponent<PhysicalBoneManager>();
        manager.addBoneRoot(chain);
        return tip;
    }

    /// <summary>A chain pointing along +x.</summary>
    internal static Transform Horizontal(int bones, out PhysicalBone chain, out PhysicalBoneManager manager)
    {
        // A rotation of -90 degrees about z turns the root's local y onto world +x, so the chain
        // starts level at height 2 and gravity has the full swing to drop it.
        return Chain(bones, 0.3f, new Vector3(0, 2, 0), Quaternion.Euler(0, 0, -90), out chain, out manager);
    }

    [Fact]
    public void ChainUnderManagerSwingsItsTipDown()
    {
        Transform tip = Horizontal(4, out _, out _);

        Play(60);

        // The chain started at y = 2, so the tip has to fall more than 0.1 within 60 frames.
        Assert.True(tip.position.y < 1.9f, "tip at " + tip.position);
    }

    [Fact]
    public void FixedStepsFollowTheAccumulatedTimeNotTheFrames()
    {
        // 1/64 s steps: a frame of 2.5 steps runs 2 and carries half a step into the next frame.
        Transform a = Horizontal(1, out PhysicalBone ca, out PhysicalBoneManager ma);
        ma.solveRate = 64;
        // With tweening off, bones move only on whole steps, so positions can be compared step for
        // step.
        ca.smoothTweening = false;
        EngineLoop.RunFrame(2.5f / 64f);
        // The 0.5-step frame plus the carried half step adds up to 3 steps in all, so the third
        // step runs on this frame.
        EngineLoop.RunFrame(0.5f / 64f);
        Vector3 split = a.position;
        // The total is now 3.5 steps, which adds no new step; with tweening off, the tip has to
        // stay where it was.
        EngineLoop.RunFrame(0.5f / 64f);
        Vector3 idle = a.position;

        EngineLoop.Clear();
        Transform b = Horizontal(1, out PhysicalBone cb, out PhysicalBoneManager mb);
        mb.solveRate = 64;
        cb.smoothTweening = false;
        // Three frames of exactly one step each give the same 3 steps the split run reached.
        for (int i = 0; i < 3; i++) EngineLoop.RunFrame(1f / 64f);

        Assert.True(Vector3.Distance(b.position, split) < 1e-5f, b.position + " / " + split);
        Assert.True(Vector3.Distance(split, idle) < 1e-5f, split + " / " + idle);
    }

    /// <summary>Frames (of 1/60 s) on which the tip moved, with 10 steps a second.</summary>
    static int MovingFrames(bool smooth)
    {
        EngineLoop.Clear();
        Transform tip = Horizontal(3, out PhysicalBone chain, out PhysicalBoneManager manager);
        manager.solveRate = 10;
        chain.smoothTweening = smooth;
        int moved = 0;
        for (int i = 0; i < 60; i++)
        {
            Vector3 before = tip.position;
            EngineLoop.RunFrame(1f / 60f);
            // A frame counts as moving only if the tip shifts by more than 1e-4.
            if ((tip.position - before).magnitude > 1e-4f) moved++;
        }
        return moved;
    }

    [Fact]
    public void SmoothTweeningMovesTheBonesBetweenSteps()
    {
        Assert.InRange(MovingFrames(false), 8, 11);
        Assert.InRange(MovingFrames(true), 40, 60);
    }

    [Fact]
    public void HighStiffnessTweenFixCarriesTheRootMotionIntoTheTween()
    {
        Vector3[] tips = new Vector3[2];
        for (int fix = 0; fix < 2; fix++)
        {
            EngineLoop.Clear();
            Transform tip = Horizontal(3, out PhysicalBone chain, out PhysicalBoneManager manager);
            manager.solveRate = 10;
            chain.highStiffnessTweenFix = fix == 1;
            for (int i = 0; i < 40; i++)
            {
                // The root is moved 0.05 along z every frame, 2 units over 40 frames, at only 10
                // steps a second. With the fix on, the tip has to end more than 0.01 further along
                // z.
                chain.transform.position += new Vector3(0, 0, 0.05f);
                EngineLoop.RunFrame(1f / 60f);
            }
            tips[fix] = tip.position;
        }
        Assert.True(tips[1].z - tips[0].z > 0.01f, tips[0] + " / " + tips[1]);
    }

    [Fact]
    public void FrozenBoneKeepsItsRestPoseWhileTheOthersSwing()
    {
        Horizontal(4, out PhysicalBone chain, out _);
        // Transform.Find walks the slash-separated path, so this is bone2 under bone1.
        Transform frozen = chain.transform.Find("bone1/bone2");
        Quaternion rest = frozen.localRotation;
        chain.getBoneAttribute("bone2").freezed = true;

        Play(60);

        Assert.Equal(0f, Quaternion.Angle(rest, frozen.localRotation), 3);
        // The bone above the frozen one has to turn more than 5 degrees, which shows the chain
        // still swung.
        Assert.True(Quaternion.Angle(Quaternion.identity, chain.transform.Find("bone1").localRotation) > 5f);
    }

    [Fact]
    public void BoneAttributesAreFoundByBoneName()
    {
        Horizontal(3, out PhysicalBone chain, out _);
        BoneAttribute attribute = new BoneAttribute { freezed = true };

        Assert.True(chain.setBoneAttribute("bone1", attribute));
        Assert.Same(attribute, chain.getBoneAttribute("bone1"));
        Assert.Null(chain.getBoneAttribute("nothing"));
        Assert.False(chain.setBoneAttribute("nothing", attribute));
        // Setting fails on a null attribute just as it does on an unknown name.
        Assert.False(chain.setBoneAttribute("bone1", null));
        // The tip is a leaf, so it is no bone.
        Assert.Null(chain.getBoneAttribute("bone3"));
    }

    [Fact]
    public void RotationConeHoldsEachBoneWithinTheLimitOfItsRestDirection()
    {
        Transform tip = Horizontal(1, out PhysicalBone chain, out _);
        chain.rotationLimit = true;
        chain.maxRotationAngle = 20f;
        // With no stiffness nothing pulls the bone back, so gravity presses it against the
        // 20-degree cone; the range allows 5 degrees under the limit and 1 over it.
        chain.stiffness = 0f;
        Vector3 rest = tip.position - chain.transform.position;

        Play(120);

        float angle = Quaternion.Angle(Quaternion.identity, Quaternion.FromToRotation(rest, tip.position - chain.transform.position));
        Assert.InRange(angle, 15f, 21f);
    }

    [Fact]
    public void RotationAxisKeepsTheBonesInThePlaneAcrossIt()
    {
        float[] side = new float[2];
        for (int limit = 0; limit < 2; limit++)
        {
            EngineLoop.Clear();
            Transform tip = Horizontal(3, out PhysicalBone chain, out PhysicalBoneManager manager);
            // A force of 8 along z pushes the tips out of the chain's xy plane; the free run has
            // to move more than 0.1 that way and the limited run must stay at 0.
            manager.force = new Vector3(0, 0, 8);
            // The chain's local z is the world z: the bones swing only around it.
            chain.rotationLimit = limit == 1;
            chain.rotationAxis = new Vector3(0, 0, 1);
            Play(60);
            side[limit] = tip.position.z;
        }
        Assert.True(side[0] > 0.1f, "free tip z " + side[0]);
        Assert.Equal(0f, side[1], 2);
    }

    [Fact]
    public void SelfCollisionKeepsTwoBranchesApart()
    {
        float[] closest = new float[2];
        for (int self = 0; self < 2; self++)
        {
            EngineLoop.Clear();
            GameObject root = Make("root", new Vector3(0, 0, 0));
            Transform[] tips = new Transform[2];
            for (int b = 0; b < 2; b++)
            {
                GameObject start = Make("branch" + b, new Vector3(b == 0 ? -0.3f : 0.3f, 0, 0), root.transform);
                tips[b] = Make("tip" + b, new Vector3(b == 0 ? -0.3f : 0.3f, 1, 0), start.transform).transform;
            }
            PhysicalBone chain = root.AddComponent<PhysicalBone>();
            chain.Initialize();
            chain.gravity = 0f;
            // Only self-collision differs between the two runs; gravity is off so only the side
            // force moves the branches.
            chain.selfCollision = self == 1;
            chain.radius = 0.2f;
            // The left branch stands stiff; a side force swings the right one, the later bone, past it.
            chain.setBoneAttribute("branch0", new BoneAttribute { useIndividualAttribute = true, stiffness = 2000f, airFriction = 5f });
            PhysicalBoneManager manager = Make("manager", Vector3.zero).AddComponent<PhysicalBoneManager>();
            manager.addBoneRoot(chain);
            manager.force = new Vector3(-30, 0, 0);
            // Starting at MaxValue lets the first measured distance become the minimum.
            closest[self] = float.MaxValue;
            for (int i = 0; i < 90; i++)
            {
                EngineLoop.RunFrame(1f / 60f);
                // The minimum over all 90 frames is kept, so a brief pass-through in the free run
                // is caught. With radius 0.2 on each branch, the tips have to stay more than 0.35
                // apart.
                closest[self] = Math.Min(closest[self], Vector3.Distance(tips[0].position, tips[1].position));
            }
        }
        Assert.True(closest[0] < 0.3f, "without self-collision " + closest[0]);
        Assert.True(closest[1] > 0.35f, "with self-collision " + closest[1]);
    }

    [Fact]
    public void BoneAxisNamesTheLocalAxisThatPointsAlongTheBone()
    {
        // Bones whose local x runs along the chain, with no gravity: stiffness holds them at rest
        // once the bone axis is x.
        GameObject root = Make("root", new Vector3(0, 2, 0));
        Transform parent = root.transform;
        for (int i = 1; i <= 3; i++)
        {
            GameObject bone = new GameObject("bone" + i);
            bone.transform.parent = parent;
            // Each bone is offset 0.3 along its parent's local x, so the bones run along x instead
            // of the y that Chain uses.
            bone.transform.localPosition = new Vector3(0.3f, 0, 0);
            parent = bone.transform;
        }
        PhysicalBone chain = root.AddComponent<PhysicalBone>();
        chain.gravity = 0f;
        chain.boneAxis = AxisEnum.x;
        PhysicalBoneManager manager = root.AddComponent<PhysicalBoneManager>();
        manager.addBoneRoot(chain);
        Vector3 rest = parent.position;

        Play(60);

        Assert.True(Vector3.Distance(rest, parent.position) < 0.01f, "tip moved to " + parent.position);
        // Naming axis x sets boneAxisValue to the unit x vector.
        Assert.Equal(Vector3.right, chain.boneAxisValue);
    }
}
