using UnityEngine;

public class Demo02Camera : MonoBehaviour
{
    public Transform follow;

    public float followHeight = 1.3f;
    public float distanceAway = 5;
    public float distanceUp = 2;
    public float smooth = 1;
    public Vector3 cameraRot;
    Vector3 cameraPitch;

    Vector3 targetPosition;

    Vector3 followPosition;

    Vector3 forward;

    // Rotation speed
    Quaternion rotSpeed;

    float rotateSpeed = 2.0f;
    public bool Inverse = false;

    float[] distanseArray = { 0.8f, 0.6f, 0.4f, 0.2f };

    // Use this for initialization
    void Start ()
    {
        cameraPitch = Vector3.zero;

        cameraRot = Vector3.zero;

        forward = Vector3.forward;

        followPosition = Vector3.zero;

        // This caps the frame rate at 10 for the whole application, not only for this camera.
        Application.targetFrameRate = 10;
    }

    void LateUpdate()
    {
        // Camera height
        followPosition.y = followHeight;

        // Difference between the image height and distance camera head
        targetPosition = follow.position + Vector3.up * distanceUp + ((Inverse ? 1 : -1) * forward) * distanceAway;

        // Posttarget Position Vector lerp conversion
        transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * smooth);

        // Always look at player
        transform.LookAt(follow.position + followPosition);
    }

}
