using UnityEngine;

public class Attach : MonoBehaviour
{
    public Transform ropeEnd;
    public Transform bear;
    public Vector3 offset;
	
	// Update is called once per frame
	void LateUpdate ()
    {
        // This runs in LateUpdate so it uses the rope end after this frame's movement.
        bear.position = ropeEnd.position + offset;
    }
}
