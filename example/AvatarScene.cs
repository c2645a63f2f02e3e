// The host's part for SelnoTra's avatar drivers: the player's controllers are devices whose
// trigger, stick and grip the host sets each frame, and what each hand holds is set as the game
// would.
using System;
using FistVR;
using SelnoTra;
using UnityEngine;

static partial class Program
{
    static T Item<T>(string name, Vector3 position, bool touchPose) where T : FVRInteractiveObject
    {
        T item = Make(name, position).AddComponent<T>();
        if (touchPose) item.PoseOverride_Touch = GameRig.Child(item.transform, name + " touch pose", new Vector3(0, 0.05f, 0));
        return item;
    }

    static string Report(AvatarRig a)
    {
        return "L " + a.leftTarget.position + " [" + AvatarRig.On(a.leftAnimator) + "] ik " + a.Slot(a.ik.solver.leftArm.target) + " grip " + a.leftFingers._handGrap
            + " | R " + a.rightTarget.position + " [" + AvatarRig.On(a.rightAnimator) + "] ik " + a.Slot(a.ik.solver.rightArm.target) + " grip " + a.rightFingers._handGrap;
    }

    /// <summary>
    /// One player rig driving an avatar with HPR and one with HPRold: the right hand takes a
    /// firearm and fires, the left takes a magazine, then lets go and cups the grip; then HPR once
    /// more under H3MP with a body that is not the current player's.
    /// </summary>
    static void AvatarScene()
    {
        FVRPlayerBody player = GameRig.Build();
        FVRViveHand left = player.LeftHand.GetComponent<FVRViveHand>(), right = player.RightHand.GetComponent<FVRViveHand>();
        AvatarRig a = AvatarRig.Build("avatar (HPR)", out HPR hpr);
        AvatarRig old = AvatarRig.Build("avatar (HPRold)", out HPRold hprOld);
        FVRFireArm gun = Item<FVRFireArm>("pistol", new Vector3(0.3f, 1.2f, 0.5f), true);
        FVRFireArmMagazine magazine = Item<FVRFireArmMagazine>("magazine", new Vector3(-0.3f, 1.1f, 0.4f), false);

        Action<string, Action> frame = (what, set) =>
        {
            set();
            EngineLoop.RunFrame(1f / 60f);
            Console.WriteLine(what);
            Console.WriteLine("  HPR    " + Report(a));
            Console.WriteLine("  HPRold " + Report(old));
            left.Input.TriggerDown = right.Input.TriggerDown = false;
        };

        frame("empty hands", () => { });
        frame("right takes the pistol (touch pose)", () => right.CurrentInteractable = gun);
        frame("right pulls the trigger", () => right.Input.TriggerFloat = 0.9f);
        frame("left takes a magazine", () => left.CurrentInteractable = magazine);
        frame("left lets go, moves under the grip", () =>
        {
            right.Input.TriggerFloat = 0f;
            left.CurrentInteractable = null;
            left.transform.position = right.transform.position + new Vector3(0, -0.1f, 0);
        });
        frame("left pulls its trigger: cups the grip", () => left.Input.TriggerDown = true);
        frame("cupped, right fires", () => right.Input.TriggerFloat = 1f);
        frame("left moves away 0.3: cup cleared", () => left.transform.position = right.transform.position + new Vector3(-0.3f, 0, 0));
        frame("left stick forward: walk, body turns to the head", () =>
        {
            left.Input.Secondary2AxisInputAxes = new Vector2(0, 1);
            player.Head.rotation = Quaternion.Euler(20, 30, 0);
        });
        Console.WriteLine("  walk MoveY " + a.walk.GetFloat("MoveY") + ", head at " + a.head.transform.position + ", neck turned " + a.neck.transform.eulerAngles
            + ", body turned " + a.root.transform.eulerAngles.y.ToString("F0"));

        Console.WriteLine("under H3MP, with a body that is not the current player's:");
        H3MP.Mod.managerObject = new GameObject("H3MP manager");
        H3MP.GameManager.currentPlayerBody = Make("my body", Vector3.zero).AddComponent<H3MP.Scripts.PlayerBody>();
        AvatarRig other = AvatarRig.Build("other player's avatar", out HPR otherDriver);
        otherDriver._h3mpbody = Make("their body", Vector3.zero).AddComponent<H3MP.Scripts.PlayerBody>();
        EngineLoop.RunFrame(1f / 60f);
        Console.WriteLine("  its HPR " + (other.root.GetComponent<HPR>() == null ? "removed itself" : "stays") + "; the local avatar's HPR "
            + (a.root.GetComponent<HPR>() == null ? "is gone" : "stays"));
    }
}
