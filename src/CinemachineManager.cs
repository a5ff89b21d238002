using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Moves the main camera to the active CameraTarget if there is one, else to the active player.
/// </summary>
public class CinemachineManager : MonoBehaviour
{
    private List<Player> _players = new List<Player>();

    public void SetPlayers(List<Player> players)
    {
        _players = players;
    }

    private void LateUpdate()
    {
        CameraTarget cameraTarget = FindObjectsOfType<CameraTarget>().FirstOrDefault(x => x.IsActive);
        Player activePlayer = _players.FirstOrDefault(x => x && x.IsActive);
        Transform target = cameraTarget ? cameraTarget.transform : activePlayer ? activePlayer.transform : null;
        if (target == null)
            return;

        Transform cameraTransform = Camera.main.transform;
        cameraTransform.position = new Vector3(target.position.x, target.position.y, cameraTransform.position.z);
    }
}
