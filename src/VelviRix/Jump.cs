/*
 * Mirrors the foot IK's ground state into the animator. While airborne it sets IsJumping and
 * isJumppin and switches the animator to Normal update mode; once grounded it clears both and
 * switches to AnimatePhysics.
 */
using UnityEngine;

namespace VelviRix
{
    public class Jump : MonoBehaviour
    {
        public Animator animatorjump;
        public FOOTIK footjump;
        public bool isJumppin;

        void Start()
        {
            // Replaces any animator assigned in the inspector with the one on this object.
            animatorjump = GetComponent<Animator>();
        }
        void Update()
        {
            if (!footjump.isOnGround)
            {
                animatorjump.SetBool("IsJumping", true);
                animatorjump.updateMode = AnimatorUpdateMode.Normal;
                isJumppin = true;
            }

            if (footjump.isOnGround)
            {
                animatorjump.SetBool("IsJumping", false);
                animatorjump.updateMode = AnimatorUpdateMode.AnimatePhysics;
                isJumppin = false;
            }
        }
    }
}
