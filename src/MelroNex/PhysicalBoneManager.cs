/*
 * Each LateUpdate first refreshes every registered global collider that is alive and active, then
 * turns elapsed frame time into a whole number of fixed solver steps of 1/solveRate seconds. When
 * at least one step is due, one combined force is built from the constant force, a random share of
 * randomForce and, if enabled, the summed wind of every active wind zone, and each active root
 * bone solves that many steps against the global colliders. On frames with no due step, roots get
 * a light update with the fraction of a step accumulated so far.
 */
namespace MelroNex {
    using UnityEngine;
    using System.Collections.Generic;

    public class PhysicalBoneManager : MonoBehaviour {
        public List<PhysicalBone> boneRoots = new List<PhysicalBone>();             //起始骨骼
        public List<PhysicalBoneCollider> globalColliders = new List<PhysicalBoneCollider>();   //全局碰撞体
        public int solveRate = 60;                                                  //主角骨骼的解算频率
        public Vector3 force = Vector3.zero;                                //整体受到的力
        public Vector3 randomForce = Vector3.zero;                          //整体受到的随机力
        public bool receiveWind = true;                                     //是否受风力影响
        public float windZoneScale = 1f;                                    //风力影响的大小

        private float time = 0f;
        private float dt;
        public RangeAttribute attibute;




        private void Start() {
            time = 0f;
        }


        private void LateUpdate() {

            // A solveRate of 0 makes dt infinite, so no full step ever runs and the fraction
            // passed to DoSimpleUpdate stays 0.
            dt = 1.0f / solveRate;

            for (int i = 0; i < globalColliders.Count; i++) {
                PhysicalBoneCollider collider = globalColliders[i];
                // Unity's object truth test also skips entries whose collider has been destroyed
                // but is still in the list.
                if (collider && collider.isActiveAndEnabled) {
                    collider.DoUpdate();
                }
            }
            time += Time.deltaTime;
            int solveTime = 0;
            // Time is accumulated and spent in whole steps. At 60 Hz a 40 ms frame runs 2 steps
            // and carries about 6.7 ms over to the next frame.
            while (time >= dt) {
                solveTime++;
                time -= dt;
            }


            if (solveTime > 0) {
                // One random fraction scales the whole vector, so the random part keeps
                // randomForce's direction and only varies in strength; it is drawn once per frame
                // and shared by every root and step.
                Vector3 force = this.force + Vector3.Lerp(Vector3.zero, randomForce, Random.Range(0.0f, 1.0f));
                if (receiveWind) {
                    force += getWindZoneForce() * windZoneScale;
                }
                for (int i = 0; i < boneRoots.Count; i++) {
                    PhysicalBone root = boneRoots[i];
                    if (root != null && root.isActiveAndEnabled) {
                        root.DoUpdate(force, globalColliders, solveTime, transform.position, dt);
                    }
                }
            } else {
                for (int i = 0; i < boneRoots.Count; i++) {
                    PhysicalBone root = boneRoots[i];
                    if (root != null && root.isActiveAndEnabled) {
                        // After the loop above, time is below dt, so this ratio lies in [0, 1): 10
                        // ms left over at 60 Hz gives about 0.6.
                        root.DoSimpleUpdate(transform.position, time / dt);
                    }
                }
            }
        }

        public void addBoneRoot(PhysicalBone bone) {
            boneRoots.Add(bone);
        }

        public void removeBoneRoot(PhysicalBone bone) {
            boneRoots.Remove(bone);
        }

        public void addGlobalCollider(PhysicalBoneCollider collider) {
            globalColliders.Add(collider);
        }

        public void removeGlobalCollider(PhysicalBoneCollider collider) {
            globalColliders.Remove(collider);
        }

        Vector3 getWindZoneForce() {
            // The scene is searched for wind zones on each frame that solves; the enabled check
            // then drops inactive components.
            PhysicalBoneWindZone[] windZones = FindObjectsOfType<PhysicalBoneWindZone>();
            if (windZones.Length == 0) return Vector3.zero;
            else {
                Vector3 force = Vector3.zero;
                for (int i = 0; i < windZones.Length; i++) {
                    PhysicalBoneWindZone windZone = windZones[i];
                    if (windZone.isActiveAndEnabled) {
                        force += windZone.getWindForce(transform);
                    }
                }
                return force;
            }
        }

    }
}
