/*
 * Shows a key count as text on its own TextMeshProUGUI; RemoveKeys writes 0.
 */
using TMPro;
using UnityEngine;

public class KeyBundle : MonoBehaviour
{
    private TextMeshProUGUI _text;

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
    }

    public void CollectKeys(int keysCount)
    {
        _text.text = keysCount.ToString();
    }

    public void RemoveKeys()
    {
        _text.text = "0";
    }
}
