/*
 * Runs one level: it fetches saved key progress, shows the start door, spawns the players and
 * cycles control among them. Two LevelProgress copies are kept, a snapshot taken at the start of
 * the attempt and a working copy that collects keys. A player death triggers RestartGame, which
 * restores the snapshot and, after timed Invoke steps (_TransitionToBeginDoor, then StartGame,
 * then _StartGameAfterDoorAppears), respawns everyone. EndGame saves the working progress, marks
 * the level passed and shows the completion dialog. Quitting and moving to the next level load
 * another scene and initialize its manager in the load callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public float ChangePlayerReloadTime = 4f;
    public float PlayerDestroyShowTime = 2f;
    public float TransitionToBeginDoorTime = 1f;
    public int ActivePlayerIndex = 0;
    public int StageNumber { get; private set; }
    public int LevelNumber { get; private set; }
    public bool CanChangePlayer { get; private set; }
    public Player ActivePlayer { get; private set; }

    private CinemachineManager _cinemachineManager;
    private List<Player> _players;
    private PlayersStartSpawner _startSpawner;
	private int _curIndex;
	private bool _isRestarted;
    private GameObject _cameraTargetPrefab;
    private BeginDoor _beginDoor;

    /// <summary>
    /// Progress restored on every restart; RestartWitSave overwrites it so keys found so far
    /// survive.
    /// </summary>
    private LevelProgress _beginLevelProgress;
    /// <summary>
    /// Working progress that TakeKey updates and EndGame saves.
    /// </summary>
    private LevelProgress _currentLevelProgress;
    private KeyBundle _keyBundle;
    private Key[] _keys;
    private RectTransform _disableUIPanel;
    private WhitePanel _whitePanel;
    private bool isEnded = false;

    /// <summary>
    /// Squared speed threshold, so a speed of 0.5 units per second; squaring avoids a square root
    /// each check.
    /// </summary>
    private float _minPlayerVelocitySquaredMagnitude = 0.25f;

    private void Awake()
    {
        MainCanvas.Load();
        _keyBundle = FindObjectOfType<KeyBundle>();
        _cinemachineManager = GetComponent<CinemachineManager>();
        _startSpawner = GetComponentInChildren<PlayersStartSpawner>();
        _cameraTargetPrefab = Resources.Load("CameraTarget") as GameObject;
        _beginDoor = GetComponentInChildren<BeginDoor>();
        Instantiate(Resources.Load("ArrowToEnd") as GameObject);
        
        _keys = FindObjectsOfType<Key>();
    }

    private void Start()
    {
        _whitePanel = Instantiate(Resources.Load("WhitePanel") as GameObject, MainCanvas.Instance.transform).GetComponent<WhitePanel>();
        _whitePanel.Disappear();
        
		StartGame();
    }

	void Update()
	{
		// Pressing R switches to the next player, subject to the CanChangePlayer check in
		// ActivateNextPlayer.
		if (Input.GetKeyDown(KeyCode.R)) ActivateNextPlayer();
	}

    /// <summary>
    /// StartGame reads _currentLevelProgress, so this has to run before it; the working copy is
    /// cloned so edits do not touch the stored progress.
    /// </summary>
    public void Initialize(int stageNumber, int levelNumber)
    {
        StageNumber = stageNumber;
        LevelNumber = levelNumber;
        _beginLevelProgress = PlayerData.Instance.GetLevelProgress(stageNumber, levelNumber);
        _currentLevelProgress = _beginLevelProgress.Clone();
        // Stage indices start at 0 while music states for stages start at 1, so stage 0 selects
        // state 1.
        GameMusicManager.Instance.SetMusic(StageNumber + 1);
    }

    public void ActivateNextPlayer()
    {
        if (!CanChangePlayer)
            return;

        ActivePlayer.Deactivate();

        // Wraps around the player list: with 3 players, index 2 moves to 0.
        _curIndex = (_curIndex + 1) % _players.Count;
        ActivatePlayer(_curIndex, true);
        GameAudioManager.Instance.PlayPlayerSwitchSound();
    }

    public void Quit()
    {
        _Quit();
    }

    public void QuitWithotConfirmation()
    {
        _Quit(false);
    }

    private void _Quit(bool withConfirmation = true)
    {
        Action quit = () =>
        {
            // The lambda runs once LevelSelection is active, then finds its manager among the new
            // scene's root objects; First throws if none has one.
            AsyncSceneLoader.Instance.LoadSceneAsync("LevelSelection", _ =>
            {
                Scene scene = SceneManager.GetActiveScene();
                LevelSelectionManager levelSelectionManager = scene.GetRootGameObjects()
                    .Where(x => x.GetComponent<LevelSelectionManager>() != null)
                    .Select(x => x.GetComponent<LevelSelectionManager>())
                    .First();
                levelSelectionManager.Initialize(StageNumber);
                GameMusicManager.Instance.StopMusic();
            });
        };
        
        if (withConfirmation)
        {
            // The overlay goes in before the dialog and both are moved to the last sibling, so the
            // dialog draws above the overlay, which sits above the rest of the canvas.
            _disableUIPanel = Instantiate(Resources.Load<RectTransform>("Dialogs/disable_ui_panel"), MainCanvas.Instance.transform);
            _disableUIPanel.SetAsLastSibling();
            var dialog = Instantiate(Resources.Load<Dialog>("Dialogs/confirmation_dialog"), MainCanvas.Instance.transform);
            dialog.transform.SetAsLastSibling();
            GameAudioManager.Instance.PlayMenuAppearSound();
            
            foreach (Player player in _players)
            {
                // The null check skips players that have already been destroyed.
                if (player) player.GetComponent<BowInput>().enabled = false;
            }
            dialog.Initialize(LocalizationManager.Instance.GetLocalizedValue("are_you_sure"), 
                LocalizationManager.Instance.GetLocalizedValue("yes"),
                LocalizationManager.Instance.GetLocalizedValue("no"),
                () =>
                {
                    if (ActivePlayer) ActivePlayer.EnableJumpDelay(0.2f);
                    Destroy(_disableUIPanel.gameObject);
                    quit();
                    AdsController.Instance.ShowInterstitial();
                },
                () =>
                {
                    if (ActivePlayer) ActivePlayer.EnableJumpDelay(0.2f);
                    Destroy(_disableUIPanel.gameObject);
                });
        }
        else
        {
            // Without confirmation the white panel covers the screen while the scene loads.
            _whitePanel.Appear();
            quit();
        }
    }

    public void GoToNextLevel()
    {
        AdsController.Instance.ShowInterstitial();
        // Scene names count from 1 while StageNumber and LevelNumber count from 0, so the next
        // level is LevelNumber + 2 in the name: stage 0, level 0 loads "level_1_2".
        AsyncSceneLoader.Instance.LoadSceneAsync("level_" + (StageNumber + 1) + "_" + (LevelNumber + 2), _ =>
        {
            var scene = SceneManager.GetActiveScene();
            var gameManager = scene.GetRootGameObjects()
                .Where(x => x.GetComponent<GameManager>() != null)
                .Select(x => x.GetComponent<GameManager>())
                .First();
            // The new scene's manager receives LevelNumber + 1, so its own indices stay 0-based.
            gameManager.Initialize(StageNumber, LevelNumber + 1);
    	});
    }

    public void OnPlayerDestroyed(Player player)
    {
        // _isRestarted stays true until players respawn, so when several players die in one
        // attempt only the first death restarts; every dead player is still destroyed below.
        if (!_isRestarted)
        {
            GameObject cameraTarget = Instantiate(_cameraTargetPrefab, Camera.main.transform.position, Quaternion.identity);
            // With the default show time of 2 s the temporary camera target lives for 5 s.
            Destroy(cameraTarget, PlayerDestroyShowTime + 3f);
            
            GameAudioManager.Instance.PlayNegative();
            RestartGame();
        }
        player.Destroy();
    }

    public void RestartWitSave()
    {
        isEnded = false;
        // Copying the working progress into the snapshot keeps keys collected so far through the
        // restart; clearing isEnded lets RestartGame run after EndGame.
        _beginLevelProgress = _currentLevelProgress.Clone();
        RestartGame();
    }

    public void ShowAdsAfter()
    {
        AdsController.Instance.ShowInterstitial();
    }

    public void RestartGame()
    {
        // Once EndGame has run, a restart is ignored unless it comes through RestartWitSave.
        if (isEnded) return;
        isEnded = false;
        foreach (Player player in _players)
        {
            // Re-enables bow input that the quit dialog or EndGame turned off.
            player.GetComponent<BowInput>().enabled = true;
        }

        Invoke("ShowAdsAfter", 1.5f);
        
        _isRestarted = true;
        _keyBundle.RemoveKeys();
        // Every key marked found in the working progress is released, including those from the
        // snapshot; StartGame collects those again immediately. First throws if no Key has the
        // index.
        for (int i = 0; i < _keys.Length; i++)
        {
            if (_currentLevelProgress.IsKeyFound(i))
            {
                _keys.First(x => x.Index == i).ReleaseKey();
            }
        }
        _currentLevelProgress = _beginLevelProgress.Clone();
        // The restart is staged: after PlayerDestroyShowTime the camera returns to the start door,
        // and after TransitionToBeginDoorTime more StartGame runs.
        Invoke("_TransitionToBeginDoor", PlayerDestroyShowTime);
        GameAudioManager.Instance.PlayGameRestart();
        
        GameMusicManager.Instance.StopMusic();
    }
    
    private void _TransitionToBeginDoor()
    {
        GetComponentInChildren<CameraTarget>().Activate();
        Invoke("StartGame", TransitionToBeginDoorTime);
    }

    private void StartGame()
    {
        isEnded = false;
        _whitePanel.Disappear();
        
        GameMusicManager.Instance.PlayMusicFromBeginning();
        _beginDoor.Appear();
        GameAudioManager.Instance.PlayTeleport();
        // Keys already found in the restored progress are shown collected at once, and the bundle
        // count is synced to match.
        for (int i = 0; i < _keys.Length; i++)
        {
            if (_currentLevelProgress.IsKeyFound(i))
            {
                _keys.First(x => x.Index == i).CollectImmediate();
            }
        }
        _keyBundle.CollectKeys(_currentLevelProgress.KeysCount);
        // Players spawn 1 s later, after the door has appeared.
        Invoke("_StartGameAfterDoorAppears", 1f);
    }

    public void EndGame()
    {
        if (isEnded) return;
        isEnded = true;

        // Key data is saved before the level is marked passed, both from the working progress.
        PlayerData.Instance.UpdateKeysCount(StageNumber, LevelNumber, _currentLevelProgress.KeysData);
        PlayerData.Instance.PassLevel(StageNumber, LevelNumber);
        _disableUIPanel = Instantiate(Resources.Load<RectTransform>("Dialogs/disable_ui_panel"), MainCanvas.Instance.transform);
        // Setting the index to childCount - 1 moves the overlay, then the dialog, to the top of
        // the canvas.
        _disableUIPanel.SetSiblingIndex(MainCanvas.Instance.transform.childCount - 1);
        var levelComplitedDialog = Instantiate(Resources.Load<LevelComplitedDialog>("Dialogs/level_complited_dialog"), MainCanvas.Instance.transform);
        levelComplitedDialog.transform.SetSiblingIndex(MainCanvas.Instance.transform.childCount - 1);

        foreach (Player player in _players)
        {
            player.GetComponent<BowInput>().enabled = false;
        }

        levelComplitedDialog.Initialize(this, StageNumber, LevelNumber, () =>
        {
            if (ActivePlayer) ActivePlayer.EnableJumpDelay(0.2f);
            Destroy(_disableUIPanel.gameObject);
            
        });
		GameAudioManager.Instance.PlayPositive();
		GameMusicManager.Instance.StopMusic();
    }


    private void _StartGameAfterDoorAppears()
    {
        // The spawner returns a new list each start; every player is given this manager and
        // deactivated before one is chosen.
        _players = _startSpawner.Spawn();
        foreach (var player in _players)
        {
            player.GameManager = this;
            player.Deactivate();
        }

        _cinemachineManager.SetPlayers(_players);

        _curIndex = ActivePlayerIndex;
        // Clearing the flag here re-arms OnPlayerDestroyed for the new attempt.
        _isRestarted = false;
        ActivatePlayer(_curIndex);
        GetComponentInChildren<CameraTarget>().Deactivate();
    }

    /// <summary>
    /// Blocks switching until the previous player's body slows below the speed threshold or
    /// ChangePlayerReloadTime seconds pass, checking once per physics step, then switches.
    /// </summary>
    private IEnumerator ActivateNextPlayerWithDelaying(Player prevPlayer)
    {
        CanChangePlayer = false;
        Rigidbody2D playerBody = prevPlayer.GetComponent<Rigidbody2D>();
        Timer timer = Timer.CreateStart();

        while (playerBody.velocity.sqrMagnitude >= _minPlayerVelocitySquaredMagnitude && timer.Elapsed < ChangePlayerReloadTime)
        {
            yield return new WaitForFixedUpdate();
        }

        CanChangePlayer = true;
        ActivateNextPlayer();
    }

    private void ActivatePlayer(int index, bool withDelay = false)
    {
        // The current player is deactivated only if it still exists and is active.
        if (ActivePlayer && ActivePlayer.IsActive)
        {
            ActivePlayer.Deactivate();
        }

        ActivePlayer = _players[index];
        ActivePlayer.Activate(withDelay);
        CanChangePlayer = true;
    }

    public void TakeKey(int index)
    {
        // Only the working progress changes; it reaches saved data at EndGame, and survives a
        // restart only through RestartWitSave.
        _currentLevelProgress.SetKeyFound(index, true);
        _keyBundle.CollectKeys(_currentLevelProgress.KeysCount);
    }
}
