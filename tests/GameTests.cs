/*
 * Checks the game and mod components against the player rig that GameRig.Build sets up, reading
 * results from GM statics such as the movement manager's blast count and velocity. Each test
 * builds its objects with Make, often filling public GameObject fields by name through reflection,
 * then advances frames with Play. It then asserts on transforms, colliders, animator values or
 * recorded damage. Lever-driven components are moved with Tilt, mostly to angles either side of 45
 * degrees. Static state such as AircraftSeat.currentSeat and FXM.Ignited is cleared at the start
 * of the tests that read it, because it outlives a single test.
 */
using System;
using FistVR;
using PrineRen;
using Sellelia;
using UnityEngine;
using VelviRix;
using Xunit;

/// <summary>The game and mod components on the FistVR stand-in's player rig.</summary>
public class GameTests : Scene
{
    /// <summary>
    /// Sets only the local x angle. Unity reads angles back in 0 to 360, so a tilt of -10 reads as
    /// 350.
    /// </summary>
    static void Tilt(GameObject go, float x) { go.transform.localEulerAngles = new Vector3(x, 0, 0); }

    /// <summary>
    /// Builds a titan at (0,0,5) with the pilot in its seat and links TitanEject to its AI, the
    /// titan object and a seat sphere. Each named GameObject field gets a new object at (0,1,5).
    /// The hatch gets a KillAfter, and both audio objects start inactive so their activation can be
    /// checked.
    /// </summary>
    static TitanEject Titan(out AutoTitan ai)
    {
        GameRig.Build();
        GameObject titan = Make("titan", new Vector3(0, 0, 5));
        ai = titan.AddComponent<AutoTitan>();
        ai.pilotInSeat = true;
        TitanEject eject = titan.AddComponent<TitanEject>();
        eject.ai = ai;
        eject.titan = titan;
        eject.spc = Make("seat", Vector3.zero).AddComponent<SphereCollider>();
        // GetField looks each public field up by its exact name, so a renamed field makes GetField
        // return null and SetValue throw.
        foreach (string part in new[] { "ejecthandle", "screenejct", "hatch", "hatchaudio", "ejectaudio", "titanai", "aim", "trackpoint", "grableft", "grabright", "gunrotbase", "jxcdelta", "rotgeoprefab", "explosion", "explode" })
            typeof(TitanEject).GetField(part).SetValue(eject, Make(part, new Vector3(0, 1, 5)));
        eject.hatchkill = eject.hatch.AddComponent<KillAfter>();
        eject.hatchaudio.SetActive(false);
        eject.ejectaudio.SetActive(false);
        return eject;
    }

