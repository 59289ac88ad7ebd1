/*
 * Circles the camera around target on its own: each LateUpdate advances the yaw x, eases smoothX
 * and smoothY toward x and y, and places the camera distance units back along that rotation. Pitch
 * y comes from the object's starting rotation and is only clamped.
 */
using UnityEngine;

public class TCS_OrbitCamera : MonoBehaviour 
{

    public Transform target;
    public float x;
    public float y;
    public float smoothX;
    public float smoothY;
    public float distance = 10.0f;
    public float xSpeed = 5.0f;
    public float ySpeed = 120.0f;
    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;

    void Start() {
        var angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;

        // Make the rigid body not change rotation
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;
    }
    void LateUpdate() {
        if (target) {
            // Yaw grows by xSpeed × 0.02 per frame plus 20° per second; at the default 5 and 60
            // fps, that is about 0.43° a frame.
            x += xSpeed * 0.02f + 20 * Time.deltaTime;

            smoothX = Mathf.Lerp(smoothX, x, Time.deltaTime * 5f);
            smoothY = Mathf.Lerp(smoothY, y, Time.deltaTime * 5f);
            y = ClampAngle(y, yMinLimit, yMaxLimit);
            Quaternion rotation = Quaternion.Euler(smoothY, smoothX, 0);
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
            transform.rotation = rotation;
            transform.position = position;
        }
    }

    /// <summary>
    /// Wraps by one turn, then clamps: -370 becomes -10, which lies inside the default -20..80.
    /// </summary>
    static float ClampAngle(float angle, float min, float max) {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
