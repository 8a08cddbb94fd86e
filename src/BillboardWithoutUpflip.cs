/*
 * Matches the main camera's rotation each LateUpdate like a billboard, but keeps the x angle the
 * object had at Start.
 */
using UnityEngine;

public class BillboardWithoutUpflip : MonoBehaviour
{
    private Camera gameCamera;
    private float initialRotation;
    private float initialXRotation;

    void Start()
    {
        initialRotation = transform.rotation.z;
        initialXRotation = transform.eulerAngles.x;
        gameCamera = Camera.main;
    }

    void LateUpdate()
    {
        transform.rotation = gameCamera.transform.rotation;
        transform.Rotate(Vector3.up * initialRotation * 180f);
        // Restoring the saved x angle stops the camera's pitch from tipping the object, while yaw
        // and roll still follow the camera.
        transform.eulerAngles = new Vector3(initialXRotation, transform.eulerAngles.y, transform.eulerAngles.z);
    }

    void SavedUpdate()
    {
        transform.LookAt(transform.position - Camera.main.transform.position, -Vector3.up);
    }
}
