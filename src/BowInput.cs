using UnityEngine;

/// <summary>
/// The player's shooting input; the game turns it on and off with enabled.
/// </summary>
public class BowInput : MonoBehaviour
{
}
