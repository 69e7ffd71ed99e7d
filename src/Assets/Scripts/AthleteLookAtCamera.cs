/*
 * Turns the object to face the camera on the horizontal plane at start, then lets device tilt sway
 * its facing each frame.
 */
using UnityEngine;

public class AthleteLookAtCamera : MonoBehaviour
{
    public Camera Camera;

    Vector3 InitialNormal;
    Vector3 CurrentNormal;

    // Use this for initialization
    void Start()
    {
        Vector3 Position = Vector3.back * 100;
        if (Camera)
        {
            Position = Camera.transform.position;
        }
        else if (Camera.main != null)
        {
            Camera = Camera.main;
            Position = Camera.main.transform.position;
        }

        InitialNormal = Position - transform.position;
        InitialNormal.y = 0;
        InitialNormal.Normalize();

        CurrentNormal = InitialNormal;

        transform.rotation = Quaternion.LookRotation(CurrentNormal);
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 Velocity = Input.acceleration;
        Velocity.y = 0;
        // Adding InitialNormal every frame pulls the facing back toward the camera. The previous
        // CurrentNormal smooths the change, and normalizing keeps the result a unit direction.
        CurrentNormal = Velocity + InitialNormal + CurrentNormal;
        CurrentNormal.Normalize();
        transform.rotation = Quaternion.LookRotation(CurrentNormal);
    }
}
