using UnityEngine;

public class Wheel : MonoBehaviour
{

    public float maxAngle = 30;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        // Reads the shared Horizontal axis rather than a car's own input. When the axis is 0, the
        // last angle is kept.
        if (Input.GetAxis("Horizontal") != 0)
        {

            transform.localRotation = Quaternion.AngleAxis(maxAngle * Input.GetAxis("Horizontal"), Vector3.up);
        }
    }
}
