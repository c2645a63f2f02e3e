/*
 * Simulates one bone of a chain as a tip point that follows its transform under stiffness,
 * gravity, external force, air drag and damping, then rotates the transform so its bone axis aims
 * at that tip. DoUpdate runs the sub-stepped integration. Each sub-step keeps the tip at a fixed
 * distance from the anchor, limits its swing angle, and pushes it out of sphere, capsule, box and
 * terrain colliders and out of other bones. The last collider that pushed the tip feeds a friction
 * pass on the next sub-step. simpleUpdate only re-aims the bone at the stored tip, while
 * preSmoothUpdate and smoothUpdate re-aim it at a point blended between the tip before the last
 * DoUpdate and the current tip.
 */
using UnityEngine;

namespace MelroNex
{
    /// <summary>
    /// Tip positions (bonePos, tmpBPos, prevBPos, prevBPos2, pBPos) live in a simulation frame:
    /// world position minus globalPosition plus GP, where GP is globalPosition scaled per axis by
    /// globalVelocityScale. With globalPosition (10,0,0) and scale (0.5,1,1), GP is (5,0,0) and
    /// every point is shifted by (-5,0,0), so only half of that global movement reaches the
    /// simulation. Collider tests shift points back to world space and then back again.
    /// </summary>
    public class PhysicalBoneBase
    {
        public GameObject gameObject;
        public Transform transform;
        /// <summary>
        /// Fixed at construction; every length constraint rescales the tip onto a sphere of this
        /// radius around the anchor, so a tip created at the transform's own position gives zero
        /// and pins the tip to the anchor.
        /// </summary>
        protected float bLength;

        /// <summary>
        /// Anchor in the simulation frame at the end of the last DoUpdate; the next call
        /// interpolates its sub-step anchors from here to the new anchor.
        /// </summary>
        public Vector3 prevPosition;
        protected Quaternion prevRotation;
        protected Quaternion tRot;

        /// <summary>
        /// Tip position one sub-step back; bonePos minus this is the Verlet displacement carried
        /// into the next sub-step.
        /// </summary>
        protected Vector3 tmpBPos;
        /// <summary>
        /// Tip at the start of the latest DoUpdate, used by preSmoothUpdate as the start of the
        /// smoothing blend.
        /// </summary>
        public Vector3 prevBPos;
        /// <summary>
        /// Blend start written by preSmoothUpdate and the constructor, read by smoothUpdate.
        /// </summary>
        public Vector3 prevBPos2;
        /// <summary>
        /// Scratch candidate for the tip; each update writes it before reading it.
        /// </summary>
        protected Vector3 pBPos = Vector3.zero;
        public Vector3 bonePos;
        /// <summary>
        /// oriPos decides which bone pairs skip self-collision, and oriVec is the reference axis of
        /// the swing-angle limit in DoUpdate.
        /// </summary>
        public readonly Vector3 oriPos;
        public readonly Vector3 oriVec;

        /// <summary>
        /// Caches energeDecay raised to deep, keyed by prevEnergeDecay. Both start at zero, so
        /// while energeDecay is zero the cache is never filled and energeValue keeps its default of
        /// zero.
        /// </summary>
        protected float energeValue;
        protected float prevEnergeDecay;

        /// <summary>
        /// deep is the exponent of the damping factor; id orders self-collision so a bone only
        /// tests bones with a smaller id.
        /// </summary>
        public readonly int deep;
        public readonly int id;
        /// <summary>
        /// Rest local pose; updates restore it before aiming so the aim rotation does not build up
        /// from frame to frame.
        /// </summary>
        protected Quaternion oriRotation;
        protected Vector3 oriPosition;

        /// <summary>
        /// Last collider that pushed the tip. The friction pass reads it, and DoUpdate clears it
        /// once a test with 1.1 times the radius no longer moves the tip.
        /// </summary>
        private PhysicalBoneCollider contactCollider;
        /// <summary>
        /// Contacts found during the most recent sub-step; reset at the start of each collision
        /// pass.
        /// </summary>
        public int contactColliderCount = 0;


        /// <summary>
        /// Per-bone overrides of mass, stiffness, air friction and radius, read by this bone's
        /// DoUpdate and by other bones' self-collision.
        /// </summary>
        public BoneAttribute attribute;


