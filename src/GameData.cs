/*
 * The game's layout, read from the game_data JSON resource on first use of Instance and kept after
 * that: stages, each with the keys that open it and its levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameData
{
    private static GameData _instance;

    public static GameData Instance
    {
        get
        {
            if (_instance == null)
            {
                // A missing game_data resource makes the cast null, and reading text then throws.
                _instance = JsonUtility.FromJson<GameData>((Resources.Load("game_data") as TextAsset).text);
            }

            return _instance;
        }
    }

    public List<StageData> Stages;

    [Serializable]
    public class StageData
    {
        // Keys found in all stages that open this one; 0 means it is free.
        public int KeysRequired;
        public List<LevelData> Levels;
    }

    [Serializable]
    public class LevelData
    {
        /// <summary>
        /// How many keys the level holds, each with Index 0 up to this count minus 1.
        /// </summary>
        public int KeysNumber;
    }
}
