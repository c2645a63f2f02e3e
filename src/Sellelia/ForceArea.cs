/*
 * Pushes anything inside this object's collider along ForceVector's forward axis. OnTriggerStay
 * adds Force to each overlapping rigidbody on every physics step. Each frame, Update also tests
 * the player's position against the same collider and, under smooth locomotion only, launches the
 * player through the movement manager.
 */
using FistVR;
using UnityEngine;

namespace Sellelia;

public class ForceArea : MonoBehaviour
{
    [Tooltip("Blue arrow dictates force direction.")]
    public Transform ForceVector;
    
    private Collider _trigger;

    private Collider Trigger
    {
        get
        {
            // The collider is looked up once on first use and then cached.
            if (_trigger == null)
            {
                _trigger = GetComponent<Collider>();
            }

            return _trigger;
        }
    }

    [Tooltip("Force per physics frame in Newtons. I'm assuming the player weights 75kg for the launch force calculation.")]
    public float Force = 500f;
    private const float PLAYERWEIGHT = 75f;

    public void OnTriggerStay(Collider other)
    {
        if (other.attachedRigidbody != null)
        {
            other.attachedRigidbody.AddForce(ForceVector.forward * Force);
        }
    }

    public void Update()
    {
        CheckPlayer();
    }

    private void CheckPlayer()
    {
        // Takes the head's horizontal position and the body's height.
        Vector3 p = new Vector3(GM.CurrentPlayerBody.Head.transform.position.x,GM.CurrentPlayerBody.transform.position.y,GM.CurrentPlayerBody.Head.transform.position.z);
        if (GM.CurrentMovementManager.IsSmoothLoco() && IsInsideCollider(Trigger, p))
        {
            BlastPlayer();
        }
    }
    
    private bool IsInsideCollider(Collider c, Vector3 point)
    {
        // Unity's ClosestPoint returns the query point itself when that point lies inside the
        // collider.
        return c.ClosestPoint(point) == point;
    }

    private void BlastPlayer()
    {
        // Scaling by frame time spreads the push over one second, whatever the frame rate. For
        // example, at 90 fps, 0.0111 × 500 / 75 ≈ 0.074 per frame.
        float impulse = Time.deltaTime * Force / PLAYERWEIGHT;
        GM.CurrentMovementManager.Blast(ForceVector.forward, impulse, false);
    }
}
