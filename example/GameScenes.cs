// The host's part for the game and mod components: each scene builds the player rig and the
// component's objects, plays frames and prints what the components changed.
using System;
using FistVR;
using PrineRen;
using Sellelia;
using UnityEngine;
using VelviRix;

static partial class Program
{
    /// <summary>
    /// Formats the local x angle with "F0", so it prints in whole degrees; for example, 44.6 prints
    /// as "45".
    /// </summary>
    static string Tilt(GameObject go) { return go.transform.localEulerAngles.x.ToString("F0"); }

    /// <summary>
    /// The mech on one player rig: HandColToggle, DarwfSmall, sizeapply and mechhands, then the
    /// eject handle pulled past 45 degrees and TitanEject's countdown.
    /// </summary>
    static void Mech()
    {
        // GameRig.Build also points GM.CurrentPlayerRoot, GM.CurrentPlayerBody and
        // GM.CurrentMovementManager at this rig, so later reads of GM in this scene refer to this
        // player.
        FVRPlayerBody player = GameRig.Build();
        FVRViveHand left = player.LeftHand.GetComponent<FVRViveHand>(), right = player.RightHand.GetComponent<FVRViveHand>();
        // Saves the left hand's own palm collider now, so the check after the levers return can
        // compare by reference whether the hand holds it again.
        SphereCollider playerPalm = left.Collider_Palm;
        GameObject titan = Make("titan", new Vector3(0, 0, 5));
        AutoTitan ai = titan.AddComponent<AutoTitan>();
        // The pilot starts in the seat; the launch report prints this flag again to show its value
        // after ejection.
        ai.pilotInSeat = true;

        HandColToggle toggle = titan.AddComponent<HandColToggle>();
        // Both hand colliders are free objects at the origin, but the status line reads only the
        // left one's enabled flag.
        toggle.handcoll = Make("handColliderL", Vector3.zero).AddComponent<BoxCollider>();
        toggle.handcolr = Make("handColliderR", Vector3.zero).AddComponent<BoxCollider>();
        DarwfSmall dwarf = titan.AddComponent<DarwfSmall>();
        dwarf.Rot = Make("dwarfLever", Vector3.zero);
        sizeapply size = titan.AddComponent<sizeapply>();
        size.flipper = Make("sizeFlip", Vector3.zero).AddComponent<AutoSize>();

        mechhands hands = titan.AddComponent<mechhands>();
        hands.rot = Make("pilotLever", Vector3.zero);
        hands.hatch = Make("hatch", new Vector3(0, 3, 5));
        hands.hatchrot = Make("hatchHinge", Vector3.zero);
        hands.posL = Make("mechPoseL", Vector3.zero).transform;
        hands.posR = Make("mechPoseR", Vector3.zero).transform;
        // Only the two mech hands are parented to the titan. Make sets the world position after
        // parenting, so with the titan at (0,0,5) their localPosition starts at (0,0,-5); the
        // status line prints the left one.
        hands.mechhL = Make("mechHandL", Vector3.zero, titan.transform);
        hands.mechhR = Make("mechHandR", Vector3.zero, titan.transform);
        hands.hcL = Make("mechPalmL", Vector3.zero).AddComponent<SphereCollider>();
        hands.hcR = Make("mechPalmR", Vector3.zero).AddComponent<SphereCollider>();

        TitanEject eject = titan.AddComponent<TitanEject>();
        eject.ai = ai;
        eject.spc = Make("seat", new Vector3(0, 2, 5)).AddComponent<SphereCollider>();
        eject.ejecthandle = Make("ejectHandle", Vector3.zero);
        eject.screenejct = Make("ejectScreen", Vector3.zero);
        // The eject and mechhands share one hatch object, and its KillAfter is added to that same
        // object, so changes made through either component show in both.
        eject.hatch = hands.hatch;
        eject.hatchkill = eject.hatch.AddComponent<KillAfter>();
        eject.hatchaudio = Make("hatchAudio", Vector3.zero);
        eject.ejectaudio = Make("ejectAudio", Vector3.zero);
        // Both audio objects start inactive, so the eject loop can report activeInHierarchy as the
        // point where each one gets switched on.
        eject.hatchaudio.SetActive(false);
        eject.ejectaudio.SetActive(false);
        eject.titanai = Make("titanAI", new Vector3(0, 1, 5));
        eject.titan = titan;
        eject.aim = Make("aim", Vector3.zero);
        eject.trackpoint = Make("trackpoint", Vector3.zero);
        eject.grableft = Make("grabLeft", Vector3.zero);
        eject.grabright = Make("grabRight", Vector3.zero);
        eject.gunrotbase = Make("gunRotBase", Vector3.zero);
        eject.jxcdelta = Make("jxcDelta", Vector3.zero);
        eject.rotgeoprefab = Make("rotGeo", Vector3.zero);
        // Both prefabs are placed 100 below the scene. The destruction report finds their
        // "(Clone)" copies by name, so the positions it prints are those of the clones, not of
        // these originals.
        eject.explosion = Make("explosionPrefab", new Vector3(0, -100, 0));
        eject.explode = Make("explodePrefab", new Vector3(0, -100, 0));

        // One status line per step: the seat collider, the left hand collider, the player root's
        // scale, the name of the collider the left hand currently holds as its palm, the left mech
        // hand's local position and the hatch layer.
        Action<string> print = what => Console.WriteLine(what.PadRight(34) + " seat " + (eject.spc.enabled ? "on " : "off")
            + " hand colliders " + (toggle.handcoll.enabled ? "on " : "off") + " root scale " + GM.CurrentPlayerRoot.localScale
            + " palm " + left.Collider_Palm.name + " mech hand L " + hands.mechhL.transform.localPosition + " hatch layer " + hands.hatch.layer);

        // The first frame runs while both hands still have m_hasInit false, so "start" shows the
        // components before the hands count as initialised.
        EngineLoop.RunFrame(1f / 60f);
        Console.WriteLine("sizeapply set the flip target to " + size.flipper.m_tarFlipLerp);
        print("start");
        // Marks both hands initialised only after that first frame, so the next print can be
        // compared with "start".
        left.m_hasInit = right.m_hasInit = true;
        EngineLoop.RunFrame(1f / 60f);
        print("hands initialised");
        // The dwarf lever is set to 60 and then to 10, with one frame each, so both settings are
        // printed.
        dwarf.Rot.transform.localEulerAngles = new Vector3(60, 0, 0);
        EngineLoop.RunFrame(1f / 60f);
        print("dwarf lever at 60");
        dwarf.Rot.transform.localEulerAngles = new Vector3(10, 0, 0);
        EngineLoop.RunFrame(1f / 60f);
        print("dwarf lever at 10");
        // The two pilot-hand objects exist only for the piloting frame. They are destroyed before
        // the next frame, so "lever back" shows the state without them.
        GameObject pilotL = Make("HAND L GUN IDLE Pilot", new Vector3(-0.2f, 1, 0.4f));
        GameObject pilotR = Make("HAND R GUN IDLE Pilot", new Vector3(0.2f, 1, 0.4f));
        hands.rot.transform.localEulerAngles = new Vector3(60, 0, 0);
        hands.hatchrot.transform.localEulerAngles = new Vector3(50, 0, 0);
        EngineLoop.RunFrame(1f / 60f);
        print("piloting, hatch open");
        hands.rot.transform.localEulerAngles = new Vector3(0, 0, 0);
        hands.hatchrot.transform.localEulerAngles = new Vector3(0, 0, 0);
        UnityEngine.Object.Destroy(pilotL);
        UnityEngine.Object.Destroy(pilotR);
        EngineLoop.RunFrame(1f / 60f);
        print("lever back, pilot hands gone");
        // Reference comparison with the palm saved at the start; True means the left hand holds
        // the player's own collider again.
        Console.WriteLine("  palm restored to the player's: " + (left.Collider_Palm == playerPalm));

        eject.ejecthandle.transform.localEulerAngles = new Vector3(60, 0, 0);
        Console.WriteLine("eject handle pulled to 60:");
        // 60 * 6 = 360 frames of 1/60 s, six seconds in all.
        for (int f = 1; f <= 60 * 6; f++)
        {
            // The three flags are captured before the frame, so each message below prints only on
            // the frame where its flag first changes. titan == null uses Unity's overloaded
            // equality, which turns true once the object is destroyed.
            bool hatchBlown = eject.rigided, pilotOut = eject.eject, titanGone = titan == null;
            EngineLoop.RunFrame(1f / 60f);
            // Time after frame f; for example, f = 90 gives "t=1.50s".
            string t = "  t=" + (f / 60f).ToString("F2") + "s ";
            if (!hatchBlown && eject.rigided)
                Console.WriteLine(t + "hatch blown: rigidbody velocity " + eject.hatch.GetComponent<Rigidbody>().velocity + ", kill timer " + eject.hatchkill.enabled + ", hatch audio " + eject.hatchaudio.activeInHierarchy);
            if (!pilotOut && eject.eject)
                Console.WriteLine(t + "pilot launched: blast " + GM.CurrentMovementManager.LastBlastDirection + " at " + GM.CurrentMovementManager.LastBlastVelocity + ", eject audio " + eject.ejectaudio.activeInHierarchy + ", pilot in seat " + ai.pilotInSeat);
            if (!titanGone && titan == null)
                Console.WriteLine(t + "mech destroyed: titan " + (titan == null ? "gone" : "here") + ", aim " + (eject.aim == null ? "gone" : "here")
                    + ", explosions at " + GameObject.Find("explosionPrefab(Clone)").transform.position + " and " + GameObject.Find("explodePrefab(Clone)").transform.position);
        }
        // BlastCount is the total since this scene's GameRig.Build, which includes any blast
        // applied at launch.
        Console.WriteLine("  hatch flew to " + eject.hatch.transform.position + "; blasts in all: " + GM.CurrentMovementManager.BlastCount);
    }

