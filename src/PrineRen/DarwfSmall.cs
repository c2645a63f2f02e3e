using UnityEngine;

namespace PrineRen {
	public class DarwfSmall : MonoBehaviour {
		public GameObject Rot;
		private Vector3 store;

		// Start is called before the first frame update
		void Start() {
			// Captured once, so tilting back below 45 restores the scale the root had when this
			// started.
			store = FistVR.GM.CurrentPlayerRoot.transform.localScale;
		}

		// Update is called once per frame
		void Update() {
			// At exactly 45 degrees neither branch runs, so the previous scale stays.
			if(Rot.transform.localEulerAngles.x > 45) {
				FistVR.GM.CurrentPlayerRoot.transform.localScale = new Vector3(1, 0.6f, 1);
			}
			if(Rot.transform.localEulerAngles.x < 45) {
				FistVR.GM.CurrentPlayerRoot.transform.localScale = store;
			}
		}
	}
}
