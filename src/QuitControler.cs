/*
 * Quits the application on every frame the Escape key is held down.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitControler : MonoBehaviour
{
    void Quit()
    {
        Application.Quit();
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            Quit();
        }
    }
}
