/*
 * Tests how bones meet colliders. A one-bone pendulum with no stiffness swings down from the
 * horizontal onto an obstacle placed in its path. The obstacle is registered either globally
 * through the manager or locally on the chain, and the tip must end outside the collider's
 * surface. Slide drops a bone onto a terrain floor, pushes it sideways and measures how far it
 * slides, so that different friction settings can be compared.
 */
using System;
using MelroNex;
using UnityEngine;
using Xunit;

/// <summary>Bones against sphere, capsule, box and terrain colliders, and friction.</summary>
public class ColliderTests : Scene
{
    /// <summary>A one-bone pendulum of length 1 from (0,2,0), starting along +x with no stiffness.</summary>
    static Transform Pendulum(out PhysicalBone chain, out PhysicalBoneManager manager)
    {
        // One bone of length 1 starts along +x from (0, 2, 0), so its tip would swing down through
        // (0.6, 1.2, 0) toward (0, 1, 0).
        Transform tip = BoneTests.Chain(1, 1f, new Vector3(0, 2, 0), Quaternion.Euler(0, 0, -90), out chain, out manager);
        chain.stiffness = 0f;
        return tip;
    }

    /// <summary>A collider across the pendulum's path, around (0.6, 1.2, 0).</summary>
    static Collider Obstacle(string shape)
    {
        GameObject go = Make(shape, new Vector3(0.6f, 1.2f, 0));
        switch (shape)
        {
            case "sphere":
                // A sphere of radius 0.25 around (0.6, 1.2, 0) lies in the pendulum's swing.
                go.AddComponent<SphereCollider>().radius = 0.25f;
                break;
            case "capsuleX":
                // Scaled 2 across the axis: the radius doubles to 0.2.
                go.transform.localScale = new Vector3(1, 2, 1);
                CapsuleCollider x = go.AddComponent<CapsuleCollider>();
                x.direction = 0;
                x.radius = 0.1f;
                x.height = 1f;
                break;
            case "capsuleY":
                // This capsule keeps the default direction, y.
                CapsuleCollider y = go.AddComponent<CapsuleCollider>();
                y.radius = 0.2f;
                y.height = 0.8f;
                break;
            case "capsuleZ":
                // The scale of 2 lies along the capsule's own z axis, not across it, so the radius
                // stays 0.2.
                go.transform.localScale = new Vector3(1, 1, 2);
                CapsuleCollider z = go.AddComponent<CapsuleCollider>();
                z.direction = 2;
                z.radius = 0.2f;
                z.height = 1f;
                break;
            case "box":
                // The box is tilted 30 degrees about z, so the pendulum meets an edge instead of a
                // face square to it.
                go.transform.rotation = Quaternion.Euler(0, 0, 30);
                go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
                break;
            case "terrain":
                // A terrain's position is its corner, so with size 5 by 10 it covers x from 0.3 to
                // 5.3 and z from -5 to 5, across the pendulum's plane at z = 0.
                go.transform.position = new Vector3(0.3f, 1.3f, -5);
                go.AddComponent<TerrainCollider>().terrainData.size = new Vector3(5, 1, 10);
                break;
        }
        return go.GetComponent<Collider>();
    }

    [Theory]
    [InlineData("sphere", false)]
    [InlineData("capsuleX", false)]
    [InlineData("capsuleY", false)]
    [InlineData("capsuleZ", false)]
    [InlineData("box", false)]
    [InlineData("terrain", false)]
    [InlineData("sphere", true)]
    [InlineData("box", true)]
    public void ColliderStopsTheSwingingBoneOutsideItsSurface(string shape, bool local)
    {
        Transform tip = Pendulum(out PhysicalBone chain, out PhysicalBoneManager manager);
        Collider obstacle = Obstacle(shape);
        PhysicalBoneCollider boneCollider = obstacle.gameObject.AddComponent<PhysicalBoneCollider>();
        if (local) chain.addLocalCollider(boneCollider);
        else manager.addGlobalCollider(boneCollider);

        Play(120);

        // Unblocked, the tip would hang at (0, 1, 0).
        Assert.True(tip.position.x > 0.4f, shape + ": tip at " + tip.position);
        float gap = Vector3.Distance(obstacle.ClosestPoint(tip.position), tip.position);
        // The tip must keep more than 0.07 from the nearest point of the collider, not just end on
        // its far side.
        Assert.True(gap > 0.07f, shape + ": tip " + gap + " from the surface");
    }

