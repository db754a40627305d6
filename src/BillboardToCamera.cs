/*
 * Turns this object each frame so its forward axis points away from the camera, rotating only
 * around the vertical axis.
 */
using UnityEngine;

public class BillboardToCamera : MonoBehaviour
{
    public Camera targetCamera;

    void Start()
    {
        if (targetCamera == null)
        {
            targetCamera = Camera.main;
        }
    }

    void LateUpdate()
    {
        if (targetCamera == null)
        {
            return;
        }

        Vector3 dir = transform.position - targetCamera.transform.position;
        dir.y = 0f;

        // Below about 0.1 horizontal units the direction is unreliable, so the previous rotation
        // is kept.
        if (dir.sqrMagnitude > 0.01f)
        {
            transform.rotation = Quaternion.LookRotation(dir);
        }
    }
}
