/*
 * Drives the demo components through the Scene base class: each test builds objects with Make,
 * sets mouse, key or axis input, advances frames with Play and then checks transforms, rigidbody
 * flags or animator values. TopCameraAndPlane and MouseAt work together, so a mouse position given
 * as plane coordinates hits the ground collider at that x and z. Rope, Bear and Character build
 * the shared setups. Character plays one frame before returning, so the controller has started
 * before a test sets its input.
 */
using UnityEngine;
using Xunit;

/// <summary>The bone system's demo controls: rope and bear dragging, the walking character, the camera.</summary>
public class DemoTests : Scene
{
    /// <summary>The example's camera 10 above the origin looking down, and a thin ground box with its top at height.</summary>
    static Collider TopCameraAndPlane(float height)
    {
        Program.TopCamera();
        return Program.Ground("plane", height);
    }

    /// <summary>Points the mouse at a point of the plane y = 0 (screen up is +z).</summary>
    static void MouseAt(float x, float z) { Input.mousePosition = Program.Pixel(x, z); }

    /// <summary>
    /// Builds the rope handle at (1,3,1), with a sphere collider for grabbing and the ground plane
    /// at height 0 for the drag samples. The returned controller has not run a frame yet.
    /// </summary>
    static RopeController Rope()
    {
        Collider plane = TopCameraAndPlane(0f);
        // Off the origin: a plane hit at exactly (0,0,0) reads as no sample yet.
        GameObject handle = Make("handle", new Vector3(1, 3, 1));
        RopeController rope = handle.AddComponent<RopeController>();
        rope.ropeCollider = handle.AddComponent<SphereCollider>();
        rope.planeCollider = plane;
        return rope;
    }

    [Fact]
    public void RopeIsDraggedByTheChangeOfTheHitPointFromTheSecondSampleOn()
    {
        RopeController rope = Rope();
        // The first held frame only records the plane hit under (1,1), so the handle stays at its
        // start.
        MouseAt(1, 1);
        Input.Set("mouse0", true);
        Play(1);
        Assert.Equal(new Vector3(1, 3, 1), rope.transform.position);

        // Worked step: the hit moves from (1,0,1) to (2,0,1.5), a change of (1,0,0.5), which
        // carries the handle from (1,3,1) to (2,3,1.5). The height stays 3.
        MouseAt(2, 1.5f);
        Play(1);
        Assert.True(Vector3.Distance(new Vector3(2, 3, 1.5f), rope.transform.position) < 0.01f, "rope at " + rope.transform.position);

        // Released, the mouse moves alone; grabbed again elsewhere, the first sample does not jump.
        Input.Set("mouse0", false);
        Play(1);
        MouseAt(2.2f, 1.5f);
        Play(1);
        // Pressed again at 2.2, the first sample only becomes the new reference, so the handle
        // stays at (2,3,1.5) instead of jumping by the 0.2 the mouse moved while released.
        Input.Set("mouse0", true);
        Play(1);
        Assert.True(Vector3.Distance(new Vector3(2, 3, 1.5f), rope.transform.position) < 0.01f, "rope at " + rope.transform.position);
    }

    [Fact]
    public void RopeIsNotGrabbedWhenTheMouseMissesItsEnd()
    {
        RopeController rope = Rope();
        // Pressing at x 3, away from the handle at x 1, starts no drag, so the later move to x 4
        // leaves the handle at its start.
        MouseAt(3, 1);
        Input.Set("mouse0", true);
        Play(1);
        MouseAt(4, 1);
        Play(1);
        Assert.Equal(new Vector3(1, 3, 1), rope.transform.position);
    }

    [Fact]
    public void AttachKeepsTheBearAtTheRopeEndPlusTheOffsetAfterTheFrame()
    {
        Transform end = Make("end", new Vector3(1, 2, 3)).transform;
        Attach attach = Make("attach", Vector3.zero).AddComponent<Attach>();
        attach.ropeEnd = end;
        attach.bear = Make("bear", Vector3.zero).transform;
        attach.offset = new Vector3(0, -0.5f, 0);
        // The first frame runs with the end at (1,2,3). Moving the end and playing one more frame
        // checks that the bear is placed from the end's current position: (2,2,3) plus (0,-0.5,0).
        Play(1);
        end.position = new Vector3(2, 2, 3);
        Play(1);
        Assert.Equal(new Vector3(2, 1.5f, 3), attach.bear.position);
    }

