/*
 * Each frame, looks up the FVRViveHand on each player hand. While that hand's m_hasInit is true,
 * its matching collider is disabled; otherwise the collider is enabled. A hand without that
 * component leaves its collider untouched.
 */
using FistVR;
using UnityEngine;

namespace PrineRen {
	public class HandColToggle : MonoBehaviour {
		public Collider handcoll;
		public Collider handcolr;
		FVRViveHand handl;
		FVRViveHand handr;
		// Start is called before the first frame update
		void Start() {

		}

		// Update is called once per frame
		void Update() {
			handl = GM.CurrentPlayerBody.LeftHand.gameObject.GetComponent<FVRViveHand>();
			handr = GM.CurrentPlayerBody.RightHand.gameObject.GetComponent<FVRViveHand>();
			if (handl != null) {
				if (handl.m_hasInit) {
					handcoll.enabled = false;
				}
				else {
					handcoll.enabled = true;
				}
			}
			if (handr != null) {
				if (handr.m_hasInit) {
					handcolr.enabled = false;
				}
				else {
					handcolr.enabled = true;
				}
			}
		}
	}
}
