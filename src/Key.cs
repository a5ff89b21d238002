using UnityEngine;

/// <summary>
/// A key of the level. A player that touches it takes it; Index is set in the scene.
/// </summary>
public class Key : MonoBehaviour
{
    public int Index;

    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Puts a key found in a failed attempt back in its place.
    /// </summary>
    public void ReleaseKey()
    {
        _animator.SetTrigger("release");
    }

    /// <summary>
    /// Hides a key found before, without the pickup animation.
    /// </summary>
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
