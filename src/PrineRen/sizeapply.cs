/*
 * Sets the assigned AutoSize's m_tarFlipLerp to 1 once at start; Update does nothing.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class sizeapply : MonoBehaviour
    {
        public AutoSize flipper;

        public sizeapply()
        {

        }

        private void Start()
        {
            flipper.m_tarFlipLerp = 1f;
        }

        private void Update()
        {
        }
    }
}
