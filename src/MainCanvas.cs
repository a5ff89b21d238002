/*
 * Load makes a copy of the MainCanvas resource and keeps it as Instance; before Load, Instance is
 * null.
 */
using UnityEngine;

public class MainCanvas : MonoBehaviour
{
    public static MainCanvas Instance { get; private set; }

    public static void Load()
    {
        Instance = Instantiate(Resources.Load<MainCanvas>("MainCanvas"));
    }
}
