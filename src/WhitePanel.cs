/*
 * Triggers show and hide animations, first raising the panel above its sibling UI.
 */
using UnityEngine;

public class WhitePanel : MonoBehaviour
{
	private Animator _animator;

	private void Awake()
	{
		// Appear and Disappear depend on an Animator on this same object.
		_animator = GetComponent<Animator>();
	}

	public void Appear()
	{
		transform.SetAsLastSibling();
		_animator.SetTrigger("appear");
	}

	public void Disappear()
	{
		transform.SetAsLastSibling();
		_animator.SetTrigger("disappear");
	}
}
