// Stand-in for the FistVR game: the player rig, its hands and their input, held-item types,
// damage and fire. The host builds the rig and points GM's statics at it; a VR controller is a
// device whose state the host sets. Blast, Ignite and the damageable keep what they were given.
using System.Collections.Generic;
using UnityEngine;

namespace FistVR
{
    public static class GM
    {
        public static Transform CurrentPlayerRoot;
        public static FVRPlayerBody CurrentPlayerBody;
        public static FVRMovementManager CurrentMovementManager;
        public static FVRSceneSettings CurrentSceneSettings;
    }

    public class FVRPlayerBody : MonoBehaviour
    {
        public Transform Head;
        public Transform LeftHand;
        public Transform RightHand;
        public float Health = 1f;

        public float GetPlayerHealth() { return Health; }
    }

    public class FVRMovementManager : MonoBehaviour
    {
        public Transform LeftHand;
        public Transform RightHand;
        public bool SmoothLocomotion;
        public Vector3 LastBlastDirection;
        public float LastBlastVelocity;
        public bool LastBlastFlag;
        public int BlastCount;

        public bool IsSmoothLoco() { return SmoothLocomotion; }

        public void Blast(Vector3 direction, float velocity, bool flag)
        {
            LastBlastDirection = direction;
            LastBlastVelocity = velocity;
            LastBlastFlag = flag;
            BlastCount++;
        }

        /// <summary>Moves the rig to point, turned to eulerAngles.</summary>
        public void TeleportToPoint(Vector3 point, bool flag, Vector3 eulerAngles)
        {
            transform.position = point;
            transform.eulerAngles = eulerAngles;
        }
    }

    public class FVRSceneSettings : MonoBehaviour
    {
        public float CatchHeight = -50f;
    }

    public class HandInput
    {
        public float TriggerFloat;
        public bool TriggerDown;
        public Vector2 Secondary2AxisInputAxes;
    }

    public class FVRViveHand : MonoBehaviour
    {
        public bool m_hasInit;
        public SphereCollider Collider_Palm;
        public Transform PoseOverride;
        public bool IsThisTheRightHand;
        public FVRViveHand OtherHand;
        public FVRMovementManager MovementManager;
        public FVRInteractiveObject CurrentInteractable;
        public float m_timeGripButtonHasBeenHeld;
        public HandInput Input = new HandInput();
    }

    public class FVRInteractiveObject : MonoBehaviour
    {
        public Transform PoseOverride_Touch;

        public virtual void SimpleInteraction(FVRViveHand hand) { }
    }

    public class FVRFireArm : FVRInteractiveObject { }
    public class FVRFireArmMagazine : FVRInteractiveObject { }
    public class ClosedBoltHandle : FVRInteractiveObject { }
    public class ClosedBolt : FVRInteractiveObject { }
    public class BoltActionRifle_Handle : FVRInteractiveObject { }
    public class OpenBoltChargingHandle : FVRInteractiveObject { }
    public class OpenBoltReceiverBolt : FVRInteractiveObject { }
    public class FVRAlternateGrip : FVRInteractiveObject { }
    public class TubeFedShotgunHandle : FVRInteractiveObject { }
    public class FVRFireArmRound : FVRInteractiveObject { }
    public class HandgunSlide : FVRInteractiveObject { }
    public class PinnedGrenade : FVRInteractiveObject { }
    public class FVRCappedGrenade : FVRInteractiveObject { }
    public class FVRFireArmTopCover : FVRInteractiveObject { }

    public class KillAfter : MonoBehaviour { }

    public class Damage
    {
        public enum DamageClass { Abstract, Projectile, Explosive, Melee, Environment }

        public DamageClass Class;
        public float Dam_Thermal;
        public float Dam_Blunt;
        public float Dam_TotalEnergetic;
        public Vector3 point;
        public Vector3 hitNormal;
        public Vector3 strikeDir;
    }

    public interface IFVRDamageable
    {
        void Damage(Damage d);
    }

    /// <summary>A plain damageable object that keeps every damage it received.</summary>
    public class StandInDamageable : MonoBehaviour, IFVRDamageable
    {
        public readonly List<Damage> Received = new List<Damage>();

        public void Damage(Damage d) { Received.Add(d); }
    }

    public class FVRIgnitable : MonoBehaviour { }

    public static class FXM
    {
        /// <summary>Every ignition asked for, with its strength.</summary>
        public static readonly List<KeyValuePair<FVRIgnitable, float>> Ignited = new List<KeyValuePair<FVRIgnitable, float>>();

        public static void Ignite(FVRIgnitable ignitable, float strength)
        {
            Ignited.Add(new KeyValuePair<FVRIgnitable, float>(ignitable, strength));
        }
    }
}
