/*
 * Checks that both the HPR and HPRold drivers move a worn avatar from the player's hands and
 * headset. Each test builds the player rig and avatar through Avatar and sets hand inputs and held
 * items straight on the FVRViveHand fields. It then advances with Frame and checks the avatar's
 * hand targets, animator states, the IK slot chosen for each arm and the finger grip flag.
 * Theories run every case once per driver through the old flag. The H3MP fact builds its own scene
 * to check which body keeps its driver and where the hands come from.
 */
using FistVR;
using SelnoTra;
using UnityEngine;
using Xunit;

/// <summary>HPR and HPRold driving a worn body from the player's hands and headset.</summary>
public class AvatarTests : Scene
{
    /// <summary>
    /// Set by Avatar and read by the later steps of the same test, so Avatar must run before any
    /// step that uses the player or the hands.
    /// </summary>
    FVRPlayerBody player;
    FVRViveHand left, right;

    /// <summary>
    /// Builds the player rig before the avatar and fetches both FVRViveHand components for the test
    /// to drive. It then plays one frame before returning, so the test's own inputs take effect
    /// from the second frame on.
    /// </summary>
    AvatarRig Avatar(bool old)
    {
        player = GameRig.Build();
        left = player.LeftHand.GetComponent<FVRViveHand>();
        right = player.RightHand.GetComponent<FVRViveHand>();
        // The driver handed back by Build is discarded here; a test that needs it fetches it from
        // the avatar root instead.
        AvatarRig a = old ? AvatarRig.Build("avatar", out HPRold _) : AvatarRig.Build("avatar", out HPR _);
        Play(1);
        return a;
    }

    /// <summary>
    /// Every item gets a yaw of 90 degrees, so its rotation can be told apart from the controller's
    /// when a test checks which one a hand target copies.
    /// </summary>
    static FVRInteractiveObject Item(System.Type type, bool touchPose, Vector3 at)
    {
        FVRInteractiveObject item = (FVRInteractiveObject)Make(type.Name, at).AddComponent(type);
        item.transform.rotation = Quaternion.Euler(0, 90, 0);
        // The touch pose sits 0.1 above the item, so a target at the touch pose is distinguishable
        // from a target at the item itself.
        if (touchPose) item.PoseOverride_Touch = Make("touch", at + new Vector3(0, 0.1f, 0), item.transform).transform;
        return item;
    }

    /// <summary>Plays a frame; a trigger press lasts that frame only, as the controller reports it.</summary>
    void Frame()
    {
        Play(1);
        // Cleared only after Play, so a press set before Frame is seen during that one frame.
        left.Input.TriggerDown = right.Input.TriggerDown = false;
    }

    /// <summary>
    /// The right hand holds a posed firearm with its trigger at 0.7, and the left stick is at (0.5,
    /// 1). The head is pitched 30 degrees and turned to yaw 90.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HandsHeadAndWalkFollowThePlayer(bool old)
    {
        AvatarRig a = Avatar(old);
        FVRInteractiveObject gun = Item(typeof(FVRFireArm), true, new Vector3(0.3f, 1.2f, 0.5f));
        right.CurrentInteractable = gun;
        right.Input.TriggerFloat = 0.7f;
        left.Input.Secondary2AxisInputAxes = new Vector2(0.5f, 1f);
        player.Head.rotation = Quaternion.Euler(30, 90, 0);
        Frame();

        Assert.Equal(gun.PoseOverride_Touch.position, a.rightTarget.position);
        Assert.Equal("Gun Trigger", AvatarRig.On(a.rightAnimator));
        Assert.Same(a.rightSlots[1], a.ik.solver.rightArm.target);
        Assert.True(a.rightFingers._handGrap);
        Assert.Equal(left.transform.position, a.leftTarget.position);
        Assert.Equal("-", AvatarRig.On(a.leftAnimator));
        Assert.Same(a.leftSlots[0], a.ik.solver.leftArm.target);
        Assert.False(a.leftFingers._handGrap);
        // The walk parameters copy the left stick: its y of 1 becomes MoveY and its x of 0.5
        // becomes MoveX.
        Assert.Equal(1f, a.walk.GetFloat("MoveY"));
        Assert.Equal(0.5f, a.walk.GetFloat("MoveX"));
        // The body turns level to where the head looks; the neck takes the headset's rotation.
        Assert.Equal(90f, a.root.transform.eulerAngles.y, 1);
        // The 30-degree pitch of the head does not reach the root; only the yaw of 90 does.
        Assert.Equal(0f, a.root.transform.eulerAngles.x, 1);

        // At 0.7 the state was "Gun Trigger" and at 0.69 it is "Gun", so the switch lies between
        // those two values.
        right.Input.TriggerFloat = 0.69f;
        Frame();
        Assert.Equal("Gun", AvatarRig.On(a.rightAnimator));
    }

