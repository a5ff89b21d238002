/*
 * Holds an on/off flag; CinemachineManager moves the camera to an active target before any player.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
    public bool IsActive { get; private set; }

    public void Activate()
    {
        IsActive = true;
    }

    public void Deactivate()
    {
        IsActive = false;
    }
}
