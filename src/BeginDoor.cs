/*
 * Sets the "appear" trigger on the Animator found on the same object at Awake.
 */
using UnityEngine;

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
