using UnityEngine;

/// <summary>
/// A point the camera shows instead of the active player while it is active.
/// </summary>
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
