/*
 * Each LateUpdate, copies the main camera's rotation onto the object so it faces the same way the
 * camera does.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    private Camera gameCamera;
    private float initialRotation;

    void Start()
    {
        initialRotation = transform.rotation.z;
        gameCamera = Camera.main;
    }

    void LateUpdate()
    {
        transform.rotation = gameCamera.transform.rotation;
        // The z component of the starting quaternion scales this turn: 0 adds no turn, and 1 adds
        // 180 degrees.
        transform.Rotate(Vector3.up * initialRotation * 180f);
    }

    void SavedUpdate()
    {
        transform.LookAt(transform.position - Camera.main.transform.position, -Vector3.up);
    }
}
