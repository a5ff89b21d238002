using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes in the background. A SINGLETON made on first use and kept across scene loads.
/// </summary>
public class AsyncSceneLoader : MonoBehaviour
{
    private static AsyncSceneLoader _instance;

    public static AsyncSceneLoader Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("AsyncSceneLoader").AddComponent<AsyncSceneLoader>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// onLoaded runs once the scene is active, before its objects' Start, so it can initialize them.
    /// </summary>
    public void LoadSceneAsync(string sceneName, Action<AsyncOperation> onLoaded)
    {
        StartCoroutine(_LoadSceneAsync(sceneName, onLoaded));
    }

    private IEnumerator _LoadSceneAsync(string sceneName, Action<AsyncOperation> onLoaded)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        while (!operation.isDone)
        {
            yield return null;
        }

        onLoaded(operation);
    }
}