    /// <summary>
    /// Builds a bear at height 0.5 with gravity off, a capsule for grabbing and the ground plane at
    /// planeHeight. The tests expect dragging to keep gravity off and releasing to turn it on.
    /// </summary>
    static BearControl Bear(float planeHeight)
    {
        Collider plane = TopCameraAndPlane(planeHeight);
        GameObject bear = Make("bear", new Vector3(0, 0.5f, 0));
        bear.AddComponent<Rigidbody>().useGravity = false;
        BearControl control = bear.AddComponent<BearControl>();
        control.bearCollider = bear.AddComponent<CapsuleCollider>();
        control.planeCollider = plane;
        return control;
    }

    [Fact]
    public void BearIsDraggedAlongThePlaneThenFallsAndCoastsUntilAContact()
    {
        BearControl control = Bear(0f);
        Rigidbody body = control.GetComponent<Rigidbody>();
        MouseAt(0, 0);
        Input.Set("mouse0", true);
        // Three held frames at the plane's origin start the drag. Then five steps of 0.1 along x
        // move the bear to x 0.5 and down onto the plane at y 0.
        Play(3, 0.02f);
        for (int i = 1; i <= 5; i++)
        {
            MouseAt(0.1f * i, 0);
            Play(1, 0.02f);
        }
        Assert.False(body.useGravity);
        Assert.Equal(0.5f, control.transform.position.x, 2);
        Assert.Equal(0f, control.transform.position.y, 2);

        // Released mid-drag: gravity comes on and the bear keeps the last step, 0.1 a fixed step.
        MouseAt(0.6f, 0);
        Input.Set("mouse0", false);
        Play(1, 0.02f);
        // The release frame and five more, each carrying the last 0.1 step, take x from 0.5 to 1.1
        // while gravity pulls the bear below the plane.
        Play(5, 0.02f);
        Assert.True(body.useGravity);
        Assert.Equal(1.1f, control.transform.position.x, 2);
        Assert.True(control.transform.position.y < -0.01f);

        // The contact is delivered by calling OnCollisionEnter directly with an empty Collision;
        // afterwards x stays at 1.1, so the coasting has ended.
        control.OnCollisionEnter(new Collision());
        Play(5, 0.02f);
        Assert.Equal(1.1f, control.transform.position.x, 2);
    }

    [Fact]
    public void BearDragHeightIsClampedAtMinusFourHundredths()
    {
        // The plane lies at -1, yet after three held frames the bear's height is held at -0.04.
        BearControl control = Bear(-1f);
        MouseAt(0, 0);
        Input.Set("mouse0", true);
        Play(3, 0.02f);
        Assert.Equal(-0.04f, control.transform.position.y, 4);
    }

    [Fact]
    public void ButtonDownReloadsLevelZero()
    {
        // Level 0 is registered as the Bear setup, so a reload builds a new bear at (0,0.5,0).
        // Moving the first bear to (5,5,5) shows that the second bear is a different object.
        Application.levels[0] = () => Bear(0f);
        Application.LoadLevel(0);
        BearControl first = Object.FindObjectOfType<BearControl>();
        first.transform.position = new Vector3(5, 5, 5);

        first.ButtonDown();

        BearControl second = Object.FindObjectOfType<BearControl>();
        // Unity's overloaded equality reports a destroyed object as null, so this checks that the
        // reload destroyed the first bear.
        Assert.True(first == null);
        Assert.Equal(new Vector3(0, 0.5f, 0), second.transform.position);
    }

    /// <summary>
    /// Builds the character at the origin with an animator and gravity off, plus a wind object at
    /// (0,2,-2). One frame is played so setup has run before any input is set.
    /// </summary>
    static BodyController Character(out Animator animator, out Transform wind)
    {
        GameObject body = Make("character", Vector3.zero);
        animator = body.AddComponent<Animator>();
        body.AddComponent<Rigidbody>().useGravity = false;
        BodyController controller = body.AddComponent<BodyController>();
        wind = Make("wind", new Vector3(0, 2, -2)).transform;
        controller.windObj = wind;
        Play(1);
        return controller;
    }

