/*
 * Drives an avatar from the VR player each frame. Update runs HandFollow for the left hand, then
 * the right, then copies the headset onto head and neck, then feeds the left stick into a
 * locomotion Animator. For a holding hand, HandAnimControll sorts the held object into a grip
 * category from 1 to 9. HandsAnimationControll then sets one matching Animator bool and, when VRIK
 * is set, an arm target from the hand's target array. Both hands share _gameObejctOnHands and the
 * two-hand flag _gripCut. Awake must find the player body before Start looks up its controllers.
 */
using RootMotion.FinalIK;
using FenleTia;
using UnityEngine;

namespace SelnoTra
{
    /// <summary>
    /// Attach to the avatar root, because HeadFollowPlayerBody yaws this object's own transform to
    /// turn the body.
    /// </summary>
    public class HPRold : MonoBehaviour
    {
        [Header("需要跟随VR设备的位置")]
        [Tooltip("(可选)头部的VR头显跟随与旋转位置")]
        public GameObject _head;
        /// <summary>
        /// Head follow runs only when both _head and _neck are set. _head takes the headset
        /// position and _neck its rotation, and _head's flattened forward then sets the body yaw.
        /// </summary>
        public GameObject _neck;
        /// <summary>
        /// _ZuoShouWeiZhi and _YouShouWeiZhi are moved every frame by HandFollow, for the left and
        /// right hand. Depending on the grip, each goes to the controller, to the held object or to
        /// its touch pose.
        /// </summary>
        [Tooltip("双手跟随VR手柄的位置")]
        public Transform _ZuoShouWeiZhi;
        [Tooltip("双手跟随VR手柄的位置")]
        public Transform _YouShouWeiZhi;
        /// <summary>
        /// When set, each arm's target is reassigned every frame from the matching target array.
        /// </summary>
        [Tooltip("(可选)VRIk脚本, 用来替换手部IK跟随位置")]
        public VRIK _VRIKCon;
        /// <summary>
        /// With _VRIKCon set, indices 0 through 9 are read, so each target array needs at least ten
        /// entries.
        /// </summary>
        [Tooltip("(如果VRIK 为空 此处可以不添加)手部IK跟踪位置: 0 = VR手柄跟踪位, 1 = 武器抓握, 2 = 弹匣抓握, 3 = 护木抓握, 4 = 枪栓抓握," +
             "5 = 手枪滑套抓握, 6 = 子弹抓握, 7 = 手雷抓握, 8 = 手枪战术握法, 9 = 机枪机匣盖抓握位置")]
        public Transform[] _leftHandTarget;
        [Tooltip("(如果VRIK 为空 此处可以不添加)手部IK跟踪位置: 0 = VR手柄跟踪位, 1 = 武器抓握, 2 = 弹匣抓握, 3 = 护木抓握, 4 = 枪栓抓握," +
            "5 = 手枪滑套抓握, 6 = 子弹抓握, 7 = 手雷抓握, 8 = 手枪战术握法, 9 = 机枪机匣盖抓握位置")]
        public Transform[] _rightHandTarget;
        /// <summary>
        /// Read only by PlayerAnimC, which Update skips while this is null.
        /// </summary>
        [Header("(可选)移动动画控制器")]
        public Animator playerAnime;
        /// <summary>
        /// A hand whose Animator is null gets no bool writes from HandFollow. Category 8 also
        /// writes to the other hand's Animator.
        /// </summary>
        [Header("(可选)左右手动画控制器")]
        public Animator leftHandAT;
        public Animator rightHandAT;
        [Header("移动动画float过渡条件名称")]
        public string AnimatorControllerName_X;
        public string AnimatorControllerName_Y;
        /// <summary>
        /// Bool parameter names. Each grip category sets one of them true and clears the others it
        /// writes.
        /// </summary>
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
        /// <summary>
        /// _handGrap on each is true while that hand holds something or is in a two-hand hold, and
        /// false once the hand is empty.
        /// </summary>
        [Header("双手手指动画开关控制")]
        public SynoZo_FingerTracking _leftFingerTraking;
        public SynoZo_FingerTracking _ringtFingerTraking;
        private GameObject _player;
        private FistVR.FVRViveHand leftHand;
        private FistVR.FVRViveHand rightHand;
        /// <summary>
        /// HandFollow sets this to the current hand's held object, and HandAnimControll reads it.
        /// It must be assigned for a hand before any category lookup, and the right hand's call
        /// overwrites the left's value.
        /// </summary>
        private FistVR.FVRInteractiveObject _gameObejctOnHands;
        /// <summary>
        /// Per-hand latches passed by ref to HandFollow. Each is set once the grip button is held
        /// on an object with a touch pose, and cleared only when that hand becomes empty.
        /// </summary>
        private bool _leftContinuousGrip = false;
        private bool _rightContinuousGrip = false;
        /// <summary>
        /// _gripCut is a single two-hand flag shared by both hands. _gripCutFrame records the frame
        /// of its last flip and starts at -1, so the very first frame can flip it.
        /// </summary>
        private bool _gripCut = false;
        private int _gripCutFrame = -1;
        /// <summary>
        /// Holds the most recent HandGunFier result.
        /// </summary>
        private bool _fier;
        /// <summary>
        /// Runs before Start, so _player is ready for the controller lookups. With no FVRPlayerBody
        /// in the scene, reading .gameObject from the null result throws.
        /// </summary>
        void Awake()
        {
            _player = FindObjectOfType<FistVR.FVRPlayerBody>().gameObject;
        }

