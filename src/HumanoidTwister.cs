using UnityEngine;

/// <summary>
/// Has no fields and empty Start and Update, so adding it has no effect.
/// </summary>
public class HumanoidTwister : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
