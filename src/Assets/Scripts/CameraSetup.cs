/*
 * Sets the orthographic size to half the screen height in 100-pixel units (1080 gives 5.4), then
 * removes this component.
 */
using UnityEngine;

public class CameraSetup : MonoBehaviour
{
    Camera itsCamera;

    void Awake()
    {
        itsCamera = GetComponent<Camera>();
        itsCamera.orthographicSize = Screen.height * 0.005f;
        Destroy(this);
    }
}
