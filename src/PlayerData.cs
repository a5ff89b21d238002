/*
 * Keeps progress as PlayerPrefs ints under 0-based numbers: "keys_s_l" holds a level's key
 * bitmask, "passed_s_l" is 1 once the level is passed, and "opened_s" is 1 once the stage is
 * opened. Nothing is cached, so every read goes to PlayerPrefs, and a key never written reads as
 * 0: no keys, not passed, not opened.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's progress: keys found, levels passed and stages opened, kept in PlayerPrefs.
/// </summary>
public class PlayerData
{
    public static PlayerData Instance { get; } = new PlayerData();

    public LevelProgress GetLevelProgress(int stageNumber, int levelNumber)
    {
        return new LevelProgress { KeysData = PlayerPrefs.GetInt("keys_" + stageNumber + "_" + levelNumber) };
    }

    public void UpdateKeysCount(int stageNumber, int levelNumber, int keysData)
    {
        PlayerPrefs.SetInt("keys_" + stageNumber + "_" + levelNumber, keysData);
    }

    public bool IsLevelPassed(int stageNumber, int levelNumber)
    {
        return PlayerPrefs.GetInt("passed_" + stageNumber + "_" + levelNumber) == 1;
    }

    public void PassLevel(int stageNumber, int levelNumber)
    {
        PlayerPrefs.SetInt("passed_" + stageNumber + "_" + levelNumber, 1);
    }

    public StageProgress GetStageProgress(int stageNumber)
    {
        // A stage's key count sums the found bits of each of its levels in GameData; masks 0b101
        // and 0b1 give 3.
        return new StageProgress
        {
            IsStageOpened = PlayerPrefs.GetInt("opened_" + stageNumber) == 1,
            KeysCount = Enumerable.Range(0, GameData.Instance.Stages[stageNumber].Levels.Count)
                .Sum(level => GetLevelProgress(stageNumber, level).KeysCount)
        };
    }

    public void OpenStage(int stageNumber)
    {
        PlayerPrefs.SetInt("opened_" + stageNumber, 1);
    }
}
