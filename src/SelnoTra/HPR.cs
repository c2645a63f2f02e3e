/*
 * Drives a player avatar from the VR rig every frame. The hand targets follow the controllers, a
 * touch pose, or whatever each hand holds; the head and neck copy the player's head; and optional
 * animators receive stick axes and hand-pose bools. Update calls HandFollow for the left hand and
 * then for the right, each time passing the other hand. HandFollow stores the held item in a
 * shared field, HandAnimControll classifies that item as a pose from 1 to 9, and
 * HandsAnimationControll turns that pose into animator bools and a VRIK arm target index. A shared
 * two-hand toggle switches firearms to pose 8.
 */
using FenleTia;
using FistVR;
using H3MP;
using H3MP.Scripts;
using RootMotion.FinalIK;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Rendering;

namespace SelnoTra
{
    public class HPR : MonoBehaviour
    {
        [Header("需要跟随VR设备的位置")]
        [Tooltip("(可选)头部的VR头显跟随与旋转位置")]
        public GameObject _head;
        /// <summary>
        /// Receives only the rotation of the player's head, while _head receives only its position.
        /// </summary>
        public GameObject _neck;
        [Tooltip("双手跟随VR手柄的位置")]
        public Transform _ZuoShouWeiZhi;
        [Tooltip("双手跟随VR手柄的位置")]
        public Transform _YouShouWeiZhi;
        [Tooltip("(可选)VRIk脚本, 用来替换手部IK跟随位置")]
        public VRIK _VRIKCon;
        [Tooltip("(如果VRIK 为空 此处可以不添加)手部IK跟踪位置: 0 = VR手柄跟踪位, 1 = 武器抓握, 2 = 弹匣抓握, 3 = 护木抓握, 4 = 枪栓抓握,5 = 手枪滑套抓握, 6 = 子弹抓握, 7 = 手雷抓握, 8 = 手枪战术握法, 9 = 机枪机匣盖抓握位置")]
        public Transform[] _leftHandTarget;
        [Tooltip("(如果VRIK 为空 此处可以不添加)手部IK跟踪位置: 0 = VR手柄跟踪位, 1 = 武器抓握, 2 = 弹匣抓握, 3 = 护木抓握, 4 = 枪栓抓握,5 = 手枪滑套抓握, 6 = 子弹抓握, 7 = 手雷抓握, 8 = 手枪战术握法, 9 = 机枪机匣盖抓握位置")]
        public Transform[] _rightHandTarget;

        [Header("(可选)移动动画控制器")]
        public Animator playerAnime;

        [Header("(可选)左右手动画控制器")]
        public Animator leftHandAT;
        public Animator rightHandAT;
        [Header("移动动画float过渡条件名称")]
        public string AnimatorControllerName_X;
        public string AnimatorControllerName_Y;

        [Header("(如果左右手动画控制器为空 此处可以为空)动画bool过渡条件名称")]
        public string _gun;
        public string _mag;
        public string _grab;
        public string _bolt;
        public string _slide;
        public string _ammo;
        public string _trigger;
        public string _grenade;
        public string _HGCB;

        [Header("双手手指动画开关控制")]
        public SynoZo_FingerTracking _leftFingerTraking;
        public SynoZo_FingerTracking _ringtFingerTraking;

        // H3MP 
        public PlayerBody _h3mpbody;
        /// <summary>
        /// Player object found in Awake; Start looks up the controllers as its children.
        /// </summary>
        private GameObject _player;

        private FVRViveHand leftHand;
        private FVRViveHand rightHand;
        /// <summary>
        /// Shared by both hands. It holds the item of whichever hand HandFollow processed last, and
        /// HandAnimControll reads it within the same call.
        /// </summary>
        private FVRInteractiveObject _gameObejctOnHands;
        private bool _fier;
        /// <summary>
        /// Per-hand grip latches, passed by ref into HandFollow. A latch is set once grip is held
        /// on a touch-pose item and cleared when the hand empties.
        /// </summary>
        private bool _leftContinuousGrip = false;
        private bool _rightContinuousGrip = false;
        /// <summary>
        /// Two-hand toggle shared by both hands. _gripCutFrame starts at -1 so that a press on
        /// frame 0 can still flip it.
        /// </summary>
        private bool _gripCut = false;
        private int _gripCutFrame = -1;

