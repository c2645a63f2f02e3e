using UnityEngine;

namespace FenleTia
{
    /// <summary>
    /// The finger-tracking switch of one hand: _handGrap is on while the hand holds or cups
    /// something, and the fingers then follow the grip pose instead of the controller.
    /// </summary>
    public class SynoZo_FingerTracking : MonoBehaviour
    {
        public bool _handGrap;
    }
}