    /// <summary>
    /// Each row pairs a driver with an item type and gives the expected pose name and left-arm slot
    /// index. Rifle and DrumMagazine are the subclasses defined below, and some types are checked
    /// under one driver only.
    /// </summary>
    [Theory]
    [InlineData(false, typeof(FVRFireArmMagazine), "Mag", 2)]
    [InlineData(true, typeof(FVRFireArmMagazine), "Mag", 2)]
    [InlineData(false, typeof(ClosedBolt), "Bolt", 4)]
    [InlineData(true, typeof(OpenBoltChargingHandle), "Bolt", 4)]
    [InlineData(false, typeof(FVRAlternateGrip), "Grab", 3)]
    [InlineData(true, typeof(TubeFedShotgunHandle), "Grab", 3)]
    [InlineData(false, typeof(FVRFireArmRound), "Ammo", 6)]
    [InlineData(true, typeof(FVRFireArmRound), "Ammo", 6)]
    [InlineData(false, typeof(HandgunSlide), "Slide", 5)]
    [InlineData(true, typeof(FVRCappedGrenade), "Grenade", 7)]
    [InlineData(false, typeof(FVRFireArmTopCover), "Mag", 9)]
    [InlineData(false, typeof(Rifle), "Gun", 1)]
    [InlineData(true, typeof(DrumMagazine), "Mag", 2)]
    [InlineData(false, typeof(FVRInteractiveObject), "Mag", 2)]
    public void HeldItemsExactTypeChoosesTheHandPoseAndTheIKSlot(bool old, System.Type type, string pose, int slot)
    {
        AvatarRig a = Avatar(old);
        // The item has no touch pose, so the left target is expected at the item's own position.
        FVRInteractiveObject item = Item(type, false, new Vector3(-0.3f, 1.1f, 0.4f));
        left.CurrentInteractable = item;
        Frame();

        Assert.Equal(pose, AvatarRig.On(a.leftAnimator));
        Assert.Same(a.leftSlots[slot], a.ik.solver.leftArm.target);
        Assert.Equal(item.transform.position, a.leftTarget.position);
        // Handguards and top covers take the item's rotation, the rest the controller's.
        Quaternion expected = slot == 3 || slot == 9 ? item.transform.rotation : left.transform.rotation;
        // Rotations are compared by the angle between them, to two decimals, because q and -q are
        // the same rotation.
        Assert.Equal(0f, Quaternion.Angle(expected, a.leftTarget.rotation), 2);
    }

    class Rifle : FVRFireArm { }
    class DrumMagazine : FVRFireArmMagazine { }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EmptyHandCupsTheFirearmOnItsTriggerNearByAndLetsGoFarAway(bool old)
    {
        AvatarRig a = Avatar(old);
        // The firearm sits at the right controller, so the left hand's offsets below are measured
        // from both the controller and the gun.
        right.CurrentInteractable = Item(typeof(FVRFireArm), true, right.transform.position);
        right.Input.TriggerFloat = 1f;
        Frame();
        // The hand is 0.14 below the gun, inside the 0.15 reach in which a press starts the cup.
        left.transform.position = right.transform.position + new Vector3(0, -0.14f, 0);
        left.Input.TriggerDown = true;
        Frame();
        Frame();

        // Case 8: the empty hand takes the tactical grip through the firearm hand's slot 8.
        Assert.Equal("HGCB", AvatarRig.On(a.leftAnimator));
        Assert.Same(a.rightSlots[8], a.ik.solver.leftArm.target);
        Assert.True(a.leftFingers._handGrap);
        Assert.Contains("Trigger", AvatarRig.On(a.rightAnimator));

        // Between 0.15 and 0.22 the cup holds; past 0.22 it clears.
        left.transform.position = right.transform.position + new Vector3(0, -0.2f, 0);
        Frame();
        Assert.True(a.leftFingers._handGrap);
        left.transform.position = right.transform.position + new Vector3(0, -0.23f, 0);
        Frame();
        Assert.False(a.leftFingers._handGrap);
        // Once the cup clears, the left arm goes back to its default slot 0.
        Assert.Same(a.leftSlots[0], a.ik.solver.leftArm.target);

