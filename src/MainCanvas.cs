using UnityEngine;

/// <summary>
/// The level's screen canvas: dialogs, panels and the key bundle are placed on it.
/// </summary>
public class MainCanvas : MonoBehaviour
{
    public static MainCanvas Instance { get; private set; }

    public static void Load()
    {
        Instance = Instantiate(Resources.Load<MainCanvas>("MainCanvas"));
    }
}
