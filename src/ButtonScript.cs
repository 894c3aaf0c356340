/*
 * Logs a fixed console message each time OnClick is called.
 */
using UnityEngine;

public class ButtonScript : MonoBehaviour
{
    public void OnClick()
    {
        Debug.Log("押された!");
    }
}
