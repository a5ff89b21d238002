/*
 * Builds the level selection screen for one stage: Initialize must be called with the stage index,
 * after which it fills the grid with one LevelUI per level in GameData, adds the stage's players
 * area behind them and plays the intro animation. Menu music starts after a delay unless the menu
 * state is already set. EnterLevel hides every level entry except the chosen one, and Quit loads
 * the stage selection scene and selects this stage there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectionManager : MonoBehaviour
{
    public TextMeshProUGUI StageTitle;

    private GridLayoutGroup _levelsContainer;
    private Animator _animator;

    public int StageNumber { get; private set; }

    private List<LevelUI> levelUIs;
    private WhitePanel _whitePanel;

    private void Awake()
    {
        _levelsContainer = GetComponentInChildren<GridLayoutGroup>();
        _animator = GetComponent<Animator>();
        levelUIs = new List<LevelUI>();
        _whitePanel = FindObjectOfType<WhitePanel>();
    }

    public void Initialize(int stageNumber)
    {
        StageNumber = stageNumber;
        // The displayed number is 1-based: stage index 0 is shown as 1.
        StageTitle.text = LocalizationManager.Instance.GetLocalizedValue("stage_title") + " " + (StageNumber + 1);
        _InstantiateLevels();
        _InstantiatePlayersArea();
        _animator.SetTrigger("Start");
        
        _whitePanel.Disappear();
		GameAudioManager.Instance.PlayLevelSelectionAppearSound();
		// Music is changed only if the menu state is not already set, so menu music that is
		// already playing carries on uninterrupted.
		Invoke("_StartMusicDelayed", 1f);
    }

    private void _StartMusicDelayed()
    {
        if (GameMusicManager.Instance.MusicState != 0)
        {
            GameMusicManager.Instance.SetMusic(0);
            GameMusicManager.Instance.PlayMusicFromBeginning();
        }
    }

    private void Start()
    {
    }

    public void Quit()
    {
        _animator.SetTrigger("Quit");
        _whitePanel.Appear();
    	GameAudioManager.Instance.PlayButtonClick();
        GameAudioManager.Instance.PlayTimeWrap();
        // The callback runs in the new scene and selects the stage this screen was showing; First
        // throws if no root object has a StageSelectionManager.
        AsyncSceneLoader.Instance.LoadSceneAsync("StageSelection", _ =>
    	{
    	    Scene scene = SceneManager.GetActiveScene();
    	    StageSelectionManager stageSelectionManager = scene.GetRootGameObjects()
    	        .Where(x => x.GetComponent<StageSelectionManager>() != null)
    	        .Select(x => x.GetComponent<StageSelectionManager>())
    	        .First();
    	    stageSelectionManager.SelectStage(StageNumber);
    	});
    }

    private void _InstantiatePlayersArea()
    {
        // Prefab names count stages from 1, so stage 0 loads players_area_1.
        var asset = Resources.Load<GameObject>("PlayersArea/players_area_" + (StageNumber + 1).ToString());
        var playersArea = Instantiate(asset, transform);
        // Sibling index 0 draws the players area behind the other children.
        playersArea.transform.SetSiblingIndex(0);
    }

    private void _InstantiateLevels()
    {
        var asset = Resources.Load<LevelUI>("Levels/level_ui_" + (StageNumber + 1));
        var levels = GameData.Instance.Stages[StageNumber].Levels;
        for (int i = 0; i < levels.Count; i++)
        {
            LevelUI levelUI = Instantiate(asset, _levelsContainer.transform);
            // Each entry gets its 0-based level index, which EnterLevel compares against.
            levelUI.Initialize(StageNumber, i, levels[i].KeysNumber);
            levelUIs.Add(levelUI);
        }
    }

    public void EnterLevel(int enteredLevelNumber)
    {
        foreach (LevelUI levelUI in levelUIs)
        {
            if (levelUI.LevelNumber != enteredLevelNumber)
            {
                levelUI.Hide();
            }
            else
            {
                // Only the entry whose LevelNumber matches is shown; with no match, every entry is
                // hidden.
                levelUI.Show();
            }
        }
        GameMusicManager.Instance.StopMusic();
    }
}
