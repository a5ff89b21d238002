/*
 * The end-of-level dialog shows the keys saved for the level out of the keys it holds. Each of its
 * three buttons closes the dialog, running onClose and destroying it, then asks the GameManager to
 * go on, restart or go to the menu.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelComplitedDialog : MonoBehaviour
{
    private GameManager _gameManager;
    private Action _onClose;

    public void Initialize(GameManager gameManager, int stageNumber, int levelNumber, Action onClose)
    {
        _gameManager = gameManager;
        _onClose = onClose;
        var levels = GameData.Instance.Stages[stageNumber].Levels;
        // Read from saved progress: 2 keys found of 3 shows "2/3".
        transform.Find("keys").GetComponent<TextMeshProUGUI>().text =
            PlayerData.Instance.GetLevelProgress(stageNumber, levelNumber).KeysCount + "/" + levels[levelNumber].KeysNumber;
        // The stage's last level has no next one.
        transform.Find("next").GetComponent<Button>().interactable = levelNumber + 1 < levels.Count;
    }

    public void Next()
    {
        // Close runs first, so onClose is done before the GameManager changes the level.
        _Close();
        _gameManager.GoToNextLevel();
    }

    public void Restart()
    {
        _Close();
        _gameManager.RestartWitSave();
    }

    public void Menu()
    {
        _Close();
        _gameManager.QuitWithotConfirmation();
    }

    private void _Close()
    {
        _onClose();
        Destroy(gameObject);
    }
}