        /// <summary>
        /// Every tip-history field starts at bonePos, so the first DoUpdate sees zero displacement
        /// and zero velocity.
        /// </summary>
        public PhysicalBoneBase(Transform transform, BoneAttribute attribute, Vector3 bonePos, int boneDeep, int boneID)
        {
            this.transform = transform;
            gameObject = transform.gameObject;
            this.attribute = attribute;
            this.bonePos = bonePos;
            tmpBPos = bonePos;
            prevBPos = bonePos;
            prevBPos2 = bonePos;
            pBPos = bonePos;
            oriPos = bonePos;
            oriVec = bonePos - transform.position;
            prevPosition = transform.position;

            bLength = Vector3.Distance(transform.position, bonePos);

            oriRotation = transform.localRotation;
            oriPosition = transform.localPosition;
            deep = boneDeep;
            id = boneID;
        }
        /// <summary>
        /// Re-aims the bone at a tip blended from prevBPos2 to bonePos without changing bonePos. dt
        /// acts as a blend fraction that Vector3.Lerp clamps to 0..1, so 0.25 places the tip a
        /// quarter of the way along before the scaled fixMotion is added.
        /// </summary>
        public void smoothUpdate(Vector3 rotAxis, float maxAngle, Vector3 boneAxis, Vector3 globalPosition, Vector3 globalVelocityScale, Vector3 fixMotion, float dt)
        {
            Vector3 GP = globalPosition;
            GP.x *= globalVelocityScale.x;
            GP.y *= globalVelocityScale.y;
            GP.z *= globalVelocityScale.z;
            fixMotion.x *= globalVelocityScale.x;
            fixMotion.y *= globalVelocityScale.y;
            fixMotion.z *= globalVelocityScale.z;

            Vector3 tPos = transform.position - globalPosition + GP;

            // Restoring the rest local rotation first makes the aim rotation relative to the
            // parent rather than stacked on last frame's result.
            transform.localRotation = Quaternion.identity * oriRotation;

            pBPos = Vector3.Lerp(prevBPos2, bonePos, dt) + fixMotion;
            // A straight-line blend between two points on the bLength sphere falls inside it, so
            // the tip is pushed back out to bLength from the anchor.
            pBPos = (pBPos - tPos).normalized * bLength + tPos;
            // A zero rotAxis turns this off; otherwise the tip is dropped onto the plane through
            // the anchor with rotAxis as its normal, so the bone swings only within that plane.
            if (rotAxis != Vector3.zero)
            {
                Plane plane = new Plane(rotAxis, tPos);
                pBPos -= plane.normal * plane.GetDistanceToPoint(pBPos);
            }
            // Rotation taking the bone axis, as currently oriented in world space, onto the
            // anchor-to-tip direction.
            Quaternion fromToRotation = Quaternion.FromToRotation(transform.TransformDirection(boneAxis), pBPos - tPos);
            // A limit of 180 or more disables the clamp. Otherwise the rotation is pulled toward
            // identity by maxAngle/totalAngle: 60 degrees against a 45 degree limit gives a
            // fraction of 0.75. Quaternion.Lerp normalizes the blend, so the result is near
            // maxAngle but not exactly at it.
            if (maxAngle < 180f)
            {
                float totalAngle = Quaternion.Angle(Quaternion.identity, fromToRotation);
                if (totalAngle > maxAngle)
                {
                    fromToRotation = Quaternion.Lerp(Quaternion.identity, fromToRotation, maxAngle / totalAngle);
                }
            }

            // Pre-multiplying applies the aim in world space on top of the restored rest rotation.
            transform.rotation = fromToRotation * transform.rotation;
        }
        /// <summary>
        /// Aims the bone at the stored bonePos without integrating. Unlike smoothUpdate, the plane
        /// projection writes back into bonePos, so the flattened tip persists into later steps.
        /// </summary>
        public void simpleUpdate(Vector3 rotAxis, float maxAngle, Vector3 boneAxis, Vector3 globalPosition, Vector3 globalVelocityScale)
        {
            Vector3 GP = globalPosition;
            GP.x *= globalVelocityScale.x;
            GP.y *= globalVelocityScale.y;
            GP.z *= globalVelocityScale.z;

            Vector3 tPos = transform.position - globalPosition + GP;

            transform.localRotation = Quaternion.identity * oriRotation;

            if (rotAxis != Vector3.zero)
            {
                Plane plane = new Plane(rotAxis, tPos);
                bonePos -= plane.normal * plane.GetDistanceToPoint(bonePos);
            }
            Quaternion fromToRotation = Quaternion.FromToRotation(transform.TransformDirection(boneAxis), bonePos - tPos);
            if (maxAngle < 180f)
            {
                float totalAngle = Quaternion.Angle(Quaternion.identity, fromToRotation);
                if (totalAngle > maxAngle)
                {
                    fromToRotation = Quaternion.Lerp(Quaternion.identity, fromToRotation, maxAngle / totalAngle);
                }
            }

            transform.rotation = fromToRotation * transform.rotation;
        }
        /// <summary>
        /// One physics step. The tip is integrated loop times, each sub-step followed by friction,
        /// angle, collision and self-collision corrections. The transform is then aimed at the
        /// result without the rotation clamp used by smoothUpdate and simpleUpdate. globalColliders
        /// may be null but localColliders is iterated without a check. gravity acts along negative
        /// Y and force is added as a constant acceleration.
        /// </summary>
        public void DoUpdate(float gravity, float energeDecay, float mass, float stiffness, float airFriction, float gRadius, float radiusScale,
            Vector3 rotAxis, float maxAngle, Vector3 boneAxis, Vector3 force, Vector3 globalVelocityScale, bool selfCollision, PhysicalBoneBase[] bone,
            bool useFriction, System.Collections.Generic.List<PhysicalBoneCollider> globalColliders, System.Collections.Generic.List<PhysicalBoneCollider> localColliders, float loop,
            Vector3 globalPosition,
            Vector3 rootPosition, float dt)
        {
            float currentRadius = gRadius;

            Vector3 GP = globalPosition;
            GP.x *= globalVelocityScale.x;
            GP.y *= globalVelocityScale.y;
            GP.z *= globalVelocityScale.z;
            Vector3 tPos = transform.position - globalPosition + GP;

            // Records the tip before this step so preSmoothUpdate can blend from it.
            prevBPos = bonePos;

            // Overrides replace the shared arguments for this call only; the chosen radius is then
            // scaled by radiusScale.
            if (attribute.useIndividualAttribute)
            {
                mass = attribute.mass;
                stiffness = attribute.stiffness;
                airFriction = attribute.airFriction;
            }


            if (attribute.useIndividualRadius)
            {
                currentRadius = attribute.radius;
            }

            currentRadius *= radiusScale;

            // loop is a float: 2.5 gives three sub-steps with anchor fractions 0.4, 0.8 and 1.2.
            // Vector3.Lerp clamps the last to 1, so the final sub-step uses the new anchor. A loop
            // of zero or less skips integration and only re-aims the bone.
            for (int i = 0; i < loop; i++)
            {
                // Restoring the rest rotation makes SA the rest orientation, so the stiffness pull
                // points along the rest bone axis each sub-step.
                transform.localRotation = Quaternion.identity * oriRotation;

                // Spreading the anchor's motion across sub-steps keeps large anchor jumps from
                // being applied at once.
                Vector3 IP = Vector3.Lerp(prevPosition, tPos, (i + 1) / loop);
                Quaternion SA = transform.rotation;

                float dtSq = dt * dt;

                Vector3 pullV = bonePos - tmpBPos;
                // velocity is the one implied by pullV. It is only used to scale air friction, and
                // dt must be non-zero.
                Vector3 velocity = pullV / dt;

                // Stiffness acts as a constant acceleration along the rest-oriented bone axis, and
                // air friction opposes the velocity.
                Vector3 pullF = SA * (boneAxis * stiffness);
                pullF += -velocity * airFriction;


                // Recomputed only when energeDecay changes. With 0.9 and deep 2 the factor is
                // 0.81, so deeper bones keep less of their previous displacement.
                if (energeDecay != prevEnergeDecay)
                {
                    energeValue = Mathf.Pow(energeDecay, deep);
                    prevEnergeDecay = energeDecay;
                }

                pullV *= energeValue;

                pullF += new Vector3(0.0f, -gravity, 0.0f);
                pullF += force;

                pBPos = bonePos;
                // Verlet step: current tip plus damped last displacement plus acceleration times
                // dt squared. mass does not enter here; only the friction pass uses it.
                pBPos += pullV + pullF * dtSq;
                // Length constraint around this sub-step's anchor.
                pBPos = (pBPos - IP).normalized * bLength + IP;

                // Friction uses the collider found on an earlier sub-step. The normal part of the
                // motion is kept and the tangential part is scaled by 1 minus friction over
                // tangential pull; 3 against 4 keeps 25 percent. Vector3.Lerp clamps, so friction
                // at least as large as the tangential pull stops sliding.
                if (useFriction && contactCollider != null)
                {
                    Vector3 friction = getColliderFriction(bonePos + globalPosition - GP, mass, pullF, pullV.magnitude, contactCollider);
                    if (friction != Vector3.zero)
                    {
                        Vector3 normal = getColliderNormal(bonePos + globalPosition - GP, contactCollider);
                        // The division by normal.magnitude is undone by the multiplication after
                        // it, so this is pullF minus Dot(pullF, normal) times normal: the
                        // tangential part when the normal has unit length.
                        Vector3 pullNormalF = pullF - Vector3.Dot(pullF, normal) / normal.magnitude * normal.magnitude * normal;
                        Vector3 motion = pBPos - bonePos;
                        Vector3 motionToNormal = Vector3.Dot(motion, normal) / (normal.magnitude * normal.magnitude) * normal;
                        pBPos = bonePos + Vector3.Lerp(Vector3.zero, motion - motionToNormal, 1 - friction.magnitude / pullNormalF.magnitude) + motionToNormal;
                        pBPos = (pBPos - IP).normalized * bLength + IP;
                    }
                }

                // The swing limit is measured against oriVec, the anchor-to-tip vector captured at
                // construction.
                if (maxAngle < 180f)
                {
                    Vector3 tV = pBPos - IP;
                    float totalAngle = Quaternion.Angle(Quaternion.identity, Quaternion.FromToRotation(oriVec, tV));
                    if (totalAngle > maxAngle)
                    {
                        // toA is the tip's component along oriVec and cV a sideways offset of
                        // length |toA| times tan(maxAngle). With a 30 degree limit cV is about
                        // 0.577 |toA|, which puts IP + toA + cV on the 30 degree cone; the length
                        // constraint below restores bLength.
                        Vector3 tAxis = pBPos - IP;
                        Vector3 toA = (Vector3.Dot(tAxis, oriVec) / Vector3.Dot(oriVec, oriVec)) * oriVec;
                        Vector3 cV = (pBPos - (toA + IP)).normalized * (toA.magnitude * Mathf.Tan(Mathf.Deg2Rad * maxAngle));
                        pBPos = cV + (toA + IP);

                        // Beyond 90 degrees toA points backward along oriVec. Below a 90 degree
                        // limit, flipping toA puts the point on the forward cone. Above 90, tan is
                        // negative and cV points away from the tip's side, so flipping cV brings
                        // the angle back to maxAngle.
                        if (totalAngle > 90f)
                        {
                            if (maxAngle < 90f)
                            {
                                pBPos += -2 * toA;
                            }
                            else
                            {
                                pBPos += -2 * cV;
                            }
                        }
                        else if (maxAngle > 90f)
                        {
                            pBPos += -2 * cV;
                            pBPos += -2 * toA;
                        }

                        pBPos = (pBPos - IP).normalized * bLength + IP;
                    }
                }

                // Colliders run in order, global then local, each starting from the previous
                // result, so a later collider can undo an earlier push.
                contactColliderCount = 0;
                if (globalColliders != null)
                {
                    for (int cnum = 0; cnum < globalColliders.Count; cnum++)
                    {
                        // Colliders work in world space, so the candidate, the previous tip and
                        // the anchor are shifted out of the simulation frame and the result is
                        // shifted back.
                        pBPos = DoCollision(pBPos + globalPosition - GP, bonePos + globalPosition - GP, IP + globalPosition - GP, rootPosition, currentRadius, globalColliders[cnum]) - globalPosition + GP;
                    }
                }
                for (int cnum = 0; cnum < localColliders.Count; cnum++)
                {
                    pBPos = DoCollision(pBPos + globalPosition - GP, bonePos + globalPosition - GP, IP + globalPosition - GP, rootPosition, currentRadius, localColliders[cnum]) - globalPosition + GP;
                }


                // Bones whose rest tips already lay within the combined radii never repel, so only
                // bones that started apart collide. bonePos of other bones is in the same frame,
                // so no shift is needed.
                if (selfCollision)
                {
                    for (int j = 0; j < bone.Length; j++)
                    {
                        if (bone[j] != null && bone[j].id < id)
                        {
                            float boneRadius = (bone[j].attribute.useIndividualRadius ? bone[j].attribute.radius : gRadius) * radiusScale;
                            if (Vector3.Distance(oriPos, bone[j].oriPos) >= currentRadius + boneRadius)
                            {
                                pBPos = DoSelfSphereCollision(pBPos, IP, currentRadius, bone[j].bonePos, boneRadius);
                            }
                        }
                    }
                }



                // Releases the friction contact when a test with 1.1 times the radius leaves the
                // tip where it is; Unity's Vector3 == compares approximately, absorbing rounding
                // from the frame shifts. This call can itself record a contact and raise the count
                // when it pushes. With no contact collider it returns its input, so the branch
                // only stores null again.
                if (useFriction)
                {
                    if (pBPos == DoCollision(pBPos + globalPosition - GP, bonePos + globalPosition - GP, IP + globalPosition - GP, rootPosition, currentRadius * 1.1f, contactCollider) - globalPosition + GP)
                    {
                        contactCollider = null;
                    }
                }

                // The order matters: tmpBPos must take the old bonePos before it is overwritten,
                // or pullV would be zero on the next sub-step.
                tmpBPos = bonePos;
                bonePos = pBPos;
            }





            // Flattens bonePos itself, so the next step starts from the constrained tip.
            if (rotAxis != Vector3.zero)
            {
                Plane plane = new Plane(rotAxis, tPos);
                bonePos -= plane.normal * plane.GetDistanceToPoint(bonePos);
            }
            // After at least one sub-step, transform.rotation is the rest rotation restored in the
            // last sub-step, so this aims from rest.
            Quaternion fromToRotation = Quaternion.FromToRotation(transform.TransformDirection(boneAxis), bonePos - tPos);
            transform.rotation = fromToRotation * transform.rotation;


            // Stored for the next call's anchor interpolation.
            prevPosition = tPos;
            prevRotation = transform.rotation;
        }

