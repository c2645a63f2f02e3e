/*
 * Drags this object with the mouse: pressing on ropeCollider starts a drag, and each frame the
 * ray's hit on planeCollider moves the object by the change since the last hit. The gizmo draws a
 * line from the main camera to the latest hit.
 */
using UnityEngine;

public class RopeController : MonoBehaviour
{
    public SphereCollider ropeCollider;
    public Collider planeCollider;

    Ray mouseRay;
    bool dragging = false;
    Vector3 pos = Vector3.zero, prevPos = Vector3.zero;

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        mouseRay = ray;

        RaycastHit hit;

        Vector3 localHitPos = Vector3.zero;

        if (Input.GetMouseButton(0))
        {
            if (ropeCollider.Raycast(ray, out hit, 100))
            {
                localHitPos = hit.point - transform.position;

                dragging = true;
            }
        }

        // Releasing clears both samples to zero. That zero marks the start of the next drag.
        if (Input.GetMouseButtonUp(0))
        {
            dragging = false;

            prevPos = Vector3.zero;
            pos = Vector3.zero;
        }

        if (dragging)
        {
            if (planeCollider.Raycast(ray, out hit, 100))
            {
                prevPos = pos;

                pos = hit.point;

                // A zero prevPos marks the first sample of a drag, so the object does not jump;
                // hits at (1,0,2) and then (1.5,0,2) move it 0.5 along x.
                if (prevPos != Vector3.zero)
                {
                    transform.position += pos - prevPos;
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        Gizmos.DrawLine(Camera.main.transform.position, pos);

    }
}
