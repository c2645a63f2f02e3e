using UnityEngine;

namespace PrineRen
{
    /// <summary>
    /// The player's size flip; m_tarFlipLerp is the target of its flip lerp.
    /// </summary>
    public class AutoSize : MonoBehaviour
    {
        public float m_tarFlipLerp;
    }
}