    [Fact]
    public void BoneColliderWithoutAColliderDoesNothing()
    {
        Transform tip = Pendulum(out PhysicalBone chain, out PhysicalBoneManager manager);
        // Neither bone collider object has a Collider, so the pendulum hangs freely whether they
        // are added globally or locally.
        manager.addGlobalCollider(Make("empty", new Vector3(0.6f, 1.2f, 0)).AddComponent<PhysicalBoneCollider>());
        chain.addLocalCollider(Make("empty2", new Vector3(0.6f, 1.2f, 0)).AddComponent<PhysicalBoneCollider>());

        Play(120);

        Assert.True(Vector3.Distance(new Vector3(0, 1, 0), tip.position) < 0.1f, "tip at " + tip.position);
    }

    /// <summary>
    /// A bone that falls from the horizontal onto a floor and rests there, then is pushed sideways
    /// along z by the manager; returns how far the tip slid.
    /// </summary>
    static float Slide(PhysicMaterial material, bool colliderFriction = true)
    {
        EngineLoop.Clear();
        // The bone starts level at height 1.6 with length 1 and would hang down to 0.6, so it
        // falls onto the floor at height 1.
        Transform tip = BoneTests.Chain(1, 1f, new Vector3(0, 1.6f, 0), Quaternion.Euler(0, 0, -90), out PhysicalBone chain, out PhysicalBoneManager manager);
        chain.stiffness = 0f;
        chain.colliderFriction = colliderFriction;
        GameObject floor = Make("floor", new Vector3(-5, 1f, -5));
        TerrainCollider terrain = floor.AddComponent<TerrainCollider>();
        terrain.terrainData.size = new Vector3(10, 1, 10);
        if (material != null) terrain.material = material;
        manager.addGlobalCollider(floor.AddComponent<PhysicalBoneCollider>());
        Play(60);
        // The start is taken after 60 settling frames, so the measure covers only the push.
        float start = tip.position.z;
        // A force of 5 along z pushes the resting bone sideways for the next 60 frames.
        manager.force = new Vector3(0, 0, 5);
        Play(60);
        return tip.position.z - start;
    }

    [Fact]
    public void FrictionComesFromTheColliderMaterial()
    {
        float none = Slide(new PhysicMaterial { staticFriction = 0f, dynamicFriction = 0f });
        Assert.True(none > 0.2f, "frictionless slide " + none);
        // The default material (0.6 each) holds against 5 N on a 9.8 N press.
        Assert.True(Slide(null) < 0.02f, "default material slide " + Slide(null));
        // With colliderFriction off, the default material no longer holds the bone.
        Assert.True(Slide(null, false) > 0.2f, "friction off slide " + Slide(null, false));
    }

    [Fact]
    public void StaticFrictionHoldsABoneAtRestAndDynamicFrictionBrakesAMovingOne()
    {
        float staticOnly = Slide(new PhysicMaterial { staticFriction = 0.9f, dynamicFriction = 0f });
        float dynamicOnly = Slide(new PhysicMaterial { staticFriction = 0f, dynamicFriction = 0.9f });
        float none = Slide(new PhysicMaterial { staticFriction = 0f, dynamicFriction = 0f });

        Assert.True(staticOnly < 0.02f, "static only " + staticOnly);
        // Dynamic friction alone lets the bone start moving but has to cut the slide below 80% of
        // the frictionless distance.
        Assert.True(dynamicOnly > 0.02f && dynamicOnly < none * 0.8f, "dynamic only " + dynamicOnly + " none " + none);
    }
}
