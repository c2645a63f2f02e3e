using UnityEngine;

namespace VelviRix {
    /// <summary>
    /// Fires a kick when both hands move fast and RotKick is tilted enough, at most once every 3
    /// seconds.
    /// </summary>
    public class Kick : MonoBehaviour
    {
        public GameObject RotKick;
        public Animator _AnimateK;
        public Transform _KHandL;
        public Transform _KHandR;
        private Vector3 currentposL;
        private Vector3 currentposR;
        private Vector3 previousposL;
        private Vector3 previousposR;
        public float speedL;
        public float speedR;
        private float timer = 0;
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

            currentposL = _KHandL.localPosition;
            currentposR = _KHandR.localPosition;
            // Speed is distance per second between frames, in local space. The first frame
            // measures from the origin.
            speedL = Vector3.Magnitude(currentposL - previousposL) / Time.deltaTime;
            speedR = Vector3.Magnitude(currentposR - previousposR) / Time.deltaTime;

            previousposL = currentposL;
            previousposR = currentposR;

            timer += Time.deltaTime;

            // The timer keeps counting past 3, so a kick can fire as soon as the conditions hold.
            if (timer >= 3)
            {
                // Euler x lies between 0 and 360, so it is read as a signed angle: a tilt the other
                // way, such as 350, counts as -10 and fails the 45 check.
                if (Mathf.DeltaAngle(0, RotKick.transform.localEulerAngles.x) >= 45 && speedL >= 4f && speedR >= 4f)
                {
                    _AnimateK.SetTrigger("Kick2");
                    timer = 0;
                    Debug.Log("is kicking");
                }
            }
        }
    }
}
