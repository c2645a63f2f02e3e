// The host's part for the avatar drivers: a worn body with a neck and the head on it, two hand targets, hand and
// walk animators, a VRIK with ten IK slots a hand and finger tracking, set on an HPR or HPRold.
using FenleTia;
using RootMotion.FinalIK;
using UnityEngine;

public class AvatarRig
{
    public static readonly string[] Bools = { "Gun", "Mag", "Grab", "Bolt", "Slide", "Ammo", "Trigger", "Grenade", "HGCB" };

    public GameObject root, head, neck;
    public Transform leftTarget, rightTarget;
    public Transform[] leftSlots = new Transform[10], rightSlots = new Transform[10];
    public Animator walk, leftAnimator, rightAnimator;
    public VRIK ik;
    public SynoZo_FingerTracking leftFingers, rightFingers;

    /// <summary>Builds the body and adds the driver T (HPR or HPRold) with every field set.</summary>
    public static AvatarRig Build<T>(string name, out T driver) where T : MonoBehaviour
    {
        AvatarRig a = new AvatarRig();
        a.root = new GameObject(name);
        a.neck = GameRig.Child(a.root.transform, "neck", new Vector3(0, 1.5f, 0)).gameObject;
        a.head = GameRig.Child(a.neck.transform, "head", new Vector3(0, 0.1f, 0)).gameObject;
        // The hand targets stand free, so turning the body does not carry them along.
        a.leftTarget = new GameObject(name + " leftHandTarget").transform;
        a.rightTarget = new GameObject(name + " rightHandTarget").transform;
        for (int i = 0; i < 10; i++)
        {
            a.leftSlots[i] = GameRig.Child(a.root.transform, "leftSlot" + i, Vector3.zero);
            a.rightSlots[i] = GameRig.Child(a.root.transform, "rightSlot" + i, Vector3.zero);
        }
        a.walk = a.root.AddComponent<Animator>();
        a.leftAnimator = GameRig.Child(a.root.transform, "leftHand", Vector3.zero).gameObject.AddComponent<Animator>();
        a.rightAnimator = GameRig.Child(a.root.transform, "rightHand", Vector3.zero).gameObject.AddComponent<Animator>();
        a.ik = a.root.AddComponent<VRIK>();
        a.leftFingers = a.leftAnimator.gameObject.AddComponent<SynoZo_FingerTracking>();
        a.rightFingers = a.rightAnimator.gameObject.AddComponent<SynoZo_FingerTracking>();

        driver = a.root.AddComponent<T>();
        Set(driver, "_head", a.head);
        Set(driver, "_neck", a.neck);
        Set(driver, "_ZuoShouWeiZhi", a.leftTarget);
        Set(driver, "_YouShouWeiZhi", a.rightTarget);
        Set(driver, "_VRIKCon", a.ik);
        Set(driver, "_leftHandTarget", a.leftSlots);
        Set(driver, "_rightHandTarget", a.rightSlots);
        Set(driver, "playerAnime", a.walk);
        Set(driver, "leftHandAT", a.leftAnimator);
        Set(driver, "rightHandAT", a.rightAnimator);
        Set(driver, "AnimatorControllerName_X", "MoveX");
        Set(driver, "AnimatorControllerName_Y", "MoveY");
        string[] fields = { "_gun", "_mag", "_grab", "_bolt", "_slide", "_ammo", "_trigger", "_grenade", "_HGCB" };
        for (int i = 0; i < fields.Length; i++) Set(driver, fields[i], Bools[i]);
        Set(driver, "_leftFingerTraking", a.leftFingers);
        Set(driver, "_ringtFingerTraking", a.rightFingers);
        return a;
    }

    // Both drivers name their inspector fields alike, so one builder fills either.
    internal static void Set(object driver, string field, object value) { driver.GetType().GetField(field).SetValue(driver, value); }

    /// <summary>The bools that are on in an animator, and the slot an IK arm follows.</summary>
    public static string On(Animator animator)
    {
        string on = "";
        foreach (string b in Bools) if (animator.GetBool(b)) on += b + " ";
        return on == "" ? "-" : on.Trim();
    }

    public string Slot(Transform target) { return target == null ? "none" : target.name; }
}
