// The start program: it does the engine's own part for the game's scripts. It builds the scenes
// with their objects and inspector fields, loads StageSelection, runs about 50 ticks a second and
// takes each line of standard input as a key press or a click (see README).
using System;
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
        Task<string> line = Task.Run(Console.ReadLine);
        // The loop runs until a finished read gives null, which is the end of standard input; a
        // read that is still waiting never blocks the ticks.
        while (!line.IsCompleted || line.Result != null)
        {
            if (line.IsCompleted)
            {
                // The line is handled before the tick, so a key it presses is seen by this very
                // tick's updates, because Tick clears pressed keys at its end.
                Handle(line.Result);
                line = Task.Run(Console.ReadLine);
            }
            Engine.Tick(0.02f);
            Thread.Sleep(20);
        }
    }

    public static void Start()
    {
        // Scene builders are registered by name, and LoadScene and LevelUI.Enter look these names
        // up.
        SceneManager.Register("StageSelection", BuildStageSelection);
        SceneManager.Register("LevelSelection", BuildLevelSelection);
        var stages = GameData.Instance.Stages;
        for (int stage = 0; stage < stages.Count; stage++)
        {
            for (int level = 0; level < stages[stage].Levels.Count; level++)
            {
                // keysNumber is declared inside the loop, so each lambda keeps its own level's
                // count rather than the last one; stage 0, level 1 registers "level_1_2".
                int keysNumber = stages[stage].Levels[level].KeysNumber;
                SceneManager.Register("level_" + (stage + 1) + "_" + (level + 1), () => BuildLevel(keysNumber));
            }
        }
        // The game's start screen is not among the scripts: it leaves the start music (-1) set, so
        // stage selection starts the menu music.
        GameMusicManager.Instance.SetMusic(-1);
        SceneManager.LoadScene("StageSelection");
    }

    // "R" presses R for a tick; "Type.Method [int]" or "Type#n.Method [int]" calls the method on the
    // first (n-th, from 0) live object of the type; an int for an object parameter picks the n-th one.
    public static void Handle(string line)
    {
        // Repeated spaces make no empty words, and a blank line does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            // A first word that names a KeyCode is taken as a key press and never reaches the
            // method syntax below; the name must match the enum's case.
            if (Enum.IsDefined(typeof(KeyCode), words[0]))
            {
                Engine.Press(Enum.Parse<KeyCode>(words[0]));
                return;
            }
            // Group 1 is the type, 2 the optional index and 3 the method; "LevelUI#2.Enter" calls
            // Enter on the third live LevelUI.
            Match match = Regex.Match(words[0], @"^(\w+)(?:#(\d+))?\.(\w+)$");
            // The type is looked up by its bare name, so a name inside a namespace such as
            // UnityEngine.UI is not found and the error is printed below.
            Type type = Type.GetType(match.Groups[1].Value);
            // An index past the live objects gives null from ElementAtOrDefault, which becomes
            // this exception.
            Object target = Object.FindObjectsOfType(type).ElementAtOrDefault(match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0)
                ?? throw new ArgumentException("no such live object");
            MethodInfo method = type.GetMethod(match.Groups[3].Value);
            // Every parameter reads the same second word: an int parameter parses it, any other
            // indexes the live objects of that parameter's type; with no second word this throws
            // and the line is reported.
            object[] args = method.GetParameters()
                .Select(p => p.ParameterType == typeof(int) ? int.Parse(words[1]) : (object)Object.FindObjectsOfType(p.ParameterType)[int.Parse(words[1])])
                .ToArray();
            // DoNotWrapExceptions lets the script's own exception message be printed, not a
            // reflection wrapper's.
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
        catch (Exception e)
        {
            Console.WriteLine("input not done: " + line + ": " + e.Message);
        }
    }

    /// <summary>
    /// Fills the inspector fields StageSelectionManager reads with children made under its own
    /// object.
    /// </summary>
    private static void BuildStageSelection()
    {
        var manager = BuildMenu<StageSelectionManager>("stage_selection");
        manager.NextLevelButton = Child(manager.gameObject, "next", typeof(Button));
        manager.PrevLevelButton = Child(manager.gameObject, "prev", typeof(Button));
        manager.StageNameText = Child(manager.gameObject, "stage_name", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        manager.ProgressValue = Child(manager.gameObject, "key_bar", typeof(RectTransform)).GetComponent<RectTransform>();
    }

    private static void BuildLevelSelection()
    {
        var manager = BuildMenu<LevelSelectionManager>("level_selection");
        manager.gameObject.AddComponent<Animator>();
        manager.StageTitle = Child(manager.gameObject, "title", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        Child(manager.gameObject, "levels", typeof(GridLayoutGroup));
    }

    /// <summary>
    /// Every menu scene gets a camera, a copy of the WhitePanel resource and an object holding the
    /// manager of type T.
    /// </summary>
    private static T BuildMenu<T>(string name) where T : Component
    {
        new GameObject("camera", typeof(Camera));
        Object.Instantiate(Resources.Load("WhitePanel") as GameObject);
        return new GameObject(name).AddComponent<T>();
    }

    private static void BuildLevel(int keysNumber)
    {
        // The camera sits at z -10; CinemachineManager later moves only its x and y.
        new GameObject("camera", typeof(Camera)).transform.position = new Vector3(0, 0, -10);
        var game = new GameObject("game", typeof(GameManager), typeof(CinemachineManager));
        GameObject spawner = Child(game, "spawner", typeof(PlayersStartSpawner));
        // PlayersStartSpawner spawns one player per child of its object, so these three points
        // give three players at x 0, 1 and 2.
        for (int i = 0; i < 3; i++)
        {
            Child(spawner, "spawn_point").transform.position = new Vector3(i, 0, 0);
        }
        // The door stands at x -3, with a CameraTarget child at the same spot for the camera to
        // move to.
        GameObject door = Child(game, "door", typeof(BeginDoor), typeof(Animator));
        door.transform.position = new Vector3(-3, 0, 0);
        Child(door, "door_camera", typeof(CameraTarget)).transform.position = door.transform.position;
        // One key per key in the level's data, each at (2i, 4) with Index i; with 3 keys they sit
        // at x 0, 2 and 4.
        for (int i = 0; i < keysNumber; i++)
        {
            var key = new GameObject("key_" + i, typeof(Key), typeof(Animator));
            key.transform.position = new Vector3(2 * i, 4, 0);
            key.GetComponent<Key>().Index = i;
        }
    }

    /// <summary>
    /// Makes an object with the given components and parents it to parent.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.parent = parent.transform;
        return child;
    }
}
