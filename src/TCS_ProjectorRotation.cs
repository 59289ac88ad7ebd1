/*
 * Each frame, points the object straight down while copying only its root's yaw.
 */
using UnityEngine;

public class TCS_ProjectorRotation : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        transform.eulerAngles = new Vector3(90, transform.root.eulerAngles.y, 0);
    }
}
