using UnityEngine;

/// <summary>
/// Rotates the camera with the mouse while the left button is held.
/// </summary>
public class FPS_mover : MonoBehaviour
{

    public float x_sensi;
    public float y_sensi;

    public GameObject camera;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        //FPS視点
        if (Input.GetMouseButton(0))//左クリックでmove開始
        {
            cameracon();
        }
    }

    void cameracon()
    {
        // Yaw turns about the world's vertical axis and pitch about the camera's own, so no roll
        // builds up.
        float x = Input.GetAxis("Mouse X");
        float y = Input.GetAxis("Mouse Y");

        x *= x_sensi;
        y *= y_sensi;

        camera.transform.Rotate(0, x, 0, Space.World);
        camera.transform.Rotate(-y, 0, 0);
    }
}
