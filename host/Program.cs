// The start program: it does the engine's own part for the game's scripts. It builds the scenes
// with the objects and inspector fields they need, loads StageSelection, runs about 50 ticks a
// second and turns each line of standard input into a key press or a button click.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main()
    {
        Start();
        var lines = new ConcurrentQueue<string>();
        Task reader = Task.Run(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
        });
        while (!reader.IsCompleted || !lines.IsEmpty)
        {
            while (lines.TryDequeue(out string line)) Handle(line);
            Engine.Tick(0.02f);
            Thread.Sleep(20);
        }
    }

    public static void Start()
    {
        SceneManager.Register("StageSelection", BuildStageSelection);
        SceneManager.Register("LevelSelection", BuildLevelSelection);
        var stages = GameData.Instance.Stages;
        for (int stage = 0; stage < stages.Count; stage++)
        {
            for (int level = 0; level < stages[stage].Levels.Count; level++)
            {
                int keysNumber = stages[stage].Levels[level].KeysNumber;
                SceneManager.Register("level_" + (stage + 1) + "_" + (level + 1), () => BuildLevel(keysNumber));
            }
        }
        // The game's start screen is not among the scripts: it leaves the start music (-1) set, so
        // stage selection starts the menu music.
        GameMusicManager.Instance.SetMusic(-1);
        SceneManager.LoadScene("StageSelection");
    }

    /// <summary>
    /// A KeyCode name presses that key for a tick. "Type.Method [int]" or "Type#n.Method [int]"
    /// calls that public method on the first (or n-th, from 0) live object of the type, as a click
    /// on a button wired to it would; an int for an object parameter picks the n-th live one.
    /// </summary>
    public static void Handle(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        if (Enum.IsDefined(typeof(KeyCode), words[0]))
        {
            Engine.Press(Enum.Parse<KeyCode>(words[0]));
            return;
        }
        try
        {
            Match match = Regex.Match(words[0], @"^(\w+)(?:#(\d+))?\.(\w+)$");
            Type type = Type.GetType(match.Groups[1].Value);
            Object target = Object.FindObjectsOfType(type)[match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0];
            MethodInfo method = type.GetMethod(match.Groups[3].Value);
            object[] args = method.GetParameters()
                .Select(p => p.ParameterType == typeof(int) ? int.Parse(words[1]) : (object)Object.FindObjectsOfType(p.ParameterType)[int.Parse(words[1])])
                .ToArray();
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
        catch (Exception e)
        {
            Console.WriteLine("input not done: " + line + ": " + e.Message);
        }
    }

    private static void BuildStageSelection()
    {
        BuildCameraAndWhitePanel();
        var manager = new GameObject("stage_selection", typeof(StageSelectionManager)).GetComponent<StageSelectionManager>();
        manager.NextLevelButton = Child(manager.gameObject, "next", typeof(Button));
        manager.PrevLevelButton = Child(manager.gameObject, "prev", typeof(Button));
        manager.StageNameText = Child(manager.gameObject, "stage_name", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        manager.ProgressValue = Child(manager.gameObject, "key_bar", typeof(RectTransform)).GetComponent<RectTransform>();
    }

    private static void BuildLevelSelection()
    {
        BuildCameraAndWhitePanel();
        var manager = new GameObject("level_selection", typeof(LevelSelectionManager), typeof(Animator));
        manager.GetComponent<LevelSelectionManager>().StageTitle = Child(manager, "title", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        Child(manager, "levels", typeof(GridLayoutGroup));
    }

    private static void BuildLevel(int keysNumber)
    {
        new GameObject("camera", typeof(Camera)).transform.position = new Vector3(0, 0, -10);
        var game = new GameObject("game", typeof(GameManager), typeof(CinemachineManager));
        GameObject spawner = Child(game, "spawner", typeof(PlayersStartSpawner));
        for (int i = 0; i < 3; i++)
        {
            Child(spawner, "spawn_point").transform.position = new Vector3(i, 0, 0);
        }
        GameObject door = Child(game, "door", typeof(BeginDoor), typeof(Animator));
        door.transform.position = new Vector3(-3, 0, 0);
        Child(door, "door_camera", typeof(CameraTarget)).transform.position = door.transform.position;
        for (int i = 0; i < keysNumber; i++)
        {
            var key = new GameObject("key_" + i, typeof(Key), typeof(Animator));
            key.transform.position = new Vector3(2 * i, 4, 0);
            key.GetComponent<Key>().Index = i;
        }
    }

    private static void BuildCameraAndWhitePanel()
    {
        new GameObject("camera", typeof(Camera));
        Object.Instantiate(Resources.Load("WhitePanel") as GameObject);
    }

    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.parent = parent.transform;
        return child;
    }
}