        private void Start()
        {
            // Transform.Find matches by name under the player body, so the controller objects must
            // carry exactly these names.
            leftHand = _player.transform.Find("Controller (left)").GetComponent<FistVR.FVRViveHand>();
            rightHand = _player.transform.Find("Controller (right)").GetComponent<FistVR.FVRViveHand>();
        }

        /// <summary>
        /// Both HandFollow calls run unconditionally, so leftHand, rightHand and both
        /// finger-tracking components must be set.
        /// </summary>
        void Update()
        {
            // The two calls pass the hands in swapped roles, so each hand can check whether the
            // other is empty or holding.
            HandFollow(leftHand, rightHand, _leftFingerTraking, ref _leftContinuousGrip, leftHandAT, rightHandAT, _leftHandTarget, _ZuoShouWeiZhi);
            HandFollow(rightHand, leftHand, _ringtFingerTraking, ref _rightContinuousGrip, rightHandAT, leftHandAT, _rightHandTarget, _YouShouWeiZhi);
            //头部跟随头显
            if(_head !=null && _neck != null)
            {
                HeadFollowPlayerBody();
            }

            //人物动浮动画
            if (playerAnime != null)
            {
                PlayerAnimC();
            }
        }
        //头部跟随头显
        void HeadFollowPlayerBody()
        {
            {
                _head.transform.position = FistVR.GM.CurrentPlayerBody.Head.position;
                // The neck takes the full headset rotation, including pitch and roll, while only
                // _head's position is copied.
                _neck.transform.rotation = FistVR.GM.CurrentPlayerBody.Head.rotation;

                // Pushing either stick 0.01 or more in any direction turns the body.
                if (Mathf.Abs(leftHand.Input.Secondary2AxisInputAxes.x) >= 0.01f || Mathf.Abs(leftHand.Input.Secondary2AxisInputAxes.y) >= 0.01f ||
                    Mathf.Abs(rightHand.Input.Secondary2AxisInputAxes.x) >= 0.01f || Mathf.Abs(rightHand.Input.Secondary2AxisInputAxes.y) >= 0.01f)
                {
                    // Zeroing y keeps the body upright, so only the headset's yaw turns it. For
                    // example, a head pitched 30 degrees down still yields a level forward.
                    Vector3 dir = _head.transform.forward;
                    dir.y = 0;
                    transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
                }
            }
        }
        //手部操作
        void HandFollow(FistVR.FVRViveHand _hands, FistVR.FVRViveHand _otherHand, SynoZo_FingerTracking _fingerT, ref bool _Grip, Animator _handAnimator, Animator _otherHandAnim, Transform[] _handTarget, Transform _handPos)
        {
            //当手部抓握到物体的时候
            if (_hands.CurrentInteractable != null)
            {
                // Read from the held interactable. The touch-pose checks and every category lookup
                // below depend on this field, so it must come first.
                _gameObejctOnHands = _hands.CurrentInteractable.GetComponent<FistVR.FVRInteractiveObject>();
                //手指动画的bool
                _fingerT._handGrap = true;
                //对象表面有用于持握的TOUCH的话,玩家长按侧面扳机切换抓握方式
                if (_gameObejctOnHands.PoseOverride_Touch != null)
                {
                    // Holding the grip button for any time above zero latches _Grip. Nothing in
                    // this branch sets it back, so the switched grip lasts until the hand lets go.
                    if (_hands.m_timeGripButtonHasBeenHeld > 0 && _Grip == false)
                    {
                        _Grip = true;
                    }
                }
                //人物手部动画
                if (_handAnimator != null)
                {
                    HandsAnimationControll(_handAnimator, _otherHandAnim, _handTarget, _hands, _otherHand);
                }
                //存在手持点, 未切换抓握方式
                if (_gameObejctOnHands.PoseOverride_Touch != null && _Grip == false)
                {
                    // Unswitched grip: the hand transform takes the object's touch pose.
                    _handPos.position = _gameObejctOnHands.PoseOverride_Touch.position;
                    _handPos.rotation = _gameObejctOnHands.PoseOverride_Touch.rotation;
                }
                //存在手持点, 已切换抓握方式
                else if (_gameObejctOnHands.PoseOverride_Touch != null && _Grip == true)
                {
                    // Switched grip: the hand transform goes back to the controller pose.
                    _handPos.position = _hands.transform.position;
                    _handPos.rotation = _hands.transform.rotation;
                }
                //护木与机匣盖抓握
                else if (HandAnimControll(_otherHand) == 2 || HandAnimControll(_otherHand) == 9)
                {
                    _handPos.position = _hands.CurrentInteractable.gameObject.transform.position;
                    _handPos.rotation = _hands.CurrentInteractable.gameObject.transform.rotation;
                }
                //其他抓握
                else
                {
                    _handPos.position = _hands.CurrentInteractable.gameObject.transform.position;
                    _handPos.rotation = _hands.transform.rotation;
                }

            }
            //双手对象检测
            else if (_otherHand.CurrentInteractable != null && _hands.CurrentInteractable == null && DoubleHandMasturbating(_otherHand))
            {
                //手指动画的bool
                _fingerT._handGrap = true;
            }
            else
            {
                // An empty hand outside a two-hand hold resets everything to follow the
                // controller.
                _gameObejctOnHands = null;
                //人物手部动画
                if (_handAnimator != null)
                {
                    // Every bool is cleared, including _trigger and _HGCB, so an empty hand
                    // returns to its default pose.
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_mag, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_HGCB, false);
                    //VRIK跟随位置IK
                    if (_VRIKCon != null)
                    {
                        //跟随VR手柄IK的目标
                        if (_hands.transform.name == leftHand.transform.name)
                        {
                            // Index 0 is the controller-following target. The arm is chosen by
                            // comparing transform names with leftHand.
                            _VRIKCon.solver.leftArm.target = _handTarget[0];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handTarget[0];
                        }
                    }
                }
                //手指动画的bool
                _fingerT._handGrap = false;
                // Clearing the latch here makes the next grab start unswitched.
                _Grip = false;
                _handPos.position = _hands.transform.position;
                _handPos.rotation = _hands.transform.rotation;
            }
        }
        /// <summary>
        /// For the held object's category, clears the other bools it writes, sets one true, and
        /// aims the matching VRIK arm at _handFollowPos. Categories 4 to 9 use the same index as
        /// their number; 1 uses index 2, 2 uses 3, and 3 uses 1.
        /// </summary>
        private void HandsAnimationControll(Animator _handAnimator, Animator _otherHandAnim, Transform[] _handFollowPos, FistVR.FVRViveHand _hand, FistVR.FVRViveHand _otherHand)
        {
            // HandAnimControll reads _gameObejctOnHands, not _hand, so HandFollow must already
            // have set it for this hand.
            switch (HandAnimControll(_otherHand))
            {
                //持弹匣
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
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[2];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[2];
                        }
                    }
                    break;
                //持握防滑类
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
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[3];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[3];
                        }
                    }
                    break;
                //持枪
                case 3:
                    _handAnimator.SetBool(_mag, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_gun, true);
                    // The trigger pose follows HandGunFier, which is true from a 0.7 pull.
                    _handAnimator.SetBool(_trigger, HandGunFier(_hand));
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[1];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[1];
                        }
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
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[4];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[4];
                        }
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
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[5];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[5];
                        }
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
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[6];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[6];
                        }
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
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[7];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[7];
                        }
                    }
                    break;
                //HGCB
                case 8:
                    // Two-handed gun hold: the other hand's Animator gets _HGCB with its other
                    // bools cleared, while this hand only has _trigger written. The opposite arm's
                    // VRIK target comes from this hand's array at index 8, so the empty hand is
                    // drawn onto this hand's gun.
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
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[8];
                        }
                        else
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[8];
                        }
                    }
                    break;
                //机枪机匣盖
                case 9:
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_HGCB, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_grenade, false);
                    // The top cover reuses the _mag bool but has its own target index, 9.
                    _handAnimator.SetBool(_mag, true);
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[9];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[9];
                        }
                    }
                    break;
                //以枪支格式持握类
                default:
                    _handAnimator.SetBool(_gun, false);
                    _handAnimator.SetBool(_trigger, false);
                    _handAnimator.SetBool(_grenade, false);
                    _handAnimator.SetBool(_bolt, false);
                    _handAnimator.SetBool(_grab, false);
                    _handAnimator.SetBool(_slide, false);
                    _handAnimator.SetBool(_ammo, false);
                    _handAnimator.SetBool(_gun, true);
                    if (_VRIKCon != null)
                    {
                        if (_hand.transform.name == leftHand.transform.name)
                        {
                            _VRIKCon.solver.leftArm.target = _handFollowPos[1];
                        }
                        else
                        {
                            _VRIKCon.solver.rightArm.target = _handFollowPos[1];
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Starts at 1 and runs every check in order, so a later match overwrites an earlier one.
        /// Only the firearm test uses IsAssignableFrom and matches subclasses; every other test
        /// compares the exact runtime type. For example, a FVRFireArmMagazine gives 1, and a
        /// FVRFireArm subclass gives 3, or 8 when the two-hand flag is on and _otherHand is empty.
        /// </summary>
        private int HandAnimControll(FistVR.FVRViveHand _otherHand)
        {
            //笔形物类
            int _anim = 1;
            //枪械类
            if(typeof(FistVR.FVRFireArm).IsAssignableFrom(_gameObejctOnHands.GetType()))
            {
                _anim = 3;
            }
            // The && chain short-circuits, so from here DoubleHandMasturbating, and any flip of
            // _gripCut, runs only for firearms.
            if (typeof(FistVR.FVRFireArm).IsAssignableFrom(_gameObejctOnHands.GetType()) && DoubleHandMasturbating(_otherHand) && _otherHand.CurrentInteractable == null)
            {
                _anim = 8;
            }
            //弹匣类
            if (typeof(FistVR.FVRFireArmMagazine) == _gameObejctOnHands.GetType())
            {
                _anim = 1;
            }

            //枪栓类
            if (typeof(FistVR.ClosedBoltHandle) == _gameObejctOnHands.GetType() ||
                typeof(FistVR.ClosedBolt) == _gameObejctOnHands.GetType() ||
                typeof(FistVR.BoltActionRifle_Handle) == _gameObejctOnHands.GetType() ||
                typeof(FistVR.OpenBoltChargingHandle) == _gameObejctOnHands.GetType() ||
                typeof(FistVR.OpenBoltReceiverBolt) == _gameObejctOnHands.GetType())
            {
                // Any of the five bolt or charging-handle types gives 4.
                _anim = 4;
            }
            //护木类
            if (typeof(FistVR.FVRAlternateGrip) == _gameObejctOnHands.GetType() || typeof(FistVR.TubeFedShotgunHandle) == _gameObejctOnHands.GetType())
            {
                _anim = 2;
            }
            //子弹类
            if (typeof(FistVR.FVRFireArmRound) == _gameObejctOnHands.GetType())
            {
                _anim = 6;
            }
            //手枪套筒类
            if (typeof(FistVR.HandgunSlide) == _gameObejctOnHands.GetType())
            {
                _anim = 5;
            }
            //手雷类
            if (typeof(FistVR.PinnedGrenade) == _gameObejctOnHands.GetType() || typeof(FistVR.FVRCappedGrenade) == _gameObejctOnHands.GetType())
            {
                _anim = 7;
            }
            //机枪机匣盖抓握
            if (typeof(FistVR.FVRFireArmTopCover) == _gameObejctOnHands.GetType())
            {
                _anim = 9;
            }
            //通用类
            return _anim;
        }
        //手枪开火动画
        private bool HandGunFier(FistVR.FVRViveHand _hand)
        {
            // For example, a pull of 0.7 returns true and 0.69 returns false.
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
        //双握枪支
        private bool DoubleHandMasturbating(FistVR.FVRViveHand _otherHand)
        {
            //手靠近后判断距离, 距离低于15厘米时切换
            // Hysteresis: the mode flips on the other hand's trigger press only within 0.15 with
            // that hand empty, and resets only beyond 0.22. Between the two, for example at 0.18,
            // it holds.
            if(HandsDistance() <= 0.15f && _otherHand.CurrentInteractable == null)
            {
                // Flips once per frame that sees TriggerDown, though it is called more than once.
                if(_otherHand.Input.TriggerDown == true && _gripCutFrame != Time.frameCount)
                {
                    _gripCut = !_gripCut;
                    _gripCutFrame = Time.frameCount;
                }
            }
            // A distance above 0.22 always clears the flag, whichever hand was passed in.
            if(HandsDistance() > 0.22f)
            {
                _gripCut = false;
            }
            return _gripCut;
        }
        //计算双手的距离
        private float HandsDistance()
        {
            // The distance is measured between the movement manager's hand positions, not leftHand
            // and rightHand.
            return Vector3.Distance(FistVR.GM.CurrentMovementManager.LeftHand.position, FistVR.GM.CurrentMovementManager.RightHand.position);
        }
        //人物浮动画控制
        private void PlayerAnimC()
        {
            // Only the left stick drives locomotion, and its raw axis values are passed straight
            // through.
            playerAnime.SetFloat(AnimatorControllerName_X, leftHand.Input.Secondary2AxisInputAxes.x);
            playerAnime.SetFloat(AnimatorControllerName_Y, leftHand.Input.Secondary2AxisInputAxes.y);
        }
    }
}
