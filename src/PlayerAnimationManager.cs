/*
 * Drives a player's visuals from its physics and sticking state. While flying, the child sprite is
 * turned each physics step to face the velocity; when sticking begins, rotation stops, the sprite
 * is reset upright and the sticking vector goes to animator parameters, and unsticking clears them
 * and resumes rotation. A wave particle effect plays on activation.
 */
using UnityEngine;

public class PlayerAnimationManager : MonoBehaviour
{
    private SpriteRenderer _sprite;
    private Animator _animator;
    private StickingBehaviour _stickingBehaviour;
    private Rigidbody2D _body;
    private Player _player;

    private ParticleSystem _playerActivateWave;
    private ParticleSystem _playerActivateIdle;

    private bool _enableFlyRotation = true;

    private void Awake()
    {
        _player = GetComponent<Player>();
        // The object needs a child named "sprite"; only it rotates, so the root transform and
        // physics body keep their orientation.
        _sprite = transform.Find("sprite").GetComponent<SpriteRenderer>();
        _animator = GetComponent<Animator>();
        _body = GetComponent<Rigidbody2D>();
        _stickingBehaviour = GetComponent<StickingBehaviour>();

        _playerActivateWave = Instantiate(Resources.Load("Effects/Player/Player_activate_wave") as GameObject)
            .GetComponent<ParticleSystem>();
        // Parenting the effect to the player keeps it moving with the player.
        _playerActivateWave.transform.parent = transform;
        _playerActivateWave.transform.position = transform.position;

        _stickingBehaviour.OnSticked += stickingVector =>
        {
            _animator.SetBool("sticked", true);
            _animator.SetFloat("stickPowerX", stickingVector.x);
            _animator.SetFloat("stickPowerY", stickingVector.y);
            _enableFlyRotation = false;
            // The sprite is set upright when sticking begins, since FixedUpdate no longer rotates
            // it.
            _sprite.transform.eulerAngles = Vector3.zero;
        };
        _stickingBehaviour.OnUnsticked += () =>
        {
            _animator.SetBool("sticked", false);
            _animator.SetFloat("stickPowerX", 0);
            _animator.SetFloat("stickPowerY", 0);
            _enableFlyRotation = true;
        };

        _player.OnActivated += () => { _playerActivateWave.Play(); };
        _player.OnDeactivated += () => { };
    }

    private void FixedUpdate()
    {
        if (!_enableFlyRotation)
            return;

        // SignedAngle is measured from the player's up direction to the velocity, counterclockwise
        // positive: with up at (0, 1), moving right at (1, 0) gives -90.
        float angle = Vector2.SignedAngle(transform.up, _body.velocity);
        _sprite.transform.eulerAngles = new Vector3(0, 0, angle);
    }

    private void Update()
    {
    }
}
