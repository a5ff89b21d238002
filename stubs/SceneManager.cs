// Stand-in for Unity's scene loading (UnityEngine.SceneManagement); Register is its own API.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name;
    public GameObject[] GetRootGameObjects() => Engine.Objects.Where(o => !o.kept && o.transform.parent is null).ToArray();
}

public static class SceneManager
{
    private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
    private static Scene _active;

    // A scene is the code that builds its objects.
    public static void Register(string sceneName, Action build) => builders[sceneName] = build;
    public static Scene GetActiveScene() => _active;

    public static void LoadScene(string sceneName)
    {
        if (!builders.TryGetValue(sceneName, out Action build)) throw new ArgumentException("no scene " + sceneName);
        Console.WriteLine("scene " + sceneName);
        _active.GetRootGameObjects().ToList().ForEach(o => o.DestroyTree());
        _active = new Scene { name = sceneName };
        Engine.Build(build);
    }

    // Done in a tick after the LateUpdates, before the coroutines.
    public static AsyncOperation LoadSceneAsync(string sceneName)
    {
        var operation = new AsyncOperation();
        Engine.pendingLoads.Add(() =>
        {
            LoadScene(sceneName);
            operation.isDone = true;
        });
        return operation;
    }
}
