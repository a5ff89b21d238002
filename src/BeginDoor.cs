using UnityEngine;

/// <summary>
/// The door the players come out of.
/// </summary>
public class BeginDoor : MonoBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void Appear()
    {
        _animator.SetTrigger("appear");
    }
}
