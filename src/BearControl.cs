using UnityEngine;

/// <summary>
/// Drags the bear along a plane collider with the mouse and lets it fall with the last drag
/// velocity when released.
/// </summary>
public class BearControl : MonoBehaviour
{
    public CapsuleCollider bearCollider;
    public Collider planeCollider;
    public Collider terrianCollider;

    Vector3 prevPos;

    Vector3 v = Vector3.zero;

    bool dragging = false;

    float g = -5.0f;

	// Use this for initialization
	void Start ()
    {
        prevPos = bearCollider.transform.position;
	}
	
	void FixedUpdate ()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Rigidbody rb = GetComponent<Rigidbody>();

        // Gravity is on only while the mouse is not holding the bear. The bear then keeps drifting
        // by the last per-step drag delta until a collision zeroes it.
        if (rb.useGravity)
        {
            bearCollider.transform.position += v;
        }
        else
        {
            v = Vector3.zero;

            RaycastHit hit;

            if (planeCollider.Raycast(ray, out hit, 100))
            {
                Vector3 pos = hit.point;

                // Clamps the dragged height to at least -0.04 so the bear is not pushed below the
                // plane.
                pos.y = pos.y < -0.04f ? -0.04f : pos.y;

                bearCollider.transform.position = pos;

                // This is a displacement per fixed step, not per second. It is added again each
                // step once the bear is released.
                v = bearCollider.transform.position - prevPos;
            }
        }
        // This runs in both branches, so the next drag delta is always measured from this step's
        // position.
        prevPos = bearCollider.transform.position;
    }

    void Update()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Rigidbody rb = GetComponent<Rigidbody>();

        // A hit on the bear while the button is held starts the drag. FixedUpdate reads the grab
        // through useGravity, not through dragging.
        if (Input.GetMouseButton(0))
        {
            RaycastHit hit;

            if (bearCollider.Raycast(ray, out hit, 100))
            {
                dragging = true;

                rb.useGravity = false;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            dragging = false;

            rb.useGravity = true;
        }
    }

    public void ButtonDown()
    {
        Application.LoadLevel(0);
    }

    public void OnCollisionEnter(Collision other)
    {
        // Any contact cancels the carried drag velocity, so the bear stops coasting on the first
        // touch.
        v = Vector3.zero;
    }

    public void OnCollisionStay(Collision other)
    {
        v = Vector3.zero;
    }
}