    [Fact]
    public void CharacterWalksAndTurnsWithTheSticksAndTheWindObjectKeepsItsDistance()
    {
        BodyController controller = Character(out Animator animator, out Transform wind);
        Input.SetAxis("Horizontal", 1f);
        // Ten frames of 0.1 s make one second of full right stick.
        Play(10, 0.1f);

        // Full right turns the heading to 90 degrees and moves MoveSpeed a second along it.
        Assert.Equal(90f, controller.transform.eulerAngles.y, 1);
        // Moving turns the rigidbody's gravity on; with no ground here only the ground track counts.
        Assert.True(Mathf.Abs(controller.transform.position.x - 5f) < 0.01f && Mathf.Abs(controller.transform.position.z) < 0.01f, "at " + controller.transform.position);
        Assert.Equal(1f, animator.GetFloat("Speed"));
        // The wind object moves with the character from (0,2,-2) to (5,2,-2), keeping the same
        // offset.
        Assert.True(Vector3.Distance(new Vector3(5, 2, -2), wind.position) < 0.01f, "wind at " + wind.position);
    }

    [Fact]
    public void BackwardStickTurnsByHalfATurnAndTheDeadZoneHoldsStill()
    {
        BodyController controller = Character(out Animator animator, out _);
        Input.SetAxis("Vertical", -1f);
        // One second of full backward stick turns the heading to 180 degrees and carries the
        // character past z -4.9.
        Play(10, 0.1f);
        Assert.Equal(180f, controller.transform.eulerAngles.y, 1);
        Assert.True(controller.transform.position.z < -4.9f);

        Vector3 at = controller.transform.position;
        // Both axes at 0.06 give a stick length of about 0.085, the square root of 0.0072. The
        // animator still receives that as Speed, while the position does not change.
        Input.SetAxis("Vertical", 0.06f);
        Input.SetAxis("Horizontal", 0.06f);
        Play(5, 0.1f);
        Assert.Equal(at.x, controller.transform.position.x);
        Assert.Equal(at.z, controller.transform.position.z);
        Assert.Equal(0.085f, animator.GetFloat("Speed"), 3);
    }

    [Fact]
    public void JumpAndActionKeysSetTheAnimatorAndActionsResetOncePlaying()
    {
        Character(out Animator animator, out Transform wind);
        Input.Set("Jump", true);
        Input.Set("Alpha1", true);
        // One frame with Jump and key 1 pressed sets the Jump flag and Action 1.
        Play(1);
        Assert.True(animator.GetBool("Jump"));
        Assert.Equal(1, animator.GetInteger("Action"));

        Input.Set("Jump", false);
        // Once the animator reports the spActions tag, the next frame clears Jump and resets
        // Action to 0.
        animator.currentStateTag = "spActions";
        Play(1);
        Assert.False(animator.GetBool("Jump"));
        Assert.Equal(0, animator.GetInteger("Action"));

        // Key 1 is still held: it fired on its first frame only.
        animator.currentStateTag = "";
        Input.Set("Alpha2", true);
        Play(1);
        Assert.Equal(2, animator.GetInteger("Action"));
        // Key 2 sets Action 2, and it stays 2 for another frame while the state tag is empty.
        Play(1);
        Assert.Equal(2, animator.GetInteger("Action"));

        Input.Set("Q", true);
        Play(30);
        Input.Set("Q", false);
        Input.Set("E", true);
        Play(10);
        Assert.Equal(20f, wind.eulerAngles.y, 1);
    }

    [Fact]
    public void CameraFollowsFromBehindAndAboveAndCapsTheFrameRate()
    {
        Transform target = Make("target", new Vector3(3, 0, 4)).transform;
        // The camera starts at (0,5,-10) and the target at (3,0,4). 300 frames of 0.1 s give the
        // camera 30 seconds to settle.
        Demo02Camera cam = Make("camera", new Vector3(0, 5, -10)).AddComponent<Demo02Camera>();
        cam.follow = target;
        Play(300, 0.1f);

        Assert.Equal(10, Application.targetFrameRate);
        // Once settled, the camera sits at the target plus (0,2,-5) and looks at the point 1.3
        // above the target. Application.targetFrameRate has been set to 10.
        Assert.True(Vector3.Distance(new Vector3(3, 2, -1), cam.transform.position) < 0.01f, "camera at " + cam.transform.position);
        Vector3 toHead = (new Vector3(3, 1.3f, 4) - cam.transform.position).normalized;
        Assert.True(Vector3.Distance(toHead, cam.transform.forward) < 0.01f);
    }
}
