/*
 * A yes/no dialog: Initialize fills its text, yes and no children and keeps two callbacks, and Yes
 * or No destroys the dialog, then runs the matching callback, which must have been given.
 */
using System;
using TMPro;
using UnityEngine;

public class Dialog : MonoBehaviour
{
    private Action _onYes;
    private Action _onNo;

    public void Initialize(string text, string yesText, string noText, Action onYes, Action onNo)
    {
        transform.Find("text").GetComponent<TextMeshProUGUI>().text = text;
        transform.Find("yes").GetComponent<TextMeshProUGUI>().text = yesText;
        transform.Find("no").GetComponent<TextMeshProUGUI>().text = noText;
        _onYes = onYes;
        _onNo = onNo;
    }

    public void Yes()
    {
        Destroy(gameObject);
        _onYes();
    }

    public void No()
    {
        Destroy(gameObject);
        _onNo();
    }
}
