/*
 * Per-bone overrides kept by PhysicalBone, one for each simulated bone and serialized with it.
 * freezed makes the update loops skip the bone, and rotationLimit makes this bone's axis and angle
 * take precedence over the component's.
 */
using System;
using UnityEngine;

namespace MelroNex
{
    [Serializable]
    public class BoneAttribute
    {
        public bool freezed = false;

        public bool useIndividualAttribute = false;

        public bool useIndividualVelocityScale = false;

        public Vector3 velocityScale = Vector3.one;

        public float mass = 1f;

        public float stiffness = 20f;

        public float airFriction = 5f;

        public bool useIndividualRadius = false;

        public float radius = 0.1f;

        public bool rotationLimit = false;

        public Vector3 rotationAxis = Vector3.zero;

        public float maxRotationAngle = 180f;
    }
}
