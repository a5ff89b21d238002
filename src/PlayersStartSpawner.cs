/*
 * Spawn destroys the players it made last time, then puts a copy of the Player resource at each
 * child of its object and returns the new list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayersStartSpawner : MonoBehaviour
{
    private List<Player> _players = new List<Player>();

    public List<Player> Spawn()
    {
        // Players from the previous attempt are replaced.
        foreach (Player player in _players)
        {
            // A player that is already destroyed tests false and is skipped.
            if (player) player.Destroy();
        }

        var asset = Resources.Load<Player>("Player");
        _players = new List<Player>();
        foreach (Transform spawnPoint in transform)
        {
            _players.Add(Instantiate(asset, spawnPoint.position, Quaternion.identity));
        }

        return _players;
    }
}
