using UnityEngine;

namespace PrineRen
{
    /// <summary>
    /// The mech's AI; pilotInSeat tells whether the player sits in its cockpit.
    /// </summary>
    public class AutoTitan : MonoBehaviour
    {
        public bool pilotInSeat;
    }
}
