/*
 * Each frame, turns exactly one of the four objects to 90 degrees on X and sets the other three
 * back to zero, chosen by Raiser's local height. The tests use exact float equality. A height such
 * as 1.5 matches no branch, so all four objects keep whatever rotation the last matching frame
 * gave them.
 */
using UnityEngine;

namespace PrineRen {
	public class Fourpositiontoggle : MonoBehaviour {
		// Start is called before the first frame update
		void Start() {

		}

		// Update is called once per frame
		void Update() {
			if (Raiser.transform.localPosition.y == 0) {
				obj0.transform.localEulerAngles = new Vector3(90, 0, 0);
				obj1.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj2.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj3.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
			else if (Raiser.transform.localPosition.y == 1) {
				obj0.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj1.transform.localEulerAngles = new Vector3(90, 0, 0);
				obj2.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj3.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
			else if (Raiser.transform.localPosition.y == 2) {
				obj0.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj1.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj2.transform.localEulerAngles = new Vector3(90, 0, 0);
				obj3.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
			else if (Raiser.transform.localPosition.y == 3) {
				obj0.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj1.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj2.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj3.transform.localEulerAngles = new Vector3(90, 0, 0);
			}
			else if (Raiser.transform.localPosition.y == 4) {
				// Height 4 gives the same pose as height 0, so the fifth step wraps back to obj0.
				obj0.transform.localEulerAngles = new Vector3(90, 0, 0);
				obj1.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj2.transform.localEulerAngles = new Vector3(0, 0, 0);
				obj3.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
		}
		/// <summary>
		/// Only Raiser's local y is read; obj0 to obj3 only have their local rotation written.
		/// </summary>
		public GameObject Raiser;
		public GameObject obj0;
		public GameObject obj1;
		public GameObject obj2;
		public GameObject obj3;
	}
}
