/*
 * A seat the player enters or leaves by interacting with it. The static map records which seat
 * each hand occupies, so entering a new seat first releases the old one. While occupied, Update
 * pins the player's movement rig to SitPos every frame, turns it toward _setPos, and releases the
 * seat if the rig ends up over 25 units away, health reaches zero or below, or the rig falls below
 * the scene's catch height. RemoveHand clears the map entry and resets the rig's rotation if it
 * was turned.
 */
namespace PrineRen
{
    using FistVR;
    using OtherLoader;
    using System.Collections.Generic;
    using UnityEngine;

    class AircraftSeat : FVRInteractiveObject
    {
        public static Dictionary<FVRViveHand, AircraftSeat> currentSeat = new Dictionary<FVRViveHand, AircraftSeat>();
        public FVRViveHand hand;
        public GameObject SitPos;
        public GameObject EjectPos;
        public Transform _setPos;
        FVRMovementManager _playerMovement;
        public bool isplayerrotated = false;
        public override void SimpleInteraction(FVRViveHand hand)
        {
            base.SimpleInteraction(hand);
            // A right-hand interaction is swapped for its other hand, so both hands share the same
            // map key and seat field.
            if (hand.IsThisTheRightHand)
            {
                hand = hand.OtherHand;
            }
            if (this.hand == null)
            {
                // Without releasing the previous seat first, Add would throw on the duplicate key.
                if (currentSeat.ContainsKey(hand))
                {
                    currentSeat[hand].RemoveHand();
                }
                currentSeat.Add(hand, this);

                this.hand = hand;
                hand.MovementManager.TeleportToPoint(SitPos.transform.position, false, SitPos.transform.localEulerAngles);
            }
            else if (hand == this.hand)
            {
                this.RemoveHand();
                if (EjectPos != null)
                {
                    // EjectPos is optional; without it the player is simply left at the seat
                    // position.
                    hand.MovementManager.transform.position = EjectPos.transform.position;
                }

            }
        }
        private void Awake()
        {
            _playerMovement = FindObjectOfType<FVRMovementManager>();

        }
        public void Update()
        {

            if (this.hand != null)
            {
                if (Vector3.Distance(this.hand.MovementManager.transform.position, this.transform.position) > 25)
                {
                    this.RemoveHand();
                    return;
                }

                this.hand.MovementManager.transform.position = this.SitPos.transform.position;
                Vector3 r = this.hand.MovementManager.transform.eulerAngles;

                this.hand.MovementManager.transform.eulerAngles = Vector3.Lerp(this.hand.MovementManager.transform.eulerAngles, r,0.2f*Time.deltaTime);
                PlayerForwardFollowSet();
                isplayerrotated = true;
                if (GM.CurrentPlayerBody.GetPlayerHealth() <= 0)
                {
                    this.RemoveHand();
                    return;
                }
                if (hand.MovementManager.transform.position.y < GM.CurrentSceneSettings.CatchHeight)
                {
                    RemoveHand();
                }
            }
        }
        void PlayerForwardFollowSet()
        {
            // RotateTowards turns at most 5 degrees per call, and it is called once per frame, so
            // the turn speed follows the frame rate.
            _playerMovement.transform.rotation = Quaternion.RotateTowards(_playerMovement.transform.rotation,_setPos.transform.rotation,5f);
        }

        public void RemoveHand()
        {
            if (currentSeat.ContainsKey(this.hand))
            {
                currentSeat.Remove(this.hand);
            }
            this.hand = null;
            // The rig's rotation is only reset if Update has turned it, so leaving before any
            // frame has run keeps the player's heading.
            if (isplayerrotated)
            {
                _playerMovement.transform.eulerAngles = new Vector3(0, 0, 0);
                isplayerrotated = false;
            }
        }
        private void OnDestroy()
        {
            _playerMovement.transform.eulerAngles = new Vector3(0, 0, 0);
        }
    }
}
