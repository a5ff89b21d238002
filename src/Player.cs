using System;
using UnityEngine;

/// <summary>
/// One of the level's players. Only the active one takes input, through its BowInput.
/// </summary>
public class Player : MonoBehaviour
{
    public float ActivationJumpDelay = 0.2f;
    public GameManager GameManager;
    public bool IsActive { get; private set; }

    public event Action OnActivated;
    public event Action OnDeactivated;

    private BowInput _bowInput;

    private void Awake()
    {
        _bowInput = GetComponent<BowInput>();
    }

    public void Activate(bool withDelay)
    {
        IsActive = true;
        if (withDelay)
            EnableJumpDelay(ActivationJumpDelay);
        else
            _bowInput.enabled = true;
        OnActivated?.Invoke();
    }

    public void Deactivate()
    {
        IsActive = false;
        _bowInput.enabled = false;
        OnDeactivated?.Invoke();
    }

    /// <summary>
    /// Input is off now and comes back after delay seconds, if the player is still active then.
    /// </summary>
    public void EnableJumpDelay(float delay)
    {
        _bowInput.enabled = false;
        Invoke("_EnableInput", delay);
    }

    private void _EnableInput()
    {
        if (IsActive) _bowInput.enabled = true;
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}