        /// <summary>
        /// Sets prevBPos2, the blend start for smoothUpdate, to prevBPos plus scaled fixMotion,
        /// flattened onto the rotation plane. It restores the local position and aims the bone at
        /// that point. Unlike the other updates it does not restore the rest rotation first, so the
        /// aim stacks on the current rotation. It has to run after DoUpdate has written prevBPos
        /// and before smoothUpdate reads prevBPos2.
        /// </summary>
        public void preSmoothUpdate(Vector3 rotAxis, float maxAngle, Vector3 boneAxis, Vector3 globalVelocityScale, Vector3 globalPosition, Vector3 fixMotion)
        {
            Vector3 GP = globalPosition;
            GP.x *= globalVelocityScale.x;
            GP.y *= globalVelocityScale.y;
            GP.z *= globalVelocityScale.z;
            fixMotion.x *= globalVelocityScale.x;
            fixMotion.y *= globalVelocityScale.y;
            fixMotion.z *= globalVelocityScale.z;

            Vector3 tPos = transform.position - globalPosition + GP;

            prevBPos2 = prevBPos + fixMotion;
            if (rotAxis != Vector3.zero)
            {
                Plane plane = new Plane(rotAxis, tPos);
                prevBPos2 -= plane.normal * plane.GetDistanceToPoint(prevBPos2);
            }

            transform.localPosition = oriPosition;
            Quaternion fromToRotation = Quaternion.FromToRotation(transform.TransformDirection(boneAxis), prevBPos2 - tPos);
            transform.rotation = fromToRotation * transform.rotation;
        }