    /// <summary>AircraftSeat: sit with the right hand, follow the seat, eject, then a release when the seat flies too far.</summary>
    static void Seat()
    {
        FVRPlayerBody player = GameRig.Build();
        FVRViveHand right = player.RightHand.GetComponent<FVRViveHand>();
        GameObject seatObject = new GameObject("seat");
        seatObject.transform.position = new Vector3(10, 0, 0);
        Transform facing = Make("facing", new Vector3(10, 0, 0)).transform;
        // Turns the facing transform 40 degrees about y; the status line prints the rig's y
        // rotation to show whether the seat applied it.
        facing.rotation = Quaternion.Euler(0, 40, 0);
        // The object is inactive while AircraftSeat is added and its fields are filled. It is
        // activated only afterwards, so the seat's Awake and OnEnable run with SitPos, EjectPos
        // and _setPos already set.
        seatObject.SetActive(false);
        AircraftSeat seat = seatObject.AddComponent<AircraftSeat>();
        // SitPos and EjectPos are children of the seat, so they move with it when the loop below
        // shifts the seat.
        seat.SitPos = Make("sitPos", new Vector3(10, 1, 0), seatObject.transform);
        seat.EjectPos = Make("ejectPos", new Vector3(12, 0, 0), seatObject.transform);
        seat._setPos = facing;
        seatObject.SetActive(true);
        // The movement manager sits on the "Player" object, so this transform is the whole player
        // rig.
        Transform rig = GM.CurrentMovementManager.transform;
        Action<string> print = what => Console.WriteLine(what.PadRight(30) + " rig " + rig.position + " turned " + rig.eulerAngles.y.ToString("F0") + " seated " + (seat.hand != null));

        EngineLoop.RunFrame(1f / 60f);
        print("standing");
        // Calls the interaction directly, as a hand press would; no frame runs before the print,
        // so it shows the state straight after the call.
        seat.SimpleInteraction(right);
        print("right hand interacts: sits");
        // Ten frames of +0.5 in z move the seat 5 units; the status prints on even frames only.
        for (int f = 1; f <= 10; f++)
        {
            seatObject.transform.position += new Vector3(0, 0, 0.5f);
            EngineLoop.RunFrame(1f / 60f);
            if (f % 2 == 0) print("seat flying, frame " + f);
        }
        // The second call ejects and the third sits again; only the third is followed by a frame.
        seat.SimpleInteraction(right);
        print("interacts again: ejects");
        seat.SimpleInteraction(right);
        EngineLoop.RunFrame(1f / 60f);
        print("sits again");
        // A single 30-unit jump in one frame, far more than the 0.5 per frame above.
        seatObject.transform.position += new Vector3(0, 0, 30f);
        EngineLoop.RunFrame(1f / 60f);
        print("seat 30 away in a frame");
    }

