// Stand-in for the RootMotion.FinalIK inverse-kinematics package: a VRIK whose solver keeps the
// two arm targets. No IK is solved.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class VRIK : MonoBehaviour
    {
        public IKSolverVR solver = new IKSolverVR();
    }

    public class IKSolverVR
    {
        public Arm leftArm = new Arm();
        public Arm rightArm = new Arm();

        public class Arm
        {
            public Transform target;
        }
    }
}
