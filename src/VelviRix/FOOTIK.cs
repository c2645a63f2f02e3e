using UnityEngine;

namespace VelviRix
{
    /// <summary>
    /// The foot IK's ground state: on the ground while a short ray down from this foot hits a
    /// collider.
    /// </summary>
    public class FOOTIK : MonoBehaviour
    {
        private const float groundRayLength = 0.2f;

        public bool isOnGround;

        void Update()
        {
            isOnGround = Physics.Raycast(transform.position, Vector3.down, groundRayLength);
        }
    }
}