    [Fact]
    public void EjectCountdownBlowsTheHatchLaunchesThePilotThenDestroysTheMechEachOnce()
    {
        TitanEject eject = Titan(out AutoTitan ai);
        // The first frame, with the handle still level, leaves the hatch's kill component off.
        Play(1);
        Assert.False(eject.hatchkill.enabled);
        Tilt(eject.ejecthandle, 60);

        // With the handle at 60, 29 frames do not blow the hatch yet. By frame 31 the hatch has a
        // rigidbody moving along +z faster than 9, its kill and audio are on, and no blast has
        // been applied.
        Play(29);
        Assert.Null(eject.hatch.GetComponent<Rigidbody>());
        Play(2);
        Assert.True(eject.hatch.GetComponent<Rigidbody>().velocity.z > 9f);
        Assert.True(eject.hatchkill.enabled && eject.hatchaudio.activeInHierarchy);
        Assert.Equal(0, GM.CurrentMovementManager.BlastCount);

        // After 90 more frames the pilot has been launched once at 20 and has left the seat, while
        // the mech is still there.
        Play(90);
        Assert.Equal(1, GM.CurrentMovementManager.BlastCount);
        Assert.Equal(20f, GM.CurrentMovementManager.LastBlastVelocity);
        Assert.False(ai.pilotInSeat);
        Assert.True(eject.ejectaudio.activeInHierarchy && eject.titan != null);

        // 182 frames later the titan, aim and AI objects are destroyed, an explosion copy is in
        // the scene and one rigidbody remains. The blast count still reads 1, so the launch
        // happened only once.
        Play(182);
        Assert.True(eject.titan == null && eject.aim == null && eject.titanai == null);
        Assert.NotNull(GameObject.Find("explosion(Clone)"));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Rigidbody>());
        Assert.Equal(1, GM.CurrentMovementManager.BlastCount);
    }

    [Fact]
    public void SeatSphereFollowsThePilotWhileTheHandleIsUnder45()
    {
        TitanEject eject = Titan(out AutoTitan ai);
        // Under 45 the seat sphere is on only while the pilot is seated. At 46 it is off even with
        // the pilot seated, and the eject screen is turned to 90 on x.
        Tilt(eject.ejecthandle, 44);
        Play(1);
        Assert.True(eject.spc.enabled);
        ai.pilotInSeat = false;
        Play(1);
        Assert.False(eject.spc.enabled);
        ai.pilotInSeat = true;
        Tilt(eject.ejecthandle, 46);
        Play(1);
        Assert.False(eject.spc.enabled);
        Assert.Equal(90f, eject.screenejct.transform.localEulerAngles.x, 2);
    }

    [Fact]
    public void MechHandsTakeOverThePlayerHandsWhilePilotingAndGiveThemBack()
    {
        // The left hand's palm collider and pose override are kept so the test can check they are
        // given back unchanged.
        FVRPlayerBody player = GameRig.Build();
        FVRViveHand left = player.LeftHand.GetComponent<FVRViveHand>();
        SphereCollider palm = left.Collider_Palm;
        Transform pose = left.PoseOverride;
        mechhands hands = Make("mech", Vector3.zero).AddComponent<mechhands>();
        foreach (string part in new[] { "rot", "hatch", "hatchrot", "mechhL", "mechhR" })
            typeof(mechhands).GetField(part).SetValue(hands, Make(part, Vector3.zero));
        hands.posL = Make("posL", Vector3.zero).transform;
        hands.posR = Make("posR", Vector3.zero).transform;
        hands.hcL = Make("hcL", Vector3.zero).AddComponent<SphereCollider>();
        hands.hcR = Make("hcR", Vector3.zero).AddComponent<SphereCollider>();
        // Pilot hands are found by these exact names. The left one carries the position
        // (0.1,0.2,0.3) and the yaw of 30 that the mech hand is expected to copy.
        Make("HAND L GUN IDLE Pilot", new Vector3(0.1f, 0.2f, 0.3f)).transform.localEulerAngles = new Vector3(0, 30, 0);
        GameObject pilotR = Make("HAND R GUN IDLE Pilot", Vector3.zero);

        // A pilot hand in the scene is enough to pilot, and the restore under 45 wins that frame.
        Tilt(hands.hatchrot, 46);
        Play(1);
        Assert.Same(palm, left.Collider_Palm);
        // At this frame only hatchrot is past 45, and the hatch is on layer 28.
        Assert.Equal(28, hands.hatch.layer);

        // rot past 45 means piloting: the left hand's palm and pose become the mech's hcL and
        // posL, and mechhL takes the pilot hand's local pose.
        Tilt(hands.rot, 50);
        Play(1);
        Assert.Same(hands.hcL, left.Collider_Palm);
        Assert.Same(hands.posL, left.PoseOverride);
        Assert.Equal(new Vector3(0.1f, 0.2f, 0.3f), hands.mechhL.transform.localPosition);
        Assert.Equal(30f, hands.mechhL.transform.localEulerAngles.y, 2);

        // With rot back under 45, the saved palm and pose return and mechhL is zeroed. With both
        // levers under 45, the hatch is back on layer 0.
        Tilt(hands.rot, 10);
        Tilt(hands.hatchrot, 44);
        Play(1);
        Assert.Same(palm, left.Collider_Palm);
        Assert.Same(pose, left.PoseOverride);
        Assert.Equal(Vector3.zero, hands.mechhL.transform.localPosition);
        Assert.Equal(0, hands.hatch.layer);

        // Piloting with the pilot hands gone: the mech hands keep their pose.
        UnityEngine.Object.Destroy(GameObject.Find("HAND L GUN IDLE Pilot"));
        UnityEngine.Object.Destroy(pilotR);
        Tilt(hands.rot, 50);
        Play(1);
        Assert.Same(hands.hcL, left.Collider_Palm);
        Assert.Equal(Vector3.zero, hands.mechhL.transform.localPosition);
    }

    /// <summary>
    /// Builds a seat at the given point, with its sit point one above, its eject point two to the
    /// right and a facing marker turned 40 degrees. The object stays inactive while its fields are
    /// assigned, because Unity runs Awake and OnEnable of a component added to an inactive object
    /// only when the object is activated.
    /// </summary>
    internal static AircraftSeat Seat(Vector3 at)
    {
        GameObject seatObject = new GameObject("seat");
        seatObject.transform.position = at;
        seatObject.SetActive(false);
        AircraftSeat seat = seatObject.AddComponent<AircraftSeat>();
        seat.SitPos = Make("sit", at + Vector3.up, seatObject.transform);
        seat.EjectPos = Make("eject", at + Vector3.right * 2, seatObject.transform);
        seat._setPos = Make("facing", at, seatObject.transform).transform;
        seat._setPos.rotation = Quaternion.Euler(0, 40, 0);
        seatObject.SetActive(true);
        return seat;
    }

    [Fact]
    public void SeatCarriesThePlayerTurningAtMostFiveDegreesAFrameAndEjects()
    {
        // currentSeat is a static map from hand to seat, so it is cleared before each seat test.
        AircraftSeat.currentSeat.Clear();
        FVRPlayerBody player = GameRig.Build();
        FVRViveHand right = player.RightHand.GetComponent<FVRViveHand>();
        Transform rig = GM.CurrentMovementManager.transform;
        AircraftSeat seat = Seat(new Vector3(10, 0, 0));

        // Using the right hand seats the player: the seat keeps the other hand, and the rig jumps
        // to the sit point (10,1,0).
        seat.SimpleInteraction(right);
        Assert.Same(right.OtherHand, seat.hand);
        Assert.Equal(new Vector3(10, 1, 0), rig.position);

        // Worked turn: the rig follows the seat's move of 3 along z. Three frames at 5 degrees
        // each bring the yaw from 0 to 15, toward the facing marker's 40.
        seat.transform.position += new Vector3(0, 0, 3);
        Play(3);
        Assert.Equal(new Vector3(10, 1, 3), rig.position);
        Assert.Equal(15f, rig.eulerAngles.y, 2);

        // A second use, with the left hand, ejects the player. The rig goes to the eject point,
        // which moved with the seat to (12,0,3), and its yaw returns to 0.
        seat.SimpleInteraction(player.LeftHand.GetComponent<FVRViveHand>());
        Assert.Null(seat.hand);
        Assert.Equal(new Vector3(12, 0, 3), rig.position);
        Assert.Equal(0f, rig.eulerAngles.y, 2);
    }

    [Fact]
    public void SittingInASecondSeatReleasesTheFirst()
    {
        AircraftSeat.currentSeat.Clear();
        FVRPlayerBody player = GameRig.Build();
        FVRViveHand left = player.LeftHand.GetComponent<FVRViveHand>();
        AircraftSeat first = Seat(new Vector3(10, 0, 0)), second = Seat(new Vector3(-10, 0, 0));
        // Both seats are used with the same hand. The map keeps one seat per hand, so the second
        // seat replaces the first and the first lets go.
        first.SimpleInteraction(left);
        second.SimpleInteraction(left);
        Assert.Null(first.hand);
        Assert.Same(second, AircraftSeat.currentSeat[left]);
    }

    [Theory]
    [InlineData("far")]
    [InlineData("dead")]
    [InlineData("fallen")]
    public void SeatLetsGoFarAwayDeadOrUnderTheCatchHeight(string why)
    {
        AircraftSeat.currentSeat.Clear();
        FVRPlayerBody player = GameRig.Build();
        AircraftSeat seat = Seat(new Vector3(0, 0, 0));
        seat.SimpleInteraction(player.LeftHand.GetComponent<FVRViveHand>());
        // After two seated frames, one of three conditions is set: the seat moved 30 away, player
        // health at 0, or the catch height at 5, above the rig.
        Play(2);
        if (why == "far") seat.transform.position = new Vector3(0, 0, 30);
        if (why == "dead") player.Health = 0f;
        if (why == "fallen") GM.CurrentSceneSettings.CatchHeight = 5f;
        Play(1);
        Assert.Null(seat.hand);
        Assert.Empty(AircraftSeat.currentSeat);
        // Every case clears the seat's hand and the map and leaves the rig's yaw at 0.
        Assert.Equal(0f, GM.CurrentMovementManager.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void HandCollidersStayOnUntilTheirHandHasInitialisedAndAHandWithoutAControllerIsLeftAlone()
    {
        FVRPlayerBody player = GameRig.Build();
        HandColToggle toggle = Make("toggle", Vector3.zero).AddComponent<HandColToggle>();
        toggle.handcoll = Make("l", Vector3.zero).AddComponent<BoxCollider>();
        toggle.handcolr = Make("r", Vector3.zero).AddComponent<BoxCollider>();
        toggle.handcoll.enabled = toggle.handcolr.enabled = false;
        // Before either hand reports m_hasInit, the first frame turns both colliders on.
        Play(1);
        Assert.True(toggle.handcoll.enabled && toggle.handcolr.enabled);

        // The left hand is marked initialised, and the right hand is replaced by a transform with
        // no FVRViveHand. The left collider goes off, and the right one, switched off here, stays
        // off.
        player.LeftHand.GetComponent<FVRViveHand>().m_hasInit = true;
        player.RightHand = Make("bare hand", Vector3.zero).transform;
        toggle.handcolr.enabled = false;
        Play(1);
        Assert.False(toggle.handcoll.enabled);
        Assert.False(toggle.handcolr.enabled);
    }

    [Fact]
    public void DwarfLeverSquashesThePlayerPast45AndRestoresTheStartScale()
    {
        GameRig.Build();
        // The root scale is set before the first frame, so the scale restored later is (2,2,2).
        GM.CurrentPlayerRoot.localScale = new Vector3(2, 2, 2);
        DarwfSmall dwarf = Make("dwarf", Vector3.zero).AddComponent<DarwfSmall>();
        dwarf.Rot = Make("lever", Vector3.zero);
        Play(1);
        // Past 45 the root is set to (1,0.6,1), not scaled from the start value. Back under 45 it
        // returns to (2,2,2).
        Tilt(dwarf.Rot, 46);
        Play(1);
        Assert.Equal(new Vector3(1, 0.6f, 1), GM.CurrentPlayerRoot.localScale);
        Tilt(dwarf.Rot, 44);
        Play(1);
        Assert.Equal(new Vector3(2, 2, 2), GM.CurrentPlayerRoot.localScale);
    }

    [Fact]
    public void SizeApplySetsTheFlipTargetAtStart()
    {
        sizeapply apply = Make("apply", Vector3.zero).AddComponent<sizeapply>();
        apply.flipper = Make("flip", Vector3.zero).AddComponent<AutoSize>();
        // One frame runs Start, after which the flip target reads 1.
        Play(1);
        Assert.Equal(1f, apply.flipper.m_tarFlipLerp);
    }

    /// <summary>
    /// Builds legs with an animator, a lever tilted to 50 and two hand transforms at the origin.
    /// </summary>
    static Kick Legs()
    {
        GameObject body = Make("legs", Vector3.zero);
        Kick kick = body.AddComponent<Kick>();
        kick._AnimateK = body.AddComponent<Animator>();
        kick.RotKick = Make("lever", Vector3.zero);
        Tilt(kick.RotKick, 50);
        kick._KHandL = Make("l", Vector3.zero).transform;
        kick._KHandR = Make("r", Vector3.zero).transform;
        return kick;
    }

    /// <summary>Plays frames of 1/8 s with both hands moving speed units a second; true when Kick2 fired.</summary>
    static bool Swing(Kick kick, int frames, float speed)
    {
        // The trigger is reset first, so the returned flag shows only whether Kick2 fired during
        // these frames.
        kick._AnimateK.ResetTrigger("Kick2");
        for (int i = 0; i < frames; i++)
        {
            kick._KHandL.localPosition += new Vector3(0, 0, speed * 0.125f);
            kick._KHandR.localPosition += new Vector3(0, 0, speed * 0.125f);
            Play(1, 0.125f);
        }
        return kick._AnimateK.GetBool("Kick2");
    }

    [Fact]
    public void KickFiresOnFastHandsAtMostEveryThreeSeconds()
    {
        Kick kick = Legs();
        // Worked timing: 23 frames of 1/8 s at speed 5 give no kick. The 24th frame, at 3 seconds,
        // fires with speedR at 5, and the following 23 frames stay inside the three-second gap.
        Assert.False(Swing(kick, 23, 5f));
        Assert.True(Swing(kick, 1, 5f));
        Assert.Equal(5f, kick.speedR, 3);
        Assert.False(Swing(kick, 23, 5f));
        // Five frames at speed 3 pass the three seconds but fire nothing. With the lever at 40, or
        // at 350, even speed 5 fires nothing.
        Assert.False(Swing(kick, 5, 3f));
        Tilt(kick.RotKick, 40);
        Assert.False(Swing(kick, 5, 5f));
        // Tilted back, the angle reads 350, which is no forward tilt.
        Tilt(kick.RotKick, -10);
        Assert.False(Swing(kick, 5, 5f));
    }

    [Fact]
    public void RockAndStoneSoundsOnAFastKickAfterFiveSecondsAndStopsUnder45()
    {
        Kick kick = Legs();
        RockAndStone rock = kick.gameObject.AddComponent<RockAndStone>();
        rock.kick = kick;
        rock.rot = kick.RotKick;
        rock.sound = Make("sound", Vector3.zero);
        rock.sound.SetActive(false);
        // Forty frames at speed 3 make 5 seconds without the sound, and the 41st frame turns it
        // on.
        Swing(kick, 40, 3f);
        Assert.False(rock.sound.activeInHierarchy);
        Swing(kick, 1, 3f);
        Assert.True(rock.sound.activeInHierarchy);
        // Under 45 the sound object is switched off. At 350, another 41 frames do not turn it back
        // on.
        Tilt(kick.RotKick, 40);
        Swing(kick, 1, 3f);
        Assert.False(rock.sound.activeInHierarchy);
        Tilt(kick.RotKick, -10);
        Swing(kick, 41, 3f);
        Assert.False(rock.sound.activeInHierarchy);
    }

    [Fact]
    public void JumpFollowsTheFootRayToTheGround()
    {
        // The ground box is 0.1 thick and centred at -0.05, so its top is at height 0 and the foot
        // starts 0.1 above it.
        Make("ground", new Vector3(0, -0.05f, 0)).AddComponent<BoxCollider>().size = new Vector3(10, 0.1f, 10);
        GameObject avatar = Make("avatar", Vector3.zero);
        Animator animator = avatar.AddComponent<Animator>();
        Jump jump = avatar.AddComponent<Jump>();
        jump.footjump = Make("foot", new Vector3(0, 0.1f, 0), avatar.transform).AddComponent<FOOTIK>();
        Play(2);
        Assert.False(animator.GetBool("IsJumping"));
        Assert.Equal(AnimatorUpdateMode.AnimatePhysics, animator.updateMode);

        // Lifting the avatar to 0.5 puts the foot 0.6 above the ground. Two frames then set
        // IsJumping, isJumppin and the Normal update mode.
        avatar.transform.position = new Vector3(0, 0.5f, 0);
        Play(2);
        Assert.True(animator.GetBool("IsJumping") && jump.isJumppin);
        Assert.Equal(AnimatorUpdateMode.Normal, animator.updateMode);
    }

    [Fact]
    public void IKMarkersFollowTheMovementDirectionAndResetWhenStill()
    {
        IKMoving ik = Make("ik", Vector3.zero).AddComponent<IKMoving>();
        ik._MovementIK = ik.gameObject.AddComponent<Animator>();
        ik.LR = Make("LR", Vector3.zero);
        ik.LR2 = Make("LR2", Vector3.zero);
        ik._MovementIK.SetBool("IsMoving", true);
        ik._MovementIK.SetFloat("D_Y", 1f);
        ik._MovementIK.SetFloat("D_X", 1f);
        // Worked values: D_Y of 1 puts LR at z 0.28, and D_X of 1 puts LR2 at x 0.3 with an x
        // scale of 0.3. With IsMoving false, LR2 goes back to the origin and unit scale.
        Play(1);
        Assert.Equal(new Vector3(0, 0, 0.28f), ik.LR.transform.localPosition);
        Assert.Equal(new Vector3(0.3f, 0, 0), ik.LR2.transform.localPosition);
        Assert.Equal(new Vector3(0.3f, 1, 1), ik.LR2.transform.localScale);
        ik._MovementIK.SetBool("IsMoving", false);
        Play(1);
        Assert.Equal(Vector3.zero, ik.LR2.transform.localPosition);
        Assert.Equal(Vector3.one, ik.LR2.transform.localScale);
    }

    [Fact]
    public void FourPositionToggleTipsTheIndicatorOfEachWholeRaiserHeight()
    {
        Fourpositiontoggle four = Make("toggle", Vector3.zero).AddComponent<Fourpositiontoggle>();
        foreach (string part in new[] { "Raiser", "obj0", "obj1", "obj2", "obj3" })
            typeof(Fourpositiontoggle).GetField(part).SetValue(four, Make(part, Vector3.zero));
        // tips joins the four x angles with no separators, so 00900 reads 0, 0, 90, 0 (obj2
        // tipped) and 90000 reads 90, 0, 0, 0 (obj0 tipped).
        Func<string> tips = () => "" + four.obj0.transform.localEulerAngles.x + four.obj1.transform.localEulerAngles.x + four.obj2.transform.localEulerAngles.x + four.obj3.transform.localEulerAngles.x;
        four.Raiser.transform.localPosition = new Vector3(0, 2, 0);
        Play(1);
        Assert.Equal("00900", tips());
        // A height of 3.5 keeps obj2 tipped, as at 2. At 4, obj0 is tipped and the others are back
        // at 0.
        four.Raiser.transform.localPosition = new Vector3(0, 3.5f, 0);
        Play(1);
        Assert.Equal("00900", tips());
        four.Raiser.transform.localPosition = new Vector3(0, 4, 0);
        Play(1);
        Assert.Equal("90000", tips());
    }

    /// <summary>
    /// Builds the face with a skinned mesh tablet, a cube whose x angle picks the expression, and
    /// num set to 30, the blend shape index that the blink test reads.
    /// </summary>
    static FacialExpressionCustom Face()
    {
        FacialExpressionCustom face = Make("face", Vector3.zero).AddComponent<FacialExpressionCustom>();
        face.skin = Make("tablet", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        face.fecube = Make("cube", Vector3.zero);
        face.num = 30;
        return face;
    }

    [Fact]
    public void FaceTabletShowsTheShapeOfTheCubesBandAndClearsAllWhenLevel()
    {
        FacialExpressionCustom face = Face();
        // An x angle of 7.2 sets shape 6 to 100. An angle of 8 clears it and sets shape 7, and a
        // level cube clears shape 7 as well.
        Tilt(face.fecube, 7.2f);
        Play(1);
        Assert.Equal(100f, face.skin.GetBlendShapeWeight(6));
        Tilt(face.fecube, 8f);
        Play(1);
        Assert.Equal(0f, face.skin.GetBlendShapeWeight(6));
        Assert.Equal(100f, face.skin.GetBlendShapeWeight(7));
        Tilt(face.fecube, 0f);
        Play(1);
        Assert.Equal(0f, face.skin.GetBlendShapeWeight(7));
    }

    [Fact]
    public void BlinkRampsUpAndDownEveryFiveSeconds()
    {
        FacialExpressionCustom face = Face();
        string ramp = "";
        // 1100 frames of 0.01 s cover 11 seconds, and only weights that changed are recorded.
        for (int i = 0; i < 1100; i++)
        {
            float before = face.skin.GetBlendShapeWeight(30);
            Play(1, 0.01f);
            if (face.skin.GetBlendShapeWeight(30) != before) ramp += face.skin.GetBlendShapeWeight(30) + " ";
        }
        // Two ramps in steps of 25 up to 100 and back to 0 within the 11 seconds.
        Assert.Equal("25 50 75 100 75 50 25 0 25 50 75 100 75 50 25 0 ", ramp);
    }

    [Fact]
    public void ForceAreaPushesRigidbodiesAndBlastsASmoothLocomotionPlayerStandingInside()
    {
        FVRPlayerBody player = GameRig.Build();
        GameObject area = Make("area", Vector3.zero);
        area.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        ForceArea force = area.AddComponent<ForceArea>();
        force.ForceVector = Make("vector", Vector3.zero).transform;
        // Turned -90 about x, the vector's forward points up, so both the push and the blast
        // direction are +y.
        force.ForceVector.rotation = Quaternion.Euler(-90, 0, 0);
        Collider crate = Make("crate", Vector3.zero).AddComponent<SphereCollider>();
        Rigidbody body = crate.gameObject.AddComponent<Rigidbody>();
        body.useGravity = false;

        // After one OnTriggerStay call and one 0.02 s frame, the crate moves up at 10. No blast is
        // applied while SmoothLocomotion is off.
        force.OnTriggerStay(crate);
        Play(1, 0.02f);
        Assert.Equal(10f, body.velocity.y, 3);
        Assert.Equal(0, GM.CurrentMovementManager.BlastCount);

        GM.CurrentMovementManager.SmoothLocomotion = true;
        // With SmoothLocomotion on and the player inside, one frame blasts once along +y at 0.02
        // times 500 divided by 75, about 0.133.
        Play(1, 0.02f);
        Assert.Equal(1, GM.CurrentMovementManager.BlastCount);
        Assert.Equal(0.02f * 500f / 75f, GM.CurrentMovementManager.LastBlastVelocity, 4);
        Assert.True(Vector3.up == GM.CurrentMovementManager.LastBlastDirection);

        // The head over the area counts at the body's height; a player beside it is not blasted.
        player.transform.position = new Vector3(0, 50, 0);
        player.Head.position = new Vector3(0, 51.7f, 0);
        Play(1, 0.02f);
        player.Head.position = new Vector3(3, 1.7f, 0);
        Play(1, 0.02f);
        // Neither placement adds a blast, so the count stays 1.
        Assert.Equal(1, GM.CurrentMovementManager.BlastCount);
    }

    [Fact]
    public void HeatDamagesAndIgnitesThroughTheRigidbodyOrAtADamageableWithoutOne()
    {
        // FXM.Ignited is a static list, cleared so the single ignition can be counted.
        FXM.Ignited.Clear();
        HeatDamageArea heat = Make("fire", new Vector3(0, 0, 0)).AddComponent<HeatDamageArea>();
        GameObject barrel = Make("barrel", new Vector3(0, 1, 0));
        barrel.AddComponent<Rigidbody>().centerOfMass = new Vector3(0, 1, 0);
        StandInDamageable damageable = barrel.AddComponent<StandInDamageable>();
        FVRIgnitable ignitable = barrel.AddComponent<FVRIgnitable>();
        // The lid collider sits on a child of the barrel, so damage and ignition reach the
        // barrel's components through the lid's rigidbody.
        Collider lid = Make("lid", new Vector3(0, 3, 0), barrel.transform).AddComponent<SphereCollider>();

        // One call gives one explosive damage of 50 thermal at (0,4,0), with an up normal and a
        // downward strike, and ignites the barrel's FVRIgnitable with 0.1.
        heat.OnTriggerStay(lid);

        Damage d = Assert.Single(damageable.Received);
        Assert.Equal(Damage.DamageClass.Explosive, d.Class);
        Assert.Equal(50f, d.Dam_Thermal);
        Assert.Equal(new Vector3(0, 4, 0), d.point);
        Assert.Equal(Vector3.up, d.hitNormal);
        Assert.Equal(Vector3.down, d.strikeDir);
        Assert.Same(ignitable, FXM.Ignited[0].Key);
        Assert.Equal(0.1f, FXM.Ignited[0].Value, 5);

        Collider post = Make("post", new Vector3(2, 0, 0)).AddComponent<BoxCollider>();
        StandInDamageable postDamage = post.gameObject.AddComponent<StandInDamageable>();
        // The post has no rigidbody, so its damage lands at its own position (2,0,0) with a +x
        // normal.
        heat.OnTriggerStay(post);
        Assert.Equal(new Vector3(2, 0, 0), Assert.Single(postDamage.Received).point);
        Assert.Equal(Vector3.right, postDamage.Received[0].hitNormal);
        Collider stone = Make("stone", Vector3.zero).AddComponent<BoxCollider>();
        // A collider with neither a damageable nor an ignitable adds no ignition.
        heat.OnTriggerStay(stone);
        Assert.Single(FXM.Ignited);
    }
}
