// The host's part for the game components: the FistVR player rig as the game builds it, with
// GM's statics pointing at it.
using FistVR;
using UnityEngine;

public static class GameRig
{
    /// <summary>
    /// "Player" holds the FVRPlayerBody and FVRMovementManager, with Head and the two controllers
    /// "Controller (left)" and "Controller (right)" (each an FVRViveHand with a palm collider and
    /// a pose override) as children; the scene settings sit on their own object.
    /// </summary>
    public static FVRPlayerBody Build()
    {
        GameObject player = new GameObject("Player");
        FVRPlayerBody body = player.AddComponent<FVRPlayerBody>();
        FVRMovementManager movement = player.AddComponent<FVRMovementManager>();
        body.Head = Child(player.transform, "Head", new Vector3(0, 1.7f, 0));
        FVRViveHand left = Hand(player.transform, "Controller (left)", new Vector3(-0.3f, 1.2f, 0.3f), movement);
        FVRViveHand right = Hand(player.transform, "Controller (right)", new Vector3(0.3f, 1.2f, 0.3f), movement);
        right.IsThisTheRightHand = true;
        left.OtherHand = right;
        right.OtherHand = left;
        body.LeftHand = movement.LeftHand = left.transform;
        body.RightHand = movement.RightHand = right.transform;

        GM.CurrentPlayerRoot = player.transform;
        GM.CurrentPlayerBody = body;
        GM.CurrentMovementManager = movement;
        GM.CurrentSceneSettings = new GameObject("SceneSettings").AddComponent<FVRSceneSettings>();
        return body;
    }

    public static Transform Child(Transform parent, string name, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go.transform;
    }

    static FVRViveHand Hand(Transform player, string name, Vector3 localPosition, FVRMovementManager movement)
    {
        Transform t = Child(player, name, localPosition);
        FVRViveHand hand = t.gameObject.AddComponent<FVRViveHand>();
        hand.Collider_Palm = t.gameObject.AddComponent<SphereCollider>();
        hand.PoseOverride = Child(t, "PoseOverride", Vector3.zero);
        hand.MovementManager = movement;
        return hand;
    }
}
