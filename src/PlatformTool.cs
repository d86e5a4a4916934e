/*
 * Turns its own object off on enable unless the Windows flag is set.
 */
using UnityEngine;

public class PlatformTool : MonoBehaviour
{
    public bool Windows;
    public bool Android;
    public bool iOS;

    void OnEnable()
    {
        if (Windows == false)
        {
            gameObject.SetActive(false);
        }
    }
}
