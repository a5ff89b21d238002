/*
 * Plays background music for menus and stages from clip arrays set in the inspector. SetMusic
 * picks an array from a numeric state, PlayMusicFromBeginning starts a random clip from it and a
 * self-restarting coroutine queues the next random clip, and StopMusic halts playback and that
 * coroutine. The single instance is created on first access to Instance from a Resources prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class GameMusicManager : MonoBehaviour
{
    private static GameMusicManager _instance;

    [SerializeField] private AudioClip[] StartMusicClips;
    [SerializeField] private AudioClip[] MenuMusicClips;
    [SerializeField] private AudioClip[] Stage1MusicClips;
    [SerializeField] private AudioClip[] Stage2MusicClips;
    [SerializeField] private AudioClip[] Stage3MusicClips;
    [SerializeField] private AudioClip[] Stage4MusicClips;
    [SerializeField] private AudioClip[] Stage5MusicClips;
    [SerializeField] private AudioClip[] GameClips;

    private AudioClip[] _currentClips;
    
    public static GameMusicManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Lazy creation: the first access instantiates the prefab.
                Load();
            }

            return _instance;
        }
    }

    public int MusicState { get; private set; }

    private AudioSource musicSource;

    private void Awake()
    {
        // The music plays on the second AudioSource of the object, so the prefab needs at least
        // two.
        musicSource = GetComponents<AudioSource>()[1];
    }

    public static void Load()
    {
        _instance = Instantiate(Resources.Load<GameMusicManager>("GameAudioManager"));
    }

    public void EnableMusic(bool value)
    {
        musicSource.enabled = value;
    }

    public void SetMusic(int stageNumber)
    {
        MusicState = stageNumber;
        // State -1 and 0 pick the start and menu arrays, 1 to 5 all pick GameClips, and any other
        // value leaves the current array unchanged while still updating MusicState.
        switch (MusicState)
        {
            // StartMusic
            case -1:
                _currentClips = StartMusicClips;
                break;
            // Menu Music
            case 0:
                _currentClips = MenuMusicClips;
                break;
            case 1:
                _currentClips = GameClips;
                break;
            case 2:
                _currentClips = GameClips;
                break;
            case 3:
                _currentClips = GameClips;
                break;
            case 4:
                _currentClips = GameClips;
                break;
            case 5:
                _currentClips = GameClips;
                break;
        }
    }

    public void PlayMusicFromBeginning()
    {
        musicSource.clip = _GetRandomClip();
        musicSource.Play();
        // Started by name so that StopCoroutine("PlayMusicInvoked") in StopMusic can stop it.
        StartCoroutine("PlayMusicInvoked");
    }

    public IEnumerator PlayMusicInvoked()
    {
        // The wait is the clip length plus 20%: a 100 s clip waits 120 s before the next one.
        var delay = musicSource.clip.length + musicSource.clip.length * 0.2f;
        if (delay != 0) yield return new WaitForSeconds(delay);
        var clip = _GetRandomClip();
        musicSource.clip = clip;
        musicSource.Play();
        Debug.Log(clip.length);
        // Starting itself again by name keeps the chain of random clips going until StopMusic.
        StartCoroutine("PlayMusicInvoked");
    }

    public void StopMusic()
    {
        musicSource.Stop();
        GameAudioManager.Instance.StopAllCoroutines();
        // MusicState is not reset here, so callers checking it still see the last state set.
        StopCoroutine("PlayMusicInvoked");
    }

    private AudioClip _GetRandomClip()
    {
        // The integer overload of Random.Range excludes the upper bound, giving any index from 0
        // to Length - 1; the current array must be non-empty.
        return _currentClips[Random.Range(0, _currentClips.Length)];
    }
}
