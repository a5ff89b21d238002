/*
 * Plays one-shot sound effects, so several can overlap on one AudioSource. It keeps no instance of
 * its own: Instance is found on GameMusicManager's object each time it is read, so both components
 * must sit on that same object, or Instance is null. Awake keeps the object across scene loads and
 * takes its first AudioSource.
 */
using UnityEngine;

/// <summary>
/// Plays the sound effects on the first AudioSource of the prefab it shares with GameMusicManager.
/// </summary>
public class GameAudioManager : MonoBehaviour
{
    /// <summary>
    /// Clips come from serialized fields, set on the prefab.
    /// </summary>
    [SerializeField] private AudioClip PlayerSwitchSound;
    [SerializeField] private AudioClip MenuAppearSound;
    [SerializeField] private AudioClip LevelSelectionAppearSound;
    [SerializeField] private AudioClip ButtonClick;
    [SerializeField] private AudioClip TimeWrap;
    [SerializeField] private AudioClip Teleport;
    [SerializeField] private AudioClip Positive;
    [SerializeField] private AudioClip Negative;
    [SerializeField] private AudioClip GameRestart;

    private AudioSource _soundSource;

    public static GameAudioManager Instance
    {
        get { return GameMusicManager.Instance.GetComponent<GameAudioManager>(); }
    }

    private void Awake()
    {
        // Music and sounds go on across scene loads.
        DontDestroyOnLoad(gameObject);
        // With no AudioSource on the object, index 0 throws here.
        _soundSource = GetComponents<AudioSource>()[0];
    }

    public void PlayPlayerSwitchSound() { _soundSource.PlayOneShot(PlayerSwitchSound); }
    public void PlayMenuAppearSound() { _soundSource.PlayOneShot(MenuAppearSound); }
    public void PlayLevelSelectionAppearSound() { _soundSource.PlayOneShot(LevelSelectionAppearSound); }
    public void PlayButtonClick() { _soundSource.PlayOneShot(ButtonClick); }
    public void PlayTimeWrap() { _soundSource.PlayOneShot(TimeWrap); }
    public void PlayTeleport() { _soundSource.PlayOneShot(Teleport); }
    public void PlayPositive() { _soundSource.PlayOneShot(Positive); }
    public void PlayNegative() { _soundSource.PlayOneShot(Negative); }
    public void PlayGameRestart() { _soundSource.PlayOneShot(GameRestart); }
}