        private void Awake()
        {
            // Awake needs an FVRPlayerBody in the scene; Start searches that body's object for the
            // controller children.
            _player = FindObjectOfType<FVRPlayerBody>().gameObject;
        }
        // Start is called before the first frame update
        void Start()
        {
            // The handler is subscribed before the checks below, so even the Destroy(this) path
            // reaches OnDestroy, which removes it again.
            GameManager.OnPlayerBodyInit += OnPlayerBodyInit;
            // Hands are taken from the player's controller children when Mod.managerObject is
            // null, or when the current H3MP body is the one in _h3mpbody. In any other case this
            // component removes itself and the avatar is not driven.
            if (Mod.managerObject == null)
            {
                leftHand = _player.transform.Find("Controller (left)").GetComponent<FVRViveHand>();
                rightHand = _player.transform.Find("Controller (right)").GetComponent<FVRViveHand>();
            }
            else if (GameManager.currentPlayerBody == _h3mpbody)
            {
                leftHand = _player.transform.Find("Controller (left)").GetComponent<FVRViveHand>();
                rightHand = _player.transform.Find("Controller (right)").GetComponent<FVRViveHand>();
            }
            else
            {
                Destroy(this);
            }
        }
        public void OnPlayerBodyInit(FVRPlayerBody playerBody)
        {
            // Replaces both hands with those of the newly initialised body; Update starts driving
            // the avatar once leftHand is non-null.
            leftHand = playerBody.LeftHand.GetComponent<FVRViveHand>();
            rightHand = playerBody.RightHand.GetComponent<FVRViveHand>();
        }
        // Update is called once per frame
        void Update()
        {
            // The left-hand null check stands for both hands, since Start and OnPlayerBodyInit
            // always set them together. The left hand is processed before the right, so the second
            // call overwrites the shared held-item field.
            if (leftHand != null)
            {
                HandFollow(leftHand, rightHand, _leftFingerTraking, ref _leftContinuousGrip, leftHandAT, rightHandAT, _leftHandTarget, _ZuoShouWeiZhi);
                HandFollow(rightHand, leftHand, _ringtFingerTraking, ref _rightContinuousGrip, rightHandAT, leftHandAT, _rightHandTarget, _YouShouWeiZhi);
                if (_head != null && _neck != null)
                {
                    HeadFollowPlayerBody();
                }
                if (playerAnime != null)
                {
                    PlayerAnimC();
                }
            }
        }

        void HeadFollowPlayerBody()
        {
            _head.transform.position = GM.CurrentPlayerBody.Head.position;
            _neck.transform.rotation = GM.CurrentPlayerBody.Head.rotation;
            // A stick value of 0.01 or more either way on either axis counts.
            if (Mathf.Abs(leftHand.Input.Secondary2AxisInputAxes.x) >= 0.01f || Mathf.Abs(leftHand.Input.Secondary2AxisInputAxes.y) >= 0.01f 
                || Mathf.Abs(rightHand.Input.Secondary2AxisInputAxes.x) >= 0.01f || Mathf.Abs(rightHand.Input.Secondary2AxisInputAxes.y) >= 0.01f)
            {
                // Zeroing y limits the turn to yaw. For example, looking down and to the right
                // still turns the body right but never tilts it. The body turns only while a stick
                // is moved, so when the player stands still the head can look around without the
                // avatar rotating.
                var forward = _head.transform.forward;
                forward.y = 0;
                transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
            }
        }

