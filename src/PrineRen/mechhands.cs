/*
 * Swaps the player's VR hands to the mech hands while rot is tilted to 45° or more, or while a
 * pilot hand object is found: the palm colliders and pose overrides of both controllers are
 * replaced, and the pilot hands' local pose is copied onto the mech hands. Below 45°, the
 * controllers' original colliders and overrides are put back and the mech hands are reset. The
 * hatch layer switches between 28 and 0 at the same 45° on hatchrot.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
    public class mechhands : MonoBehaviour
    {
        private GameObject pilothL;
        private GameObject pilothR;
        private GameObject handL;
        private GameObject handR;
        public Transform posL;
        public Transform posR;
        private Transform oposL;
        private Transform oposR;
        public GameObject mechhL;
        public GameObject mechhR;
        public GameObject rot;
        private FVRViveHand vhL;
        private FVRViveHand vhR;
        public SphereCollider hcL;
        public SphereCollider hcR;
        private SphereCollider vhcL;
        private SphereCollider vhcR;
        public GameObject hatch;
        public GameObject hatchrot;

        public mechhands()
        {

        }

        public void Start()
        {
            // The controllers are found by object name, and their own palm colliders and pose
            // overrides are cached here, before Update can replace them, so the restore below
            // returns the originals.
            vhL = GameObject.Find("Controller (left)").GetComponent<FVRViveHand>();
            vhR = GameObject.Find("Controller (right)").GetComponent<FVRViveHand>();
            vhcL = vhL.Collider_Palm;
            vhcR = vhR.Collider_Palm; 
            oposL = vhL.PoseOverride;
            oposR = vhR.PoseOverride;

        }

        private void Update()
        {
            if (hatchrot.transform.localEulerAngles.x >= 45f)
            {
                hatch.layer = 28;
            }

            if (hatchrot.transform.localEulerAngles.x < 45f)
            {
                hatch.layer = 0;
            }

            // Looked up by name each frame, so the mech hands follow pilot hands that appear or
            // disappear at runtime.
            pilothL = GameObject.Find("HAND L GUN IDLE Pilot");
            pilothR = GameObject.Find("HAND R GUN IDLE Pilot");

            if (rot.transform.localEulerAngles.x >= 45f|| pilothL != null || pilothR != null)
            {
                vhL.Collider_Palm = hcL;
                vhR.Collider_Palm = hcR;
                vhL.PoseOverride = posL;
                vhR.PoseOverride = posR;

                // The pilot hands' local pose is copied to the mech hands, so both must share a
                // matching parent space. A mech hand whose pilot hand is absent keeps its pose.
                if (pilothL != null)
                {
                    mechhL.transform.localEulerAngles = new Vector3(pilothL.transform.localEulerAngles.x, pilothL.transform.localEulerAngles.y, pilothL.transform.localEulerAngles.z);
                    mechhL.transform.localPosition = new Vector3(pilothL.transform.localPosition.x, pilothL.transform.localPosition.y, pilothL.transform.localPosition.z);
                }
                if (pilothR != null)
                {
                    mechhR.transform.localEulerAngles = new Vector3(pilothR.transform.localEulerAngles.x, pilothR.transform.localEulerAngles.y, pilothR.transform.localEulerAngles.z);
                    mechhR.transform.localPosition = new Vector3(pilothR.transform.localPosition.x, pilothR.transform.localPosition.y, pilothR.transform.localPosition.z);
                }
            }

            // This runs after the block above, so when rot is below 45° but a pilot hand exists,
            // both blocks run in the same frame and the restore here wins.
            if (rot.transform.localEulerAngles.x < 45f)
            {
                vhL.Collider_Palm = vhcL;
                vhR.Collider_Palm = vhcR;
                vhL.PoseOverride = oposL;
                vhR.PoseOverride = oposR;
                mechhL.transform.localEulerAngles = new Vector3(0, 0, 0);
                mechhR.transform.localEulerAngles = new Vector3(0, 0, 0);

                mechhL.transform.localPosition = new Vector3(0, 0, 0);
                mechhR.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
    }
}
