/*
 * Applies heat to anything that stays inside this trigger. On each physics step while a collider
 * remains inside, it sends a damage event with the configured thermal, blunt and energetic amounts
 * to the object's damageable component, and it passes a scaled heat amount to the object's
 * ignitable component.
 */
using UnityEngine;
using FistVR;

namespace Sellelia
{
    public class HeatDamageArea : MonoBehaviour
    {

        [Tooltip("Thermal Damage per frame. A Flipzo lighter does 50 damage every tick.")]
        public float ThermalDamage = 50;
        public float BluntDam = 0;
        public float EnergDamage = 0;


        public void OnTriggerStay(Collider other)
        {
            // Each lookup tries the collider first and then its rigidbody, so a child collider of
            // a damageable or ignitable object still counts.
            IFVRDamageable damageable = other.GetComponent<IFVRDamageable>();
            if (damageable == null && other.attachedRigidbody != null)
            {
                damageable = other.attachedRigidbody.GetComponent<IFVRDamageable>();
            }
            if (damageable != null)
            {
                // The point and directions use the rigidbody's centre of mass, or the collider's
                // position when it has no rigidbody.
                Vector3 centre = other.attachedRigidbody != null ? other.transform.TransformPoint(other.attachedRigidbody.centerOfMass) : other.transform.position;
                // hitNormal points from this area toward the target, and strikeDir points the
                // opposite way.
                damageable.Damage(new Damage
                {
                    Class = Damage.DamageClass.Explosive,
                    Dam_Thermal = ThermalDamage,
                    Dam_Blunt = BluntDam,
                    Dam_TotalEnergetic = EnergDamage,
                    point = centre,
                    hitNormal = (centre - transform.position).normalized,
                    strikeDir = (transform.position - centre).normalized
                });
            }
            // Ignition runs whether or not a damageable was found.
            FVRIgnitable FVRIgnitableComponent = other.GetComponent<FVRIgnitable>();
            if (FVRIgnitableComponent == null && other.attachedRigidbody != null)
            {
                FVRIgnitableComponent = other.attachedRigidbody.GetComponent<FVRIgnitable>();
            }
            if (FVRIgnitableComponent != null) 
            {
                // The heat passed is ThermalDamage / 500, so the default of 50 gives 0.1 per step.
                FXM.Ignite(FVRIgnitableComponent, ThermalDamage/500);
            }
        }
    }
}