        /// <summary>
        /// Positions one hand's target and drives its animator and VRIK arm. It is called once per
        /// hand each frame, with the other hand as _otherHand and with this hand's finger tracking,
        /// grip latch, animators, target array and hand transform. There are three cases: this hand
        /// holds something; this hand is empty while the other hand holds something and the
        /// two-hand toggle is on; or neither, which resets everything for this hand.
        /// </summary>
        void HandFollow(FVRViveHand _hands, FVRViveHand _otherHand, SynoZo_FingerTracking _fingerT, ref bool _Grip, Animator _handAnimator, Animator _otherHandAnim, Transform [] _handTarget, Transform _handPos)
        {
            if (_hands.CurrentInteractable != null)
            {
                // Written to the shared field that HandAnimControll reads, so it must be set
                // before the animation and pose branches below. It holds this hand's item only
                // until the next HandFollow call.
                _gameObejctOnHands = _hands.CurrentInteractable.GetComponent<FVRInteractiveObject>();
                _fingerT._handGrap = true;
                // The grip latch is set only on items with a touch pose once grip has been held. It
                // stays set until the hand is empty.
                if (_gameObejctOnHands.PoseOverride_Touch != null && _hands.m_timeGripButtonHasBeenHeld > 0 && !_Grip)
                {
                    _Grip = true;
                }
                // 动画控制器存在时执行
                if (_handAnimator != null)
                {
                    HandsAnimationControll(_handAnimator, _otherHandAnim, _handTarget, _hands, _otherHand);
                }
                // 执行握持
                if (_gameObejctOnHands.PoseOverride_Touch != null && !_Grip)
                {
                    // Before the latch is set, an item with a touch pose snaps the hand target to
                    // that pose. Once grip has been held, the latch moves the target back to the
                    // controller for as long as the item stays in the hand.
                    _handPos.position = _gameObejctOnHands.PoseOverride_Touch.position;
                    _handPos.rotation = _gameObejctOnHands.PoseOverride_Touch.rotation;
                }
                else 
                {
                    if (_gameObejctOnHands.PoseOverride_Touch != null && _Grip)
                    {
                        _handPos.position = _hands.transform.position;
                        _handPos.rotation = _hands.transform.rotation;
                    }
                    else if (HandAnimControll(_otherHand) == 2 || HandAnimControll(_otherHand) == 9)
                    {
                        // HandAnimControll classifies this hand's own item, and its argument only
                        // feeds the two-hand check. A result of 2 or 9 therefore means this hand
                        // holds an alternate grip, a tube shotgun handle or a top cover. Those
                        // take the item's full position and rotation, while any other item keeps
                        // the controller's rotation at the item's position.
                        _handPos.position = _hands.CurrentInteractable.gameObject.transform.position;
                        _handPos.rotation = _hands.CurrentInteractable.gameObject.transform.rotation;
                    }
                    else
                    {
                        _handPos.position = _hands.CurrentInteractable.gameObject.transform.position;
                        _handPos.rotation = _hands.transform.rotation;
                    }
                }
            }
            else if (_otherHand.CurrentInteractable != null && _hands.CurrentInteractable == null && DoubleHandMasturbating(_otherHand))
            {
                // This branch updates only the finger flag; _handPos, the animator bools and the
                // VRIK target keep whatever the last frame set. Because _otherHand holds something
                // here, DoubleHandMasturbating cannot flip the toggle in this call and can only
                // clear it once the hands are more than 0.22 apart.
                _fingerT._handGrap = true;
            }
            else
            {
                // Clearing the shared field here means HandAnimControll must not run for an empty
                // hand, since it calls GetType on this field.
                _gameObejctOnHands = null;
                if (_handAnimator != null)
                {
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_mag, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_HGCB, false);
                    // Left and right are told apart by transform name, so the two controller
                    // objects need different names. The empty hand's arm goes back to target index
                    // 0. This retargeting sits inside the animator check, so without a hand
                    // animator the VRIK target is not reset.
                    if (_VRIKCon != null && _hands.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handTarget[0];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handTarget[0];
                    }
                }
                _fingerT._handGrap = false;
                // Releasing the item clears the grip latch, so the next pickup of a touch-pose
                // item snaps to its pose again.
                _Grip = false;
                _handPos.position = _hands.transform.position;
                _handPos.rotation = _hands.transform.rotation;
            }
        }