        /// <summary>
        /// Outward unit normal of the collider at a world point. A null collider or an unhandled
        /// type gives zero.
        /// </summary>
        private Vector3 getColliderNormal(Vector3 position, PhysicalBoneCollider collider)
        {
            Vector3 normal = Vector3.zero;

            if (collider == null)
            {
                return normal;
            }


            if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Sphere)
            {
                normal = (position - collider.position).normalized;
            }
            else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Capsule)
            {
                // direction spans the whole segment. A point beyond either end takes its normal
                // from that end's center. Otherwise the double cross product strips the axial part
                // of C0, leaving the perpendicular from the axis to the point.
                Vector3 center = collider.position;
                Vector3 direction = (collider.GetCylinderAxisRotation() * Vector3.forward).normalized * collider.length;
                Vector3 C0 = position - (center - direction / 2f);
                Vector3 C1 = position - (center + direction / 2f);

                if (Vector3.Dot(C0, direction) < 0f)
                {
                    normal = (position - center + direction / 2).normalized;
                }
                else if (Vector3.Dot(C1, -direction) < 0f)
                {
                    normal = (position - center - direction / 2).normalized;
                }
                else
                {
                    normal = Vector3.Cross(Vector3.Cross(direction, C0), direction).normalized;
                }
            }
            else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Terrain)
            {
                // The point's x and z become fractions of the terrain size measured from the
                // terrain's origin: a terrain at x 100 with size 200 maps x 150 to 0.25.
                normal = collider.terCollider.terrainData.GetInterpolatedNormal((position.x - collider.terCollider.transform.position.x) / collider.terCollider.terrainData.size.x, (position.z - collider.terCollider.transform.position.z) / collider.terCollider.terrainData.size.z);
            }
            else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Box)
            {
                // Clamping the local point to the box gives the closest box point, and the normal
                // runs from it to the point in world space. A point inside clamps to itself, so
                // the normal is zero.
                Vector3 localPos = collider.transformInverse(position);

                Vector3 pos = Vector3.zero;
                float posA = localPos.x;
                if (posA > collider.halfSize.x) posA = collider.halfSize.x;
                if (posA < -collider.halfSize.x) posA = -collider.halfSize.x;
                pos.x = posA;
                posA = localPos.y;
                if (posA > collider.halfSize.y) posA = collider.halfSize.y;
                if (posA < -collider.halfSize.y) posA = -collider.halfSize.y;
                pos.y = posA;
                posA = localPos.z;
                if (posA > collider.halfSize.z) posA = collider.halfSize.z;
                if (posA < -collider.halfSize.z) posA = -collider.halfSize.z;
                pos.z = posA;

                normal = (collider.transform(localPos) - collider.transform(pos)).normalized;
            }



            return normal;
        }

        /// <summary>
        /// Coulomb-style friction for force mass times accel against the collider's PhysicMaterial.
        /// It returns zero without a material or when the force does not press into the surface.
        /// The normal is found as in getColliderNormal but defaults to up for unhandled types.
        /// </summary>
        private Vector3 getColliderFriction(Vector3 position, float mass, Vector3 accel, float velocity, PhysicalBoneCollider collider)
        {
            Vector3 friction = Vector3.zero;
            Vector3 normal = Vector3.up;
            PhysicMaterial physicMaterial = collider.material;

            if (collider == null)
            {
                return friction;
            }

            Vector3 force = mass * accel;

            if (physicMaterial == null)
            {
                return friction;
            }


            if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Sphere)
            {
                normal = (position - collider.position).normalized;
            }
            else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Capsule)
            {
                Vector3 center = collider.position;
                Vector3 direction = (collider.GetCylinderAxisRotation() * Vector3.forward).normalized * collider.length;
                Vector3 C0 = position - (center - direction / 2f);
                Vector3 C1 = position - (center + direction / 2f);

                if (Vector3.Dot(C0, direction) < 0f)
                {
                    normal = (position - center + direction / 2).normalized;
                }
                else if (Vector3.Dot(C1, -direction) < 0f)
                {
                    normal = (position - center - direction / 2).normalized;
                }
                else
                {
                    normal = Vector3.Cross(Vector3.Cross(direction, C0), direction).normalized;
                }
            }
            else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Terrain)
            {
                normal = collider.terCollider.terrainData.GetInterpolatedNormal((position.x - collider.terCollider.transform.position.x) / collider.terCollider.terrainData.size.x, (position.z - collider.terCollider.transform.position.z) / collider.terCollider.terrainData.size.z);
            }
            else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Box)
            {
                Vector3 localPos = collider.transformInverse(position);

                Vector3 pos = Vector3.zero;
                float posA = localPos.x;
                if (posA > collider.halfSize.x) posA = collider.halfSize.x;
                if (posA < -collider.halfSize.x) posA = -collider.halfSize.x;
                pos.x = posA;
                posA = localPos.y;
                if (posA > collider.halfSize.y) posA = collider.halfSize.y;
                if (posA < -collider.halfSize.y) posA = -collider.halfSize.y;
                pos.y = posA;
                posA = localPos.z;
                if (posA > collider.halfSize.z) posA = collider.halfSize.z;
                if (posA < -collider.halfSize.z) posA = -collider.halfSize.z;
                pos.z = posA;

                normal = (collider.transform(localPos) - collider.transform(pos)).normalized;
            }



            // A force pointing along or away from the outward normal does not press into the
            // surface, so there is no friction.
            if (Vector3.Dot(-normal, force) <= 0f)
            {
                return friction;
            }
            // Splits the force into the part pressing into the surface and the tangential part
            // nForce.
            Vector3 forceToNormal = Vector3.Dot(force, -normal) / (normal.magnitude * normal.magnitude) * -normal;
            Vector3 nForce = force - forceToNormal;

            // velocity is the per-sub-step displacement length, not divided by dt. Static friction
            // is capped so it at most cancels the tangential force: a normal force of 10, a
            // tangential force of 3 and a static coefficient of 0.5 give a cap of 5, so the result
            // is -nForce. Dynamic friction is dynamicFriction times the normal force, whatever the
            // tangential size.
            if (velocity < 0.001f)
            {
                Vector3 staticFriction = physicMaterial.staticFriction * forceToNormal.magnitude * -nForce.normalized;
                friction = staticFriction.magnitude > nForce.magnitude ? -nForce : staticFriction;
            }
            else
            {
                friction = physicMaterial.dynamicFriction * forceToNormal.magnitude * -nForce.normalized;
            }

            return friction;
        }


        /// <summary>
        /// The prevPosition parameter hides the field of the same name; DoUpdate passes the tip
        /// before this sub-step, and only terrain uses it, as motion. A null collider, a null
        /// underlying collider, an out-of-range collider or an unhandled type leaves the position
        /// unchanged.
        /// </summary>
        private Vector3 DoCollision(Vector3 position, Vector3 prevPosition, Vector3 tPosition, Vector3 rootPosition, float radius, PhysicalBoneCollider collider)
        {
            if (collider == null || collider.collider == null)
            {
                return position;
            }

            // Cheap rejection using PERadius as a bounding radius around the collider's position.
            if (Vector3.Distance(position, collider.position) > collider.PERadius + radius)
            {
                return position;
            }

            if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Sphere)
            {
                return DoSphereCollision(position, tPosition, radius, collider);
            }
            else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Capsule)
            {
                return DoCapsuleCollision(position, tPosition, radius, collider);
            }
            else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Box)
            {
                return DoBoxCollision(position, radius, collider);
            }
            else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Terrain)
            {
                return DoTerrainCollision(position, tPosition, radius, position - prevPosition, collider);
            }

            return position;
        }





        /// <summary>
        /// Resolves the tip in the collider's local space. Unlike the sphere and capsule cases, it
        /// ignores the anchor and does not rescale the result to bLength.
        /// </summary>
        protected Vector3 DoBoxCollision(Vector3 pos, float radius, PhysicalBoneCollider collider)
        {
            Vector3 localPos = collider.transformInverse(pos);

            Vector3 posableArea = Vector3.zero;
            float posA = localPos.x;
            if (posA > collider.halfSize.x) posA = collider.halfSize.x;
            if (posA < -collider.halfSize.x) posA = -collider.halfSize.x;
            posableArea.x = posA;
            posA = localPos.y;
            if (posA > collider.halfSize.y) posA = collider.halfSize.y;
            if (posA < -collider.halfSize.y) posA = -collider.halfSize.y;
            posableArea.y = posA;
            posA = localPos.z;
            if (posA > collider.halfSize.z) posA = collider.halfSize.z;
            if (posA < -collider.halfSize.z) posA = -collider.halfSize.z;
            posableArea.z = posA;


            // Squared distance from the tip to the closest box point; larger than radius squared
            // means no contact.
            float sqDist = (posableArea - localPos).sqrMagnitude;
            if (sqDist > radius * radius)
            {
                return pos;
            }

            Vector3 normal = (localPos - posableArea).normalized;
            // Inside the box the clamp changes nothing, so the face with the least penetration is
            // chosen among +x, -x, +y, -y, +z and -z; from here sqDist holds a plain distance.
            // With halfSize (1,1,1), local x 0.8 and radius 0.1, the +x face wins at 0.2 and the
            // tip moves to x 1.1.
            if (posableArea == localPos)
            {
                float[] diffs = new float[]
                {
                    collider.halfSize.x - localPos.x,
                    collider.halfSize.x + localPos.x,
                    collider.halfSize.y - localPos.y,
                    collider.halfSize.y + localPos.y,
                    collider.halfSize.z - localPos.z,
                    collider.halfSize.z + localPos.z
                };
                sqDist = diffs[0];
                int smallIndex = 0;
                for (int i = 1; i < 6; i++)
                {
                    if (diffs[i] < sqDist)
                    {
                        sqDist = diffs[i];
                        smallIndex = i;
                    }
                }
                switch (smallIndex)
                {
                    case 0:
                        posableArea.x = collider.halfSize.x;
                        break;

                    case 1:
                        posableArea.x = -collider.halfSize.x;
                        break;

                    case 2:
                        posableArea.y = collider.halfSize.y;
                        break;

                    case 3:
                        posableArea.y = -collider.halfSize.y;
                        break;

                    case 4:
                        posableArea.z = collider.halfSize.z;
                        break;

                    case 5:
                        posableArea.z = -collider.halfSize.z;
                        break;
                }
                normal = -(localPos - posableArea).normalized;

                localPos += normal * (sqDist + radius);
            }
            else
            {
                // Outside but within radius: push out along the normal by the remaining overlap.
                localPos += normal * (radius - Mathf.Sqrt(sqDist));
            }


            // Records the contact for the friction pass and the count.
            contactCollider = collider;
            contactColliderCount++;
            return collider.transform(localPos);
        }

        /// <summary>
        /// Finds the terrain normal at the point and casts up to 1 plus radius along it, then
        /// against it. A hit in front, or a hit behind nearer than radius, puts the point radius
        /// above the hit along the normal. After a hit the tip is refitted to stay bLength from the
        /// anchor.
        /// </summary>
        protected Vector3 DoTerrainCollision(Vector3 pos, Vector3 tPos, float radius, Vector3 motion, PhysicalBoneCollider collider)
        {
            TerrainCollider terCollider = collider.terCollider;
            bool collide = false;

            RaycastHit hit;
            Vector3 normal = collider.terCollider.terrainData.GetInterpolatedNormal((pos.x - collider.terCollider.transform.position.x) / collider.terCollider.terrainData.size.x, (pos.z - collider.terCollider.transform.position.z) / collider.terCollider.terrainData.size.z);

            if (terCollider.Raycast(new Ray(pos, normal), out hit, 1f + radius))
            {
                pos = hit.point + normal * radius;
                contactCollider = collider;
                contactColliderCount++;
                collide = true;
            }
            else if (terCollider.Raycast(new Ray(pos, -normal), out hit, 1f + radius))
            {
                if (Vector3.Distance(hit.point, pos) < radius)
                {
                    pos = hit.point + normal * radius;
                    contactCollider = collider;
                    contactColliderCount++;
                    collide = true;
                }
            }
            // If the anchor-to-tip vector points out of the surface, or its depth into the surface
            // exceeds bLength, the lifted point is kept. Otherwise the depth is kept and the
            // sideways part gets length sqrt(bLength squared minus depth squared): bLength 1 with
            // depth 0.6 gives 0.8.
            if (collide)
            {
                Vector3 fixedPos = pos - tPos;
                if (Vector3.Dot(-normal, fixedPos) <= 0f)
                {
                    return pos;
                }
                Vector3 forceToNormal = Vector3.Dot(fixedPos, -normal) / (normal.magnitude * normal.magnitude) * -normal;
                if (forceToNormal.magnitude > bLength)
                {
                    return pos;
                }
                Vector3 nForce = fixedPos - forceToNormal;
                if (nForce.magnitude != 0)
                {
                    float sqrt = Mathf.Sqrt(bLength * bLength - forceToNormal.magnitude * forceToNormal.magnitude);
                    nForce = nForce.normalized * sqrt;
                    pos = tPos + forceToNormal + nForce;
                    return pos;
                }
                else
                {
                    // With no sideways part, the sideways part of the tip's motion gives the
                    // direction. If that is zero too, a direction with random components in
                    // 0.1..1, flattened against the normal, is used, so the result varies between
                    // runs.
                    float sqrt = Mathf.Sqrt(bLength * bLength - forceToNormal.magnitude * forceToNormal.magnitude);
                    Vector3 toNormal = Vector3.Dot(motion, -normal) / (normal.magnitude * normal.magnitude) * -normal;
                    nForce = motion - toNormal;
                    if (nForce.magnitude != 0)
                    {
                        nForce = nForce.normalized * sqrt;
                        pos = tPos + forceToNormal + nForce;
                        return pos;
                    }
                    else
                    {
                        nForce = Vector3.zero;
                        nForce.x = Random.Range(0.1f, 1f);
                        nForce.y = Random.Range(0.1f, 1f);
                        nForce.z = Random.Range(0.1f, 1f);
                        toNormal = Vector3.Dot(nForce, -normal) / (normal.magnitude * normal.magnitude) * -normal;
                        nForce -= toNormal;
                        nForce = nForce.normalized * sqrt;
                        pos = tPos + forceToNormal + nForce;
                        return pos;
                    }

                }
            }
            return pos;
        }

        /// <summary>
        /// Pushes the tip along the line between the centers to touching distance, then restores
        /// bLength from the anchor. Coincident centers give a zero normal, so the tip lands on pos2
        /// before the length step.
        /// </summary>
        protected Vector3 DoSelfSphereCollision(Vector3 pos, Vector3 tPos, float radius, Vector3 pos2, float radius2)
        {
            if (Vector3.Distance(pos, pos2) <= radius + radius2)
            {
                Vector3 normal = (pos - pos2).normalized;
                pos = pos2 + normal * (radius + radius2);
                return (pos - tPos).normalized * bLength + tPos;
            }
            return pos;
        }

        protected Vector3 DoSphereCollision(Vector3 pos, Vector3 tPos, float radius, PhysicalBoneCollider collider)
        {
            return DoSphereCollision(pos, tPos, collider.position, radius, collider);
        }
        /// <summary>
        /// Uses collider.radius around an explicit center so capsule end caps can reuse it. A
        /// contact is recorded only when the spheres overlap.
        /// </summary>
        protected Vector3 DoSphereCollision(Vector3 pos, Vector3 tPos, Vector3 center, float radius, PhysicalBoneCollider collider)
        {
            if (Vector3.Distance(pos, center) <= radius + collider.radius)
            {
                Vector3 normal = (pos - center).normalized;
                pos = center + normal * (radius + collider.radius);

                pos = (pos - tPos).normalized * bLength + tPos;

                contactCollider = collider;
                contactColliderCount++;
            }
            return pos;
        }
        /// <summary>
        /// Ends of the segment are handled as spheres at each end. Between them the tip is pushed
        /// out by the overlap along the perpendicular from the axis. A tip exactly on the axis
        /// gives a zero normal, so it is not moved sideways but still counts as a contact.
        /// </summary>
        protected Vector3 DoCapsuleCollision(Vector3 pos, Vector3 tPos, float radius, PhysicalBoneCollider collider)
        {
            Vector3 center = collider.position;
            Vector3 direction = (collider.GetCylinderAxisRotation() * Vector3.forward).normalized * collider.length;
            Vector3 C0 = pos - (center - direction / 2f);
            Vector3 C1 = pos - (center + direction / 2f);

            if (Vector3.Dot(C0, direction) < 0f)
            {
                return DoSphereCollision(pos, tPos, center - direction / 2, radius, collider);
            }

            if (Vector3.Dot(C1, -direction) < 0f)
            {
                return DoSphereCollision(pos, tPos, center + direction / 2, radius, collider);
            }

            Vector3 normal = Vector3.Cross(Vector3.Cross(direction, C0), direction).normalized;
            float distance = Mathf.Abs(Vector3.Dot(normal, C0));
            if (distance <= collider.radius + radius)
            {
                pos += normal * (collider.radius + radius - distance);

                pos = (pos - tPos).normalized * bLength + tPos;

                contactCollider = collider;
                contactColliderCount++;
            }
            return pos;
        }
    }


}
