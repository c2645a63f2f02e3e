/*
 * Adds frame time to a timer. After more than 5 seconds, the sound object turns on when rot's
 * signed X angle exceeds 45 and kick.speedR is at least 2, and the timer restarts. Any angle below
 * 45 turns the sound off.
 */
using VelviRix;
using UnityEngine;

namespace PrineRen {
    public class RockAndStone : MonoBehaviour {

        public Kick kick;
        public GameObject rot;
        public GameObject sound;

        public float time;
        void Start() {

        }

        // Update is called once per frame
        void Update() {
            time += Time.deltaTime;
            if (time > 5f) {
                if (Mathf.DeltaAngle(0, rot.transform.localEulerAngles.x) > 45 && kick.speedR >= 2f) {
                    sound.SetActive(true);
                    time = 0;
                    return;
                }
            }
            if (Mathf.DeltaAngle(0, rot.transform.localEulerAngles.x) < 45) {
                sound.SetActive(false);
            }
        }
    }
}
