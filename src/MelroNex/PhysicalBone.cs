/*
 * Simulates a chain of bones under a transform. Setup walks the hierarchy once and makes one
 * PhysicalBoneBase for each transform that has children. On each step a caller passes gravity,
 * force, colliders and a world offset through DoUpdate or DoSimpleUpdate, and these hand each
 * unfrozen bone its resolved settings. BoneAttribute entries, matched by index to softBones and
 * boneTransform, override the component's rotation limit and velocity scale, and setBoneAttribute
 * and getBoneAttribute find bones by transform name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelroNex
{
    [ExecuteInEditMode]
    public class PhysicalBone : MonoBehaviour
    {
        /// <summary>
        /// Fixed capacity of the three parallel arrays; setupBone throws rather than growing them.
        /// </summary>
        private const int MAX_BONE_COUNT = 500;

        private Vector3 globalPos;

        /// <summary>
        /// softBones, boneTransform and boneAttribute share an index: slot i is the i-th bone found
        /// by setupBone, and slots from boneCount onward stay empty.
        /// </summary>
        private PhysicalBoneBase[] softBones = new PhysicalBoneBase[MAX_BONE_COUNT];

        [SerializeField]
        private Transform[] boneTransform = new Transform[MAX_BONE_COUNT];

        /// <summary>
        /// Serialized so that attributes set in the inspector persist; setupBone keeps any non-null
        /// entry and fills only the empty slots.
        /// </summary>
        [SerializeField]
        private BoneAttribute[] boneAttribute = new BoneAttribute[MAX_BONE_COUNT];

        /// <summary>
        /// Bone positions recorded at the end of a smooth DoUpdate when highStiffnessTweenFix is
        /// on; the next step subtracts them to get how far the bones moved.
        /// </summary>
        private Vector3[] prevBonePos = new Vector3[MAX_BONE_COUNT];

        private int boneCount = 0;

        public Vector3 globalVelocityScale = new Vector3(1f, 1f, 1f);

        public float gravity = 9.8f;

        public float mass = 1f;

        public bool smoothTweening = true;

        public bool highStiffnessTweenFix = false;

        [Range(0f, 1f)]
        public float energyDecay = 0.99f;

        public float stiffness = 10f;

        public float airFriction = 5f;

        public float radius = 0.1f;

        public float radiusScale = 1f;

        // The maximum angle that the bone can rotate.
        public bool rotationLimit = false;
        public float maxRotationAngle = 180f;

        // Rotation axis relative to the bone.
        public Vector3 rotationAxis = new Vector3(0f, 0f, 0f);

        // Bone axis [x, y, z] value
        public Vector3 boneAxisValue = new Vector3(0f, 1f, 0f);

        // The direction of the bone.
        public AxisEnum boneAxis = AxisEnum.y;

        // The previous direction of the bone.
        public AxisEnum prevBoneAxis = AxisEnum.y;

        public bool selfCollision = false;

        public bool useGlobalColliders = true;

        public bool colliderFriction = true;

        /// <summary>
        /// Deepest level found by setupBone. Zero means setup has not yet produced a bone, and
        /// Initialize and Start test for that.
        /// </summary>
        private int maxDeep = 0;

        public List<PhysicalBoneCollider> localColliders = new List<PhysicalBoneCollider>();

        private int colliderCount = 0;

        // Bone initialization
        public void Initialize()
        {
            // Initialize and Start share this guard, so whichever runs first builds the bones and
            // the other does nothing, as long as the root has at least one child.
            if (maxDeep == 0)
            {
                boneCount = 0;

                maxDeep = setupBone(this.transform, 0);
            }
        }

        private void Start()
        {
            if (maxDeep == 0)
            {
                boneCount = 0;

                maxDeep = setupBone(this.transform, 0);
            }
        }

        // Setup the bone
        private int setupBone(Transform tf, int deep)
        {
            // Depth-first walk that registers tf as a bone only when it has children; a leaf adds
            // nothing and returns the depth it was given. The result is the deepest level below,
            // e.g. root -> child -> leaf makes two bones at depths 1 and 2 and returns 2.
            if (tf.childCount == 0)
            {
                return deep;
            }

            // The check runs before the slot is written, so the 501st bone throws instead of
            // indexing past the arrays.
            if (boneCount >= MAX_BONE_COUNT)
            {
                throw new UnityException("Warning: The bone count can't greater than " + MAX_BONE_COUNT + " :" + this.gameObject.name);
            }

            // The bone's position is the mean of its children's world positions, e.g. children at
            // (0,1,0) and (0,3,0) give (0,2,0).
            Vector3 pos = Vector3.zero;
            for (int i = 0; i < tf.childCount; i++)
            {
                if (tf.GetChild(i) != null)
                {
                    pos += tf.GetChild(i).position;
                }
            }

            int count = tf.childCount;
            if (count == 0)
            {
                pos = Vector3.zero;
                softBones[boneCount] = null;
                return deep;
            }

            pos /= count;

            deep++;

            boneTransform[boneCount] = tf;

            // An existing entry, such as one restored by serialization, is kept; only empty slots
            // get default values.
            if (boneAttribute[boneCount] == null)
            {
                boneAttribute[boneCount] = new BoneAttribute();
            }

            softBones[boneCount] = new PhysicalBoneBase(tf,
                boneAttribute[boneCount],
                pos,
                deep,
                boneCount);

            // The index is claimed before recursing, so bones are numbered in pre-order: a parent
            // comes before its children, and softBones[0] is this transform.
            boneCount++;

            int result = 0;
            for (int i = 0; i < tf.childCount; i++)
            {
                if (tf.GetChild(i) != null)
                {
                    int newDeep = setupBone(tf.GetChild(i), deep);
                    if (newDeep > result)
                    {
                        result = newDeep;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lighter step without forces or collisions. Each unfrozen bone gets only the resolved
        /// rotation limit, bone axis, world offset and velocity scale, through smoothUpdate when
        /// smoothTweening is on and through simpleUpdate otherwise.
        /// </summary>
        public void DoSimpleUpdate(Vector3 globalPos,
            float dt)
        {
            this.globalPos= globalPos;

            // The bone position moving speed.
            Vector3 boneMoveVelocity = Vector3.zero;

            bool movenSpFlag = false;
            for (int i = 0; i < boneCount; i++)
            {
                if (softBones[i] == null)
                {
                    continue;
                }

                if (boneAttribute[i].freezed)
                {
                    continue;
                }

                // With highStiffnessTweenFix on, the movement of the first unfrozen bone since
                // prevBonePos is measured once, and that same vector is passed to each later bone;
                // otherwise it stays zero.
                if (highStiffnessTweenFix && movenSpFlag == false)
                {
                    boneMoveVelocity = boneTransform[i].position - prevBonePos[i];

                    movenSpFlag = true;
                }

                // Limit precedence: the bone's own axis and angle when its rotationLimit is set,
                // else the component's when rotationLimit is set, else a zero axis and 360°.
                Vector3 rotateAxisValue = boneAttribute[i].rotationLimit ? boneAttribute[i].rotationAxis : rotationLimit ? rotationAxis : Vector3.zero;
                float maxRotAngle = boneAttribute[i].rotationLimit ? boneAttribute[i].maxRotationAngle : rotationLimit ? maxRotationAngle : 360f;
                Vector3 velocityScale = boneAttribute[i].useIndividualVelocityScale ? boneAttribute[i].velocityScale : globalVelocityScale;



                if (smoothTweening)
                {
                    // The axis is normalized and turned into world space by this transform; a zero
                    // axis stays zero, because Unity's normalized returns the zero vector for it.
                    softBones[i].smoothUpdate(
                        this.transform.TransformDirection(rotateAxisValue.normalized),
                        maxRotAngle,
                        boneAxisValue,
                        globalPos,
                        velocityScale,
                        boneMoveVelocity,
                        dt
                    );
                }
                else
                {
                    softBones[i].simpleUpdate(
                        this.transform.TransformDirection(rotateAxisValue.normalized),
                        maxRotAngle,
                        boneAxisValue,
                        globalPos,
                        velocityScale);
                }
            }
        }

        /// <summary>
        /// Full step: refresh the local colliders, update the bone axis, run DoUpdate with forces
        /// and collisions on each unfrozen bone, then, with smoothTweening on, run preSmoothUpdate
        /// on the same bones.
        /// </summary>
        public void DoUpdate(Vector3 force,
            List<PhysicalBoneCollider> globalColliders,
            float loop,
            Vector3 globalPos,
            float dt)
        {
            // Local colliders are refreshed before any bone moves, so bones test against this
            // step's collider positions; null, destroyed or disabled entries are skipped.
            for (int i = 0; i < localColliders.Count; i++)
            {
                PhysicalBoneCollider localCollider = localColliders[i];
                if (localCollider && localCollider.isActiveAndEnabled)
                {
                    localCollider.DoUpdate();
                }
            }

            this.globalPos = globalPos;

            // The bone axis direction
            if (boneAxis != prevBoneAxis)
            {
                // boneAxisValue is rebuilt only when boneAxis has changed since the last step, and
                // prevBoneAxis records the value it was built from; switching to zReverse, for
                // example, gives (0,0,-1).
                if (boneAxis == AxisEnum.x)
                {
                    boneAxisValue = Vector3.right;
                }
                else if (boneAxis == AxisEnum.xReverse)
                {
                    boneAxisValue = Vector3.left;
                }
                else if (boneAxis == AxisEnum.y)
                {
                    boneAxisValue = Vector3.up;
                }
                else if (boneAxis == AxisEnum.yReverse)
                {
                    boneAxisValue = Vector3.down;
                }
                else if (boneAxis == AxisEnum.z)
                {
                    boneAxisValue = Vector3.forward;
                }
                else if (boneAxis == AxisEnum.zReverse)
                {
                    boneAxisValue = Vector3.back;
                }

                prevBoneAxis = boneAxis;
            }

            for (int i = 0; i < boneCount; i++)
            {
                if (softBones[i] == null)
                {
                    continue;
                }

                if (boneAttribute[i].freezed)
                {
                    continue;
                }

                Vector3 rotateAxisValue = boneAttribute[i].rotationLimit ? boneAttribute[i].rotationAxis : rotationLimit ? rotationAxis : Vector3.zero;
                float maxRotAngle = boneAttribute[i].rotationLimit ? boneAttribute[i].maxRotationAngle : rotationLimit ? maxRotationAngle : 360f;
                Vector3 velocityScale = boneAttribute[i].useIndividualVelocityScale ? boneAttribute[i].velocityScale : globalVelocityScale;

                // Each bone gets the whole softBones array for self-collision, null instead of the
                // global colliders when useGlobalColliders is off, and the root bone's current
                // position from softBones[0].
                softBones[i].DoUpdate(
                    gravity,

                    energyDecay,

                    mass,

                    stiffness,

                    airFriction,

                    radius, radiusScale,

                    this.transform.TransformDirection(rotateAxisValue.normalized),

                    maxRotAngle,

                    boneAxisValue,

                    force,

                    velocityScale,

                    selfCollision, softBones,
                    colliderFriction,
                    
                    useGlobalColliders ? globalColliders : null, localColliders,
                    loop,
                    globalPos,
                    softBones[0].transform.position,
                    dt);
            }

            if (smoothTweening)
            {
                // The bone position moving speed.
                Vector3 boneMoveVelocity = Vector3.zero;

                bool movenSpFlag = false;
                for (int i = 0; i < boneCount; i++)
                {
                    if (softBones[i] == null)
                    {
                        continue;
                    }

                    if (boneAttribute[i].freezed)
                    {
                        continue;
                    }

                    // Same first-bone movement rule as in DoSimpleUpdate, measured against the
                    // positions stored at the end of the previous smooth step.
                    if (highStiffnessTweenFix && movenSpFlag == false)
                    {
                        boneMoveVelocity = boneTransform[i].position - prevBonePos[i];

                        movenSpFlag = true;
                    }

                    Vector3 rotateAxisValue = boneAttribute[i].rotationLimit ? boneAttribute[i].rotationAxis : rotationLimit ? rotationAxis : Vector3.zero;
                    float maxRotAngle = boneAttribute[i].rotationLimit ? boneAttribute[i].maxRotationAngle : rotationLimit ? maxRotationAngle : 360f;
                    Vector3 velocityScale = boneAttribute[i].useIndividualVelocityScale ? boneAttribute[i].velocityScale : globalVelocityScale;

                    softBones[i].preSmoothUpdate(
                        this.transform.TransformDirection(rotateAxisValue.normalized),
                        maxRotAngle,
                        boneAxisValue,
                        velocityScale,
                        globalPos,
                        boneMoveVelocity);
                }

                // Positions are stored after the update so the next step can measure how far each
                // bone moved.
                if (highStiffnessTweenFix)
                {
                    // Every bone is recorded here, frozen ones included, though only the first
                    // unfrozen bone's entry is read.
                    for (int i = 0; i < boneCount; i++)
                    {
                        prevBonePos[i] = boneTransform[i].position;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first bone whose transform name matches and replaces its attribute both in the
        /// array and on the live bone, so the change applies without rebuilding. Returns false for
        /// a null attribute, for no match, or before setup has filled any slot.
        /// </summary>
        public bool setBoneAttribute(string boneName, BoneAttribute attr)
        {
            if (attr == null)
            {
                return false;
            }

            for (int i = 0; i < boneTransform.Length; i++)
            {
                // Slots are filled in order, so the first empty one marks the end of the bones.
                if (boneTransform[i] == null)
                {
                    return false;
                }

                if (boneTransform[i].name == boneName)
                {
                    boneAttribute[i] = attr;
                    if (softBones[i] != null)
                    {
                        softBones[i].attribute = attr;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the stored instance itself, so changing its fields changes that bone directly;
        /// returns null when no bone has that name.
        /// </summary>
        public BoneAttribute getBoneAttribute(string boneName)
        {
            for (int i = 0; i < boneTransform.Length; i++)
            {
                if (boneTransform[i] == null)
                {
                    return null;
                }

                if (boneTransform[i].name == boneName)
                {
                    return boneAttribute[i];
                }
            }

            return null;
        }

        public void addLocalCollider(PhysicalBoneCollider collider)
        {
            localColliders.Add(collider);
        }

        public void removeLocalCollider(PhysicalBoneCollider collider)
        {
            localColliders.Remove(collider);
        }

        /// <summary>
        /// In play mode, each unfrozen bone's simulated sphere is drawn. In edit mode, or for a
        /// frozen bone, the setup sphere is drawn at the children's mean position instead.
        /// </summary>
        void OnDrawGizmos()
        {
            if (softBones == null)
            {
                return;
            }

            for (int i = 0; i < boneCount; i++)
            {
                if (softBones[i] == null)
                {
                    continue;
                }

                float boneRadius = radiusScale * (boneAttribute[i].useIndividualRadius ? boneAttribute[i].radius : radius);

                if (Application.isPlaying && !boneAttribute[i].freezed)
                {
                    // Removes the scaled world offset and adds the full one: with globalPos
                    // (10,0,0) and velocityScale (0.5,1,1), the sphere is drawn 5 units along x
                    // from bonePos.
                    Vector3 globalPos_ = globalPos;
                    Vector3 velocityScale = boneAttribute[i].useIndividualVelocityScale ? boneAttribute[i].velocityScale : globalVelocityScale;
                    globalPos_.x *= velocityScale.x;
                    globalPos_.y *= velocityScale.y;
                    globalPos_.z *= velocityScale.z;

                    Vector3 pos = softBones[i].bonePos - globalPos_ + globalPos;
                    
                    Gizmos.color = softBones[i].contactColliderCount == 0 ? Color.red : Color.green;
                    Gizmos.DrawWireSphere(
                        pos,
                        radiusScale * (softBones[i].attribute.useIndividualRadius ? softBones[i].attribute.radius : radius)
                        );

                    Vector3 rotAxis = boneAttribute[i].rotationLimit ? boneAttribute[i].rotationAxis : rotationLimit ? rotationAxis : Vector3.zero;

                    if (rotAxis != Vector3.zero)
                    {
                        Gizmos.color = Color.yellow;
                        // The axis line extends ten times the radius on each side; the bone's own
                        // radius is used when its useIndividualAttribute is set.
                        Vector3 rotAxisVal = this.transform.TransformDirection(rotAxis.normalized) * (boneAttribute[i].useIndividualAttribute ? boneAttribute[i].radius : radius) * 10;
                        Gizmos.DrawLine(pos - rotAxisVal, pos + rotAxisVal);
                    }

                }
                else
                {
                    drawChildGizmo(boneTransform[i], boneRadius, boneAttribute[i]);
                }
            }
        }

        /// <summary>
        /// Draws the setup-time sphere at the mean child position, gray when frozen and red
        /// otherwise, with a fixed 0.1 axis line on each side for unfrozen bones.
        /// </summary>
        private void drawChildGizmo(Transform tf, float radius, BoneAttribute attri)
        {
            if (tf.childCount <= 0)
            {
                return;
            }

            Vector3 pos = Vector3.zero;
            for (int i = 0; i < tf.childCount; i++)
            {
                pos += tf.GetChild(i).position;
            }

            pos /= tf.childCount;

            Gizmos.color = attri.freezed ? Color.gray : Color.red;
            Gizmos.DrawWireSphere(
                    pos,
                    radius
                    );

            if (!attri.freezed)
            {
                Gizmos.color = Color.yellow;

                Vector3 rotAxis = attri.rotationLimit ? attri.rotationAxis : rotationLimit ? rotationAxis : Vector3.zero;

                if (rotAxis != Vector3.zero)
                {
                    Vector3 rotAxisVal = this.transform.TransformDirection(rotAxis.normalized) * 0.1f;
                    Gizmos.DrawLine(pos - rotAxisVal, pos + rotAxisVal);
                }
            }
        }
    }
}
