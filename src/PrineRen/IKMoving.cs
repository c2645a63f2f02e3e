/*
 * Moves two objects from animator parameters. While the animator's IsMoving bool is true, LR is
 * offset along local z by D_Y times smooth, LR2 is offset along local x by D_X times smooth2, and
 * LR2 is narrowed. Otherwise both objects return to their local origin and LR2 returns to full
 * scale.
 */
using UnityEngine;

namespace PrineRen {
    public class IKMoving : MonoBehaviour
    {
        public Animator _MovementIK;
        public GameObject LR;
        public GameObject LR2;

        public float smooth = 0.28f;
        public float smooth2 = 0.3f;
        void Start()
        {
        }
        void Update()
        {
            if (_MovementIK.GetBool("IsMoving"))
            {
                // D_Y 1 with smooth 0.28 puts LR 0.28 forward; D_X 1 with smooth2 0.3 puts LR2 0.3
                // sideways. LR2 is narrowed to 0.3 width while moving.
                LR.transform.localPosition = new Vector3(0, 0, _MovementIK.GetFloat("D_Y") * smooth);
                LR2.transform.localPosition = new Vector3(_MovementIK.GetFloat("D_X") * smooth2, 0, 0);
                LR2.transform.localScale = new Vector3(0.3f, 1f, 1f);
            }
            else if (!_MovementIK.GetBool("IsMoving"))
            {
                LR.transform.localPosition = new Vector3(0, 0, 0);
                LR2.transform.localPosition = new Vector3(0, 0, 0);
                LR2.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }
}