        /// <summary>
        /// Maps the pose of this hand's item to one raised animator bool, lowers the other listed
        /// bools, and picks a VRIK arm target index. Pose 1 uses index 2, pose 2 uses index 3, and
        /// pose 3 uses index 1; poses 4 to 9 use the index equal to their number. With a VRIK set,
        /// each target array needs at least ten entries.
        /// </summary>
        void HandsAnimationControll(Animator _handAnimator, Animator _otherHandAnim, Transform[] _handFollowPos, FVRViveHand _hand, FVRViveHand _otherHand)
        {
            switch (HandAnimControll(_otherHand)) 
            {
                case 1:
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_mag, true);
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[2];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[2];
                    }
                    break;
                case 2:
                    _handAnimator.SetBool(_mag, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_grab, true);
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[3];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[3];
                    }
                    break;
                case 3:
                    _handAnimator.SetBool(_mag, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_gun, true);
                    // A firearm also drives the trigger bool from this hand's trigger, so pulling
                    // it to 0.7 or more shows the firing pose.
                    _handAnimator.SetBool(_trigger, HandGunFier(_hand));
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[1];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[1];
                    }
                    break;
                case 4:
                    _handAnimator.SetBool(_mag, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_bolt, true);
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[4];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[4];
                    }
                    break;
                case 5:
                    _handAnimator.SetBool(_mag, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_slide, true);
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[5];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[5];
                    }
                    break;
                case 6:
                    _handAnimator.SetBool(_mag, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_ammo, true);
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[6];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[6];
                    }
                    break;
                case 7:
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_mag, false);
                    _handAnimator.SetBool(_grenade, true);
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[7];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[7];
                    }
                    break;
                case 8:
                    // Pose 8 is the two-handed firearm hold. The trigger bool stays on this hand,
                    // but HGCB is raised on the other hand's animator and the opposite arm is
                    // retargeted. For example, a left hand holding the gun sends the right arm to
                    // index 8 of the left hand's array. This case needs _otherHandAnim to be
                    // assigned.
                    _otherHandAnim.SetBool(_ammo, false);
                    _handAnimator.SetBool(_trigger, HandGunFier(_hand));
                    _otherHandAnim.SetBool(_trigger, false);
                    _otherHandAnim.SetBool(_grab, false);
                    _otherHandAnim.SetBool(_gun, false);
                    _otherHandAnim.SetBool(_slide, false);
                    _otherHandAnim.SetBool(_bolt, false);
                    _otherHandAnim.SetBool(_mag, false);
                    _otherHandAnim.SetBool(_grenade, false);
                    _otherHandAnim.SetBool(_HGCB, true);
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[8];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[8];
                    }
                    break;
                case 9:
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_mag, true);
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[9];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[9];
                    }
                    break;
                default:
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_gun, true);
                    if (_VRIKCon != null && _hand.transform.name == leftHand.transform.name)
                    {
                        _VRIKCon.solver.leftArm.target = _handFollowPos[1];
                    }
                    else if (_VRIKCon != null)
                    {
                        _VRIKCon.solver.rightArm.target = _handFollowPos[1];
                    }
                    break;
            }
        }

        /// <summary>
        /// Classifies the item in _gameObejctOnHands, not the argument, which only feeds the
        /// two-hand check. The checks run in order and each match overwrites the last, so later
        /// ones win. Only FVRFireArm also matches subclasses; the others need the exact type. For
        /// example, a ClosedBoltHandle gives 4, a firearm with the toggle on and the other hand
        /// empty gives 8, and an unmatched item keeps 1. The field must be non-null.
        /// </summary>
        int HandAnimControll(FVRViveHand _otherHand) 
        {
            int _anim = 1;
            if (typeof(FVRFireArm).IsAssignableFrom(_gameObejctOnHands.GetType()))
            {
                _anim = 3;
            }
            if (typeof(FVRFireArm).IsAssignableFrom(_gameObejctOnHands.GetType()) && DoubleHandMasturbating(_otherHand) && _otherHand.CurrentInteractable == null)
            {
                _anim = 8;
            }
            if (typeof(FVRFireArmMagazine) == _gameObejctOnHands.GetType())
            {
                _anim = 1;
            }
            if (typeof(ClosedBoltHandle) == _gameObejctOnHands.GetType() || typeof(ClosedBolt) == _gameObejctOnHands.GetType() || typeof(BoltActionRifle_Handle) == _gameObejctOnHands.GetType()
                || typeof(OpenBoltChargingHandle) == _gameObejctOnHands.GetType() || typeof(OpenBoltReceiverBolt) == _gameObejctOnHands.GetType())
            {
                _anim = 4;
            }
            if (typeof(FVRAlternateGrip) == _gameObejctOnHands.GetType() || typeof(TubeFedShotgunHandle) == _gameObejctOnHands.GetType())
            {
                _anim = 2;
            }
            if (typeof(FVRFireArmRound) == _gameObejctOnHands.GetType())
            {
                _anim = 6;
            }
            if (typeof(HandgunSlide) == _gameObejctOnHands.GetType())
            {
                _anim = 5;
            }
            if (typeof(PinnedGrenade) == _gameObejctOnHands.GetType() || typeof(FVRCappedGrenade) == _gameObejctOnHands.GetType())
            {
                _anim = 7;
            }
            if (typeof(FVRFireArmTopCover) == _gameObejctOnHands.GetType())
            {
                _anim = 9;
            }
            return _anim;
        }
        /// <summary>
        /// A trigger value of 0.7 or more counts as firing, so 0.65 returns false and 0.7 returns
        /// true. The result is also kept in _fier.
        /// </summary>
        bool HandGunFier(FVRViveHand _hand) 
        {
            if (_hand.Input.TriggerFloat >= 0.7f)
            {
                _fier = true;
            }
            else
            {
                _fier = false;
            }
            return _fier;
        }

        /// <summary>
        /// Returns one toggle shared by both hands. With the hands within 0.15 m, a trigger press
        /// on an empty other hand flips it, and moving the hands more than 0.22 m apart clears it.
        /// Between those distances the state is kept, so at 0.18 m a press does nothing and an
        /// active toggle stays on.
        /// </summary>
        bool DoubleHandMasturbating(FVRViveHand _otherHand) 
        {
            // Called more than once per frame, from both hands and from HandAnimControll, so the
            // frame of the last flip is kept and a TriggerDown frame flips the state only once.
            if (HandsDistance() <= 0.15f && _otherHand.CurrentInteractable == null && _otherHand.Input.TriggerDown && _gripCutFrame != Time.frameCount)
            {
                _gripCut = !_gripCut;
                _gripCutFrame = Time.frameCount;
            }
            if (HandsDistance() > 0.22f)
            {
                _gripCut = false;
            }
            return _gripCut;
        }

        /// <summary>
        /// Measures the movement manager's hand transforms, not the FVRViveHand objects passed to
        /// the other methods.
        /// </summary>
        float HandsDistance() 
        {
            return Vector3.Distance(GM.CurrentMovementManager.LeftHand.position, GM.CurrentMovementManager.RightHand.position);
        }
        void PlayerAnimC()
        {
            // Only the left stick feeds the movement floats, and both axes are passed unscaled.
            playerAnime.SetFloat(AnimatorControllerName_X, leftHand.Input.Secondary2AxisInputAxes.x);
            playerAnime.SetFloat(AnimatorControllerName_Y, leftHand.Input.Secondary2AxisInputAxes.y);
        }

        public void OnDestroy()
        {
            // Pairs with the subscription in Start, so a destroyed avatar is not called by later
            // body-init events.
            GameManager.OnPlayerBodyInit -= OnPlayerBodyInit;
        }
    }
}