        // A trigger press beyond 0.15 does not cup.
        left.transform.position = right.transform.position + new Vector3(0, -0.18f, 0);
        left.Input.TriggerDown = true;
        Frame();
        Frame();
        Assert.False(a.leftFingers._handGrap);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GripHeldOnAnItemWithATouchPoseLatchesUntilTheHandIsEmpty(bool old)
    {
        AvatarRig a = Avatar(old);
        FVRInteractiveObject posed = Item(typeof(FVRFireArmMagazine), true, new Vector3(-0.3f, 1.1f, 0.6f));
        left.CurrentInteractable = posed;
        Frame();
        Assert.Equal(posed.PoseOverride_Touch.position, a.leftTarget.position);
        // The grip is held for one frame only and then released; the later check shows the latch
        // outlasts the release.
        left.m_timeGripButtonHasBeenHeld = 0.5f;
        Frame();
        left.m_timeGripButtonHasBeenHeld = 0f;
        Frame();
        // Latched: the posed item is held where the controller is, not at its touch pose.
        Assert.Equal(left.transform.position, a.leftTarget.position);

        // One frame with an empty hand clears the latch, so holding the same item again puts the
        // target back at its touch pose.
        left.CurrentInteractable = null;
        Frame();
        left.CurrentInteractable = posed;
        Frame();
        Assert.Equal(posed.PoseOverride_Touch.position, a.leftTarget.position);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OnePressCupsAFirearmWithoutATouchPoseAlsoWithNoHandAnimators(bool old)
    {
        AvatarRig a = Avatar(old);
        MonoBehaviour driver = old ? a.root.GetComponent<HPRold>() : a.root.GetComponent<HPR>();
        // The driver's hand animator fields are nulled by name, so the cup has to work with no
        // animator to set.
        AvatarRig.Set(driver, "leftHandAT", null);
        AvatarRig.Set(driver, "rightHandAT", null);
        right.CurrentInteractable = Item(typeof(FVRFireArm), false, right.transform.position);
        left.transform.position = right.transform.position + new Vector3(0, -0.14f, 0);
        left.Input.TriggerDown = true;
        Frame();
        Frame();
        Assert.True(a.leftFingers._handGrap);
    }

    [Fact]
    public void UnderH3MPOnlyTheCurrentPlayersBodyIsDrivenAndABodyInitRefetchesTheHands()
    {
        // The current H3MP player body is set before either avatar is built.
        H3MP.Mod.managerObject = new GameObject("manager");
        H3MP.GameManager.currentPlayerBody = Make("mine", Vector3.zero).AddComponent<H3MP.Scripts.PlayerBody>();
        GameRig.Build();
        AvatarRig mine = AvatarRig.Build("mine", out HPR myDriver);
        myDriver._h3mpbody = H3MP.GameManager.currentPlayerBody;
        AvatarRig theirs = AvatarRig.Build("theirs", out HPR theirDriver);
        theirDriver._h3mpbody = Make("theirs", Vector3.zero).AddComponent<H3MP.Scripts.PlayerBody>();
        Play(1);

        Assert.NotNull(mine.root.GetComponent<HPR>());
        // The avatar linked to another player's body loses its HPR component after one frame,
        // while the avatar linked to the current body keeps its own.
        Assert.Null(theirs.root.GetComponent<HPR>());
        Assert.Equal(GM.CurrentPlayerBody.LeftHand.position, mine.leftTarget.position);

        // A new player body from H3MP: the hands are taken from it from then on.
        FVRPlayerBody body = Make("new body", Vector3.zero).AddComponent<FVRPlayerBody>();
        body.LeftHand = Make("new left", new Vector3(5, 1, 0)).AddComponent<FVRViveHand>().transform;
        body.RightHand = Make("new right", new Vector3(6, 1, 0)).AddComponent<FVRViveHand>().transform;
        // The new hands sit at (5, 1, 0) and (6, 1, 0), away from the old rig, so the check after
        // one frame shows the left target now follows the new left hand.
        H3MP.GameManager.OnPlayerBodyInit(body);
        Play(1);
        Assert.Equal(new Vector3(5, 1, 0), mine.leftTarget.position);
    }
}
