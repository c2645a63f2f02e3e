using MelroNex;
using UnityEngine;
using Xunit;

public class BoneTests : Scene
{
    /// <summary>A horizontal chain along +x whose bones point their local y along it.</summary>
    static Transform Chain(int bones, out GameObject root)
    {
        root = Make("root", new Vector3(0, 2, 0));
        root.transform.rotation = Quaternion.Euler(0, 0, -90);
        Transform parent = root.transform;
        for (int i = 1; i <= bones; i++)
        {
            GameObject bone = new GameObject("bone" + i);
            bone.transform.parent = parent;
            bone.transform.localPosition = new Vector3(0, 0.3f, 0);
            bone.transform.localRotation = Quaternion.identity;
            parent = bone.transform;
        }
        return parent;
    }

    [Fact]
    public void ChainUnderManagerSwingsItsTipDown()
    {
        Transform tip = Chain(4, out GameObject root);
        PhysicalBone bone = root.AddComponent<PhysicalBone>();
        Make("manager", Vector3.zero).AddComponent<PhysicalBoneManager>().addBoneRoot(bone);

        Play(60);

        Assert.True(tip.position.y < 1.9f, "tip at " + tip.position);
    }
}
