// Stand-in for the H3MP multiplayer mod: its manager object, the current player's body and the
// player-body set-up event. The host sets them and calls OnPlayerBodyInit as the mod would.
using FistVR;
using UnityEngine;

namespace H3MP
{
    public delegate void OnPlayerBodyInitDelegate(FVRPlayerBody playerBody);

    public static class GameManager
    {
        public static OnPlayerBodyInitDelegate OnPlayerBodyInit;
        public static H3MP.Scripts.PlayerBody currentPlayerBody;
    }

    public static class Mod
    {
        public static GameObject managerObject;
    }
}

namespace H3MP.Scripts
{
    public class PlayerBody : MonoBehaviour { }
}
