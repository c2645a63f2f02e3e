/*
 * Checks how wind and forces move bone chains: directional and spherical zones, zones that copy a
 * Unity WindZone, and the manager's own constant and random forces. Most checks compare the
 * largest z reached by the tip of a fresh three-bone horizontal chain over one second, with the
 * random seed reset so every run sees the same gusts.
 */
using MelroNex;
using UnityEngine;
using Xunit;

/// <summary>Wind zones and the manager's own forces.</summary>
public class WindTests : Scene
{
    /// <summary>How far along z a horizontal chain's tip swings within a second, with the same gusts each time.</summary>
    static float SideSwing(System.Action<PhysicalBoneManager> setUp)
    {
        // SideSwing runs several times in one test, so the scene is cleared each time; otherwise
        // zones from earlier runs would still blow on later chains.
        EngineLoop.Clear();
        Random.InitState(7);
        Transform tip = BoneTests.Horizontal(3, out _, out PhysicalBoneManager manager);
        setUp(manager);
        float most = 0f;
        for (int i = 0; i < 60; i++)
        {
            EngineLoop.RunFrame(1f / 60f);
            // Only the peak is kept and it starts at zero, so a chain that never moves toward
            // positive z scores 0.
            most = System.Math.Max(most, tip.position.z);
        }
        return most;
    }

    static PhysicalBoneWindZone Zone(Vector3 position, WindZoneMode mode)
    {
        PhysicalBoneWindZone zone = Make("wind", position).AddComponent<PhysicalBoneWindZone>();
        zone.windMode = mode;
        zone.windMain = 0.3f;
        return zone;
    }

    [Fact]
    public void DirectionalWindPushesTheChainAlongTheZoneForward()
    {
        float blown = SideSwing(m => Zone(Vector3.zero, WindZoneMode.Directional));
        float scaled = SideSwing(m => { Zone(Vector3.zero, WindZoneMode.Directional); m.windZoneScale = 3f; });
        float sheltered = SideSwing(m => { Zone(Vector3.zero, WindZoneMode.Directional); m.receiveWind = false; });

        Assert.True(blown > 0.02f, "blown " + blown);
        Assert.True(scaled > blown * 1.5f, "scaled " + scaled + " blown " + blown);
        Assert.Equal(0f, sheltered, 3);
    }

    [Fact]
    public void SphericalWindBlowsOutwardAndFallsToZeroAtItsRadius()
    {
        PhysicalBoneWindZone zone = Zone(Vector3.zero, WindZoneMode.Spherical);
        zone.radius = 8f;
        // A frame is played before the zone is queried, just as the Unity-wind test plays one
        // frame before reading the copied values.
        Play(1);
        Transform target = Make("target", Vector3.zero).transform;

        target.position = new Vector3(0, 2, 0);
        Vector3 quarter = zone.getWindForce(target);
        target.position = new Vector3(0, 4, 0);
        Vector3 half = zone.getWindForce(target);
        target.position = new Vector3(0, 9, 0);
        Vector3 outside = zone.getWindForce(target);

        Assert.True(quarter.y > 0f && quarter.x == 0f && quarter.z == 0f, "force " + quarter);
        // With radius 8, distances 2 and 4 fit a linear falloff of 0.75 and 0.5, a ratio of 1.5,
        // and 9 lies past the radius.
        Assert.Equal(1.5f, quarter.magnitude / half.magnitude, 3);
        Assert.Equal(Vector3.zero, outside);
    }

    [Fact]
    public void WindZoneValuesComeFromAUnityWindZoneWhenThereIsOne()
    {
        GameObject withZone = Make("unity wind", Vector3.zero);
        WindZone unity = withZone.AddComponent<WindZone>();
        unity.mode = WindZoneMode.Spherical;
        unity.radius = 5f;
        unity.windMain = 2f;
        PhysicalBoneWindZone copying = withZone.AddComponent<PhysicalBoneWindZone>();
        PhysicalBoneWindZone own = Make("own wind", Vector3.zero).AddComponent<PhysicalBoneWindZone>();
        own.radius = 12f;

        Play(1);

        // Only the zone sharing an object with a WindZone takes its mode, radius and strength.
        Assert.True(copying.useUnityWindZone);
        Assert.Equal(WindZoneMode.Spherical, copying.windMode);
        Assert.Equal(5f, copying.radius);
        Assert.Equal(2f, copying.windMain);
        Assert.False(own.useUnityWindZone);
        Assert.Equal(12f, own.radius);
    }

    [Fact]
    public void ManagerForceAndRandomForcePushTheChain()
    {
        Assert.True(SideSwing(m => m.force = new Vector3(0, 0, 5)) > 0.05f);
        Assert.True(SideSwing(m => m.randomForce = new Vector3(0, 0, 10)) > 0.02f);
        // With no zones or forces the tip stays at z 0, so the other swings come from the forces.
        Assert.Equal(0f, SideSwing(m => { }), 3);
    }
}