    /// <summary>FacialExpressionCustom, Fourpositiontoggle and IKMoving.</summary>
    static void Tablet()
    {
        FacialExpressionCustom face = Make("face", Vector3.zero).AddComponent<FacialExpressionCustom>();
        face.skin = Make("tablet", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        face.fecube = Make("expressionCube", Vector3.zero);
        // Index 30 is the blend shape the blink ramp reads; the listing loop covers only shapes 0
        // to 25, so the blink is printed separately.
        face.num = 30;
        Func<string> weights = () =>
        {
            string w = "";
            for (int i = 0; i <= 25; i++) if (face.skin.GetBlendShapeWeight(i) != 0) w += i + ":" + face.skin.GetBlendShapeWeight(i) + " ";
            return w + "blink:" + face.skin.GetBlendShapeWeight(face.num);
        };
        // Each cube angle gets one frame, and the last value returns the cube to 0 after 25.
        foreach (float x in new[] { 0f, 1f, 7.2f, 8f, 25f, 0f })
        {
            face.fecube.transform.localEulerAngles = new Vector3(x, 0, 0);
            EngineLoop.RunFrame(1f / 60f);
            Console.WriteLine("cube at " + x.ToString("F1").PadRight(5) + " shapes " + weights());
        }
        Console.WriteLine("blink ramp on shape " + face.num + ":");
        // 660 frames (11 s). A line prints only when the blink weight changes. The time adds 6/60
        // for the six frames already run by the cube loop; for example, f = 60 prints t = 1.10 s.
        for (int f = 1; f <= 60 * 11; f++)
        {
            float before = face.skin.GetBlendShapeWeight(face.num);
            EngineLoop.RunFrame(1f / 60f);
            if (face.skin.GetBlendShapeWeight(face.num) != before) Console.WriteLine("  t=" + (f / 60f + 6 / 60f).ToString("F2") + "s weight " + face.skin.GetBlendShapeWeight(face.num));
        }

        Fourpositiontoggle four = Make("toggle", Vector3.zero).AddComponent<Fourpositiontoggle>();
        four.Raiser = Make("raiser", Vector3.zero);
        four.obj0 = Make("indicator0", Vector3.zero);
        four.obj1 = Make("indicator1", Vector3.zero);
        four.obj2 = Make("indicator2", Vector3.zero);
        four.obj3 = Make("indicator3", Vector3.zero);
        // Raiser heights 0 to 4 in whole steps, then 2.5, which lies between two positions.
        foreach (float y in new[] { 0f, 1f, 2f, 3f, 4f, 2.5f })
        {
            four.Raiser.transform.localPosition = new Vector3(0, y, 0);
            EngineLoop.RunFrame(1f / 60f);
            Console.WriteLine("raiser at " + y.ToString("F1") + " indicators " + Tilt(four.obj0) + " " + Tilt(four.obj1) + " " + Tilt(four.obj2) + " " + Tilt(four.obj3));
        }

        IKMoving ik = Make("ik", Vector3.zero).AddComponent<IKMoving>();
        ik._MovementIK = ik.gameObject.AddComponent<Animator>();
        ik.LR = Make("LR", Vector3.zero);
        ik.LR2 = Make("LR2", Vector3.zero);
        // The animator values are set before the frame, then IsMoving is cleared for a second
        // frame, so the two lines compare moving and still.
        ik._MovementIK.SetBool("IsMoving", true);
        ik._MovementIK.SetFloat("D_Y", 1f);
        ik._MovementIK.SetFloat("D_X", -0.5f);
        EngineLoop.RunFrame(1f / 60f);
        Console.WriteLine("moving: LR " + ik.LR.transform.localPosition + " LR2 " + ik.LR2.transform.localPosition + " scale " + ik.LR2.transform.localScale);
        ik._MovementIK.SetBool("IsMoving", false);
        EngineLoop.RunFrame(1f / 60f);
        Console.WriteLine("still:  LR " + ik.LR.transform.localPosition + " LR2 " + ik.LR2.transform.localPosition + " scale " + ik.LR2.transform.localScale);
    }

    /// <summary>Kick from the hands' speeds, RockAndStone's sound, and Jump following FOOTIK over a ground collider.</summary>
    static void KickScene()
    {
        GameObject body = Make("legs", Vector3.zero);
        Kick kick = body.AddComponent<Kick>();
        kick._AnimateK = body.AddComponent<Animator>();
        kick.RotKick = Make("kickLever", Vector3.zero);
        // The kick lever starts at 50 and is set back to 0 at frame 400.
        kick.RotKick.transform.localEulerAngles = new Vector3(50, 0, 0);
        kick._KHandL = Make("handL", Vector3.zero, body.transform).transform;
        kick._KHandR = Make("handR", Vector3.zero, body.transform).transform;
        RockAndStone rock = body.AddComponent<RockAndStone>();
        rock.kick = kick;
        rock.rot = kick.RotKick;
        rock.sound = Make("rockAndStoneSound", Vector3.zero);
        rock.sound.SetActive(false);

        GameObject ground = Make("ground", new Vector3(0, -0.05f, 0));
        ground.AddComponent<BoxCollider>().size = new Vector3(10, 0.1f, 10);
        GameObject avatar = Make("avatar", Vector3.zero);
        Animator jumpAnimator = avatar.AddComponent<Animator>();
        Jump jump = avatar.AddComponent<Jump>();
        jump.footjump = Make("foot", new Vector3(0, 0.1f, 0), avatar.transform).AddComponent<FOOTIK>();

        for (int f = 1; f <= 60 * 7; f++)
        {
            // The hands swing back and forth at 6 units a second for the first 6.5 s.
            float swing = f <= 390 ? ((f / 10) % 2 == 0 ? 0.1f : -0.1f) : 0f;
            // With integer division, frames 1 to 9 add 0.1 and frames 10 to 19 subtract it, and so
            // on, so each hand's z swings between about -0.1 and 0.9.
            kick._KHandL.localPosition += new Vector3(0, 0, swing);
            kick._KHandR.localPosition += new Vector3(0, 0, swing);
            if (f == 400) kick.RotKick.transform.localEulerAngles = Vector3.zero;
            // Lifts the avatar to y = 1 for frames 120 to 149 (2.00 s to 2.48 s) and keeps it at 0
            // otherwise; the foot sits 0.1 above the avatar.
            avatar.transform.position = new Vector3(0, f >= 120 && f < 150 ? 1f : 0f, 0);
            // Values are captured before the frame, so each print marks a change, not a steady
            // state.
            bool kicked = kick._AnimateK.GetBool("Kick2"), sounding = rock.sound.activeInHierarchy, jumping = jump.isJumppin;
            EngineLoop.RunFrame(1f / 60f);
            string t = "t=" + (f / 60f).ToString("F2") + "s ";
            if (kick._AnimateK.GetBool("Kick2") && !kicked) Console.WriteLine(t + "Kick2 fired, hand speeds " + kick.speedL.ToString("F1") + " " + kick.speedR.ToString("F1"));
            // Resets the trigger after reading it, so a later read of true means a new firing, not
            // a leftover from this frame.
            kick._AnimateK.ResetTrigger("Kick2");
            if (rock.sound.activeInHierarchy != sounding) Console.WriteLine(t + "rock and stone sound " + (rock.sound.activeInHierarchy ? "on" : "off"));
            if (jump.isJumppin != jumping) Console.WriteLine(t + "avatar at " + avatar.transform.position.y.ToString("F1") + ": on ground " + jump.footjump.isOnGround
                + ", IsJumping " + jumpAnimator.GetBool("IsJumping") + ", update mode " + jumpAnimator.updateMode);
        }
    }

    /// <summary>
    /// ForceArea pushing a rigidbody and blasting a smooth-locomotion player who stands inside;
    /// HeatDamageArea damaging and igniting what stays in it. The example calls OnTriggerStay as
    /// the physics engine would.
    /// </summary>
    static void Areas()
    {
        FVRPlayerBody player = GameRig.Build();
        // Smooth locomotion is switched on before the area is built.
        GM.CurrentMovementManager.SmoothLocomotion = true;
        GameObject area = Make("forceArea", new Vector3(0, 0, 0));
        // The 4 x 4 x 4 box at the origin spans -2 to 2 on each axis; for example, x = 10 is
        // outside it and x = 0.5 is inside.
        area.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        ForceArea force = area.AddComponent<ForceArea>();
        force.ForceVector = Make("forceVector", Vector3.zero).transform;
        // Euler(-90, 0, 0) turns the transform's forward axis to point straight up.
        force.ForceVector.rotation = Quaternion.Euler(-90, 0, 0);
        GameObject crate = Make("crate", new Vector3(1, 0, 0));
        Collider crateCollider = crate.AddComponent<BoxCollider>();
        Rigidbody crateBody = crate.AddComponent<Rigidbody>();
        // With no gravity, the 10 kg crate moves only from what the area applies to it.
        crateBody.useGravity = false;
        crateBody.mass = 10f;

        // Frames of one fixed step each, so OnTriggerStay comes once a physics step.
        player.transform.position = new Vector3(10, 0, 0);
        EngineLoop.RunFrame(0.02f);
        Console.WriteLine("player outside: blasts " + GM.CurrentMovementManager.BlastCount);
        player.transform.position = new Vector3(0.5f, 0, 0);
        // Five steps of 0.02 s make the 0.1 s in the prints. The crate gets OnTriggerStay from the
        // loop each step, while the player's standing inside is left to the frame.
        for (int f = 0; f < 5; f++)
        {
            force.OnTriggerStay(crateCollider);
            EngineLoop.RunFrame(0.02f);
        }
        Console.WriteLine("player inside 0.1 s: blasts " + GM.CurrentMovementManager.BlastCount + ", last " + GM.CurrentMovementManager.LastBlastDirection + " at " + GM.CurrentMovementManager.LastBlastVelocity.ToString("F3"));
        Console.WriteLine("crate pushed for 0.1 s: velocity " + crateBody.velocity + " at " + crate.transform.position);

        HeatDamageArea heat = Make("fire", new Vector3(5, 0, 0)).AddComponent<HeatDamageArea>();
        GameObject barrel = Make("barrel", new Vector3(5, 1, 0));
        // The Rigidbody, with its centre of mass raised 0.5, sits on the barrel, not on the lid
        // collider.
        barrel.AddComponent<Rigidbody>().centerOfMass = new Vector3(0, 0.5f, 0);
        StandInDamageable damageable = barrel.AddComponent<StandInDamageable>();
        barrel.AddComponent<FVRIgnitable>();
        // The collider given to the fire is the lid child at y = 2. The Rigidbody,
        // StandInDamageable and FVRIgnitable are all on the parent barrel, so the printout shows
        // what reached the barrel through the lid.
        Collider lid = Make("lid", new Vector3(5, 2, 0), barrel.transform).AddComponent<SphereCollider>();
        heat.OnTriggerStay(lid);
        // Reads the first recorded damage; indexing throws if the fire delivered none.
        Damage d = damageable.Received[0];
        Console.WriteLine("fire on the barrel's lid: " + d.Class + " thermal " + d.Dam_Thermal + " at " + d.point + " normal " + d.hitNormal + " strike " + d.strikeDir
            + "; ignited " + FXM.Ignited[0].Key.name + " at " + FXM.Ignited[0].Value);
        // The post puts its collider and damageable on one object with no Rigidbody, unlike the
        // barrel.
        GameObject post = Make("post", new Vector3(5, 0, 1));
        Collider postCollider = post.AddComponent<BoxCollider>();
        StandInDamageable postDamage = post.AddComponent<StandInDamageable>();
        heat.OnTriggerStay(postCollider);
        Console.WriteLine("fire on a damageable post with no rigidbody: thermal " + postDamage.Received[0].Dam_Thermal + " at " + postDamage.Received[0].point);
    }
}
