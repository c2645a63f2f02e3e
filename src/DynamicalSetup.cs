/*
 * Builds a hair simulation on the first Update: it adds a PhysicalBoneManager, turns the
 * HairTest-tagged object into a PhysicalBone root, freezes its hairPlait_L bone, and registers a
 * sphere collider and a wind zone. Because manager is assigned first, the setup runs only once.
 */
using UnityEngine;


using MelroNex;

public class DynamicalSetup : MonoBehaviour
{
    private PhysicalBoneManager manager;

    PhysicalBone hairRoot;
    BoneAttribute attribute;

    GameObject sphere;

    SphereCollider sphereCollider;

    GameObject wind;

    PhysicalBoneCollider spherePhyCollider;

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
        if (manager == null)
        {
            manager = gameObject.AddComponent<PhysicalBoneManager>();

            hairRoot = GameObject.FindGameObjectWithTag("HairTest").AddComponent<PhysicalBone>();

            // Initialize must run before the attribute lookups below, which only find bones that
            // setup has already recorded.
            hairRoot.Initialize();

            manager.addBoneRoot(hairRoot);

            hairRoot.stiffness = 10.0f;
            hairRoot.airFriction = 14.0f;
            hairRoot.radius = 0.04f;

            attribute = hairRoot.getBoneAttribute("hairPlait_L");

            if (attribute == null)
            {
                attribute = new BoneAttribute();
            }

            attribute.freezed = true;

            // If no bone has that name, this returns false and the new attribute stays unattached.
            hairRoot.setBoneAttribute("hairPlait_L", attribute);

            sphere = GameObject.FindGameObjectWithTag("Sphere");

            sphereCollider = sphere.AddComponent<SphereCollider>();

            sphereCollider.radius = 0.5f;

            spherePhyCollider = sphere.AddComponent<PhysicalBoneCollider>();

            manager.addGlobalCollider(spherePhyCollider);

            wind = GameObject.FindGameObjectWithTag("Wind");

            wind.AddComponent<PhysicalBoneWindZone>();
        }
    }
}
