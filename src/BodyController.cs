/*
 * Drives a character from input each frame: the Jump button and keys 1 and 2 set Animator
 * parameters, Q and E spin windObj, and the movement axes turn the character toward the stick
 * direction and move it forward. windObj is shifted by the same step, so it keeps its offset from
 * the character.
 */
using UnityEngine;

public class BodyController : MonoBehaviour
{
    public Transform windObj;
    public float MoveSpeed = 5.0f;
    Animator animator;
    Vector3 velocity;
    Rigidbody rig;

    // Use this for initialization
    void Start ()
    {
        animator = GetComponent<Animator>();
        rig = GetComponent<Rigidbody>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (animator == null) return;

        if (Input.GetButton("Jump"))
        {
            animator.SetBool("Jump", true);
        }
        else
        {
            animator.SetBool("Jump", false);
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            animator.SetInteger("Action", 1);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            animator.SetInteger("Action", 2);
        }

        if (Input.GetKey(KeyCode.Q))
        {
            windObj.Rotate(Vector3.up, 1.0f);
        }

        if (Input.GetKey(KeyCode.E))
        {
            windObj.Rotate(Vector3.up, -1.0f);
        }

        // Once layer 0 of the animator is in a state tagged spActions, Action is set back to 0, so
        // one press of 1 or 2 plays one action rather than repeating it.
        if (animator.GetCurrentAnimatorStateInfo(0).IsTag("spActions"))
        {
            animator.SetInteger("Action", 0);
        }

        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");
        float speed = Mathf.Sqrt(h * h + v * v);

        if (speed > 1.0f)
        {
            speed = 1.0f;
        }

        animator.SetFloat("Speed", speed);
        if (speed > 0.1f)
        {
            rig.useGravity = true;

            velocity = new Vector3(0, 0, speed);

            // The heading comes from the axes: h=1, v=0 gives Atan(+infinity) = 90°; h=1, v=-1
            // gives -45°, and the v<0 branch turns that into -225°, the same heading as 135°.
            float theta = Mathf.Atan(h / v);
            
            theta *= Mathf.Rad2Deg;

            if (v < 0)
            {
                theta -= 180;
            }

            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0, theta, 0)), Time.deltaTime * 10.0f);
            velocity = transform.TransformDirection(velocity);
            velocity *= MoveSpeed * Time.deltaTime;
            transform.position += velocity;
            windObj.position += velocity;
        }
    }

    public void ButtonDown()
    {
        Application.LoadLevel(0);
    }
}
