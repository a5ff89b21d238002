/*
 * Turns 2D collision enter and exit into events: OnSticked gets the first contact's normal, and
 * OnUnsticked fires when the contact ends.
 */
using System;
using UnityEngine;

public class StickingBehaviour : MonoBehaviour
{
    public event Action<Vector2> OnSticked;
    public event Action OnUnsticked;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        OnSticked?.Invoke(collision.contacts[0].normal);
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        OnUnsticked?.Invoke();
    }
}
