/*
 * A collectible key: when a Player's collider enters its trigger, it plays "collect" and reports
 * its Index to that player's GameManager. Other colliders are ignored.
 */
using UnityEngine;

public class Key : MonoBehaviour
{
    public int Index;

    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void ReleaseKey()
    {
        _animator.SetTrigger("release");
    }

    public void CollectImmediate()
    {
        _animator.SetTrigger("collectImmediate");
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Player player = other.GetComponent<Player>();
        if (player == null)
            return;

        _animator.SetTrigger("collect");
        player.GameManager.TakeKey(Index);
    }
}
