/*
 * Drives the whole game headlessly. Console output goes to a buffer, the save is wiped, the engine
 * is reset and Program.Start runs. Each test then feeds commands through Program.Handle and
 * advances time with fixed 0.02 s engine ticks. It checks the printed "object: change" lines and
 * the live objects. Tests run one at a time because the console, the engine and the saved prefs
 * are shared static state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the host does, on a fresh save, and reads what the screen prints.
public class GameTests
{
    /// <summary>
    /// Collects every line the game prints, because the constructor points Console at it.
    /// </summary>
    private readonly StringWriter _screen = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance per test, so each test starts from an empty save and a fresh
    /// engine. SetOut comes first so that the startup lines are captured, and DeleteAll comes
    /// before Restart so that the game loads no earlier progress.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(_screen);
        PlayerPrefs.DeleteAll();
        Restart();
    }

    /// <summary>
    /// Prefs are not cleared here, so progress saved during a test survives a Restart, as a second
    /// launch of the game would.
    /// </summary>
    private void Restart()
    {
        Engine.Reset();
        Program.Start();
        Run(1.1f);
    }

    /// <summary>
    /// The tick count is seconds / 0.02 rounded up, so Run(0.3f) advances about fifteen ticks of
    /// 0.02 s each.
    /// </summary>
    private static void Run(float seconds)
    {
        for (int i = 0; i < seconds / 0.02f; i++) Engine.Tick(0.02f);
    }

    // The lines printed since the last call, none of them an error; each expected one among them.
    private string[] Shows(params string[] expected)
    {
        string[] lines = _screen.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        // Clearing the buffer makes the next call see only newer lines.
        _screen.GetStringBuilder().Clear();
        // "xception" matches both "Exception" and "exception", so any logged error fails the test.
        Assert.DoesNotContain(lines, l => l.Contains("xception") || l.StartsWith("input not done"));
        // Only membership is checked: the order and repeats of the expected lines do not matter.
        // The raw lines are returned for further checks.
        Assert.Subset(lines.ToHashSet(), expected.ToHashSet());
        return lines;
    }

    private static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    private static GameManager EnterLevel(int level)
    {
        // Enters stage 0, waits for its scene, then enters the given level. Single fails unless
        // exactly one GameManager exists after loading.
        Program.Handle("StageUI#0.Enter");
        Run(0.1f);
        Program.Handle("LevelUI#" + level + ".Enter");
        Run(1.2f);
        return All<GameManager>().Single();
    }

    [Fact]
    public void GameOpensAtStageSelectionWithMenuMusic()
    {
        Shows("scene StageSelection", "next: interactable True", "prev: interactable False", "stage_name: text Stage 1",
            "key_bar: scale (0.00, 1.00, 1.00)", "GameAudioManager: plays silence");
        // Music state 0 is the menu state here, while a level gives 1 (see the test that enters
        // level 1).
        Assert.Equal(0, GameMusicManager.Instance.MusicState);
    }

    [Fact]
    public void StageSelectionShowsALockedStageButNotTheOneAfterIt()
    {
        var manager = All<StageSelectionManager>().Single();
        Assert.Equal(5, All<StageUI>().Length);
        Assert.False(manager.PrevStage());
        // From stage 1 the next, still locked stage can be shown, but the one after it cannot.
        Assert.True(manager.NextStage());
        Assert.False(manager.NextStage());
        Run(0.6f);
        Assert.Equal("next: interactable False", Shows("stage_name: text Stage 2").Last(l => l.StartsWith("next")));
        // Opening every stage lets SelectStage reach the last one, where Next must be disabled.
        for (int i = 1; i < 5; i++) PlayerData.Instance.OpenStage(i);
        Assert.True(manager.SelectStage(4));
        Shows("next: interactable False");
    }

    [Fact]
    public void LockedStageOpensOnceTheKeysFoundReachItsKeysRequired()
    {
        // The third argument is a bit mask of keys found: 0b11 marks two keys. This alone is not
        // enough to open stage 2.
        PlayerData.Instance.UpdateKeysCount(0, 2, 0b11);
        Program.Handle("StageUI#1.Enter");
        Run(0.1f);
        Assert.DoesNotContain("scene LevelSelection", Shows());
        // One more key lets the keys found reach stage 2's requirement, so the same Enter now
        // opens it.
        PlayerData.Instance.UpdateKeysCount(0, 1, 0b1);
        Program.Handle("StageUI#1.Enter");
        Run(0.1f);
        Assert.True(PlayerData.Instance.GetStageProgress(1).IsStageOpened);
        Shows("title: text Stage 2");
    }

    [Fact]
    public void SavedProgressOpensLevelsInTheNextRunAndQuitReturnsToTheStage()
    {
        PlayerData.Instance.OpenStage(1);
        PlayerData.Instance.PassLevel(1, 0);
        PlayerData.Instance.UpdateKeysCount(1, 0, 1);
        Restart();
        Shows();
        Program.Handle("StageUI#1.Enter");
        Run(1.1f);
        string[] screen = Shows("keys: text 1/1", "keys: text 0/2", "keys: text 0/3");
        // The "locked" lines for stage 2's three levels, in print order: with level 0 passed, only
        // the third is still locked.
        Assert.Equal(new[] { "False", "False", "True" }, screen.Where(l => l.Contains("locked")).Select(l => l.Split(' ').Last()));
        Assert.DoesNotContain("GameAudioManager: plays silence", screen);
        Assert.NotNull(All<LevelSelectionManager>().Single().transform.Find("players_area_2"));
        Program.Handle("LevelUI#2.Enter");
        Run(0.1f);
        // Entering the locked level loads nothing.
        Assert.DoesNotContain("scene level_2_3", Shows());
        Program.Handle("LevelSelectionManager.Quit");
        Run(0.7f);
        Assert.Equal(1, All<StageSelectionManager>().Single().CurrentStageNumber);
    }

    [Fact]
    public void EnteringALevelRestoresItsKeysAndSpawnsThePlayers()
    {
        PlayerData.Instance.PassLevel(0, 0);
        // 0b10 has only bit 1 set, and key_1 is the key shown as collected immediately with a
        // bundle count of 1.
        PlayerData.Instance.UpdateKeysCount(0, 1, 0b10);
        GameManager game = EnterLevel(1);
        Shows("key_1: trigger collectImmediate", "key_bundle: text 1", "door: trigger appear");
        Assert.Equal((0, 1, 1), (game.StageNumber, game.LevelNumber, GameMusicManager.Instance.MusicState));
        Player[] players = All<Player>();
        Assert.Same(players[0], game.ActivePlayer);
        Assert.Equal(new[] { true, false, false }, players.Select(p => p.IsActive));
    }

    [Fact]
    public void RMakesTheNextPlayerActiveAndWrapsRound()
    {
        GameManager game = EnterLevel(0);
        Player[] players = All<Player>();
        // With three players, each R moves to the next one, and after the last it wraps back to
        // the first.
        foreach (int next in new[] { 1, 2, 0 })
        {
            Program.Handle("R");
            Engine.Tick(0.02f);
            Assert.Same(players[next], game.ActivePlayer);
        }
        // The player who has just become active again gets its bow input only after a short delay.
        Assert.False(players[0].GetComponent<BowInput>().enabled);
        Run(0.3f);
        Assert.Equal(new[] { true, false, false }, players.Select(p => p.GetComponent<BowInput>().enabled));
    }

    [Fact]
    public void TakenKeyCountsForThisAttemptOnly()
    {
        EnterLevel(0);
        // Picking a key up through the trigger message counts it in the bundle, but the save keeps
        // 0 until the level is completed.
        All<Key>()[0].gameObject.SendMessage("OnTriggerEnter2D", All<Player>()[1].GetComponent<Collider2D>());
        Shows("key_bundle: text 1");
        Assert.Equal(0, PlayerData.Instance.GetLevelProgress(0, 0).KeysCount);
    }

    [Fact]
    public void FirstDeathRestartsFromTheSnapshotAndASecondOnlyDestroys()
    {
        GameManager game = EnterLevel(0);
        Player[] players = All<Player>();
        game.TakeKey(0);
        // The first death restarts from the snapshot, releasing the taken key and resetting the
        // bundle to 0.
        Program.Handle("GameManager.OnPlayerDestroyed 0");
        Assert.Equal("key_bundle: text 0", Shows("key_0: trigger release").Last(l => l.StartsWith("key_bundle")));
        game.OnPlayerDestroyed(players[1]);
        Assert.DoesNotContain("key_bundle: text 0", Shows());
        // A destroyed object compares equal to null through the stub's == operator.
        Assert.True(players[1] == null);
        Run(2.1f);
        // Checks that after 2.1 s the camera's x position is -3.
        Assert.Equal(-3, Camera.main.transform.position.x);
        Run(2f);
        Player[] fresh = All<Player>();
        // After the restart, three new players exist, none of them an earlier one, and the first
        // is active.
        Assert.Equal(3, fresh.Length);
        Assert.DoesNotContain(players[2], fresh);
        Assert.Same(fresh[0], game.ActivePlayer);
    }

    [Fact]
    public void EndGameSavesOnceAndRestartKeepsTheKeysFound()
    {
        GameManager game = EnterLevel(0);
        game.TakeKey(0);
        game.EndGame();
        // The second EndGame must not save or print the result again.
        game.EndGame();
        Assert.Single(Shows(), l => l == "keys: text 1/1");
        Assert.True(PlayerData.Instance.IsLevelPassed(0, 0));
        Assert.Equal(1, PlayerData.Instance.GetLevelProgress(0, 0).KeysCount);
        Program.Handle("LevelComplitedDialog.Restart");
        Run(4.2f);
        // Restarting from the completed dialog keeps the saved key, so the bundle shows 1.
        Assert.Equal("key_bundle: text 1", Shows().Last(l => l.StartsWith("key_bundle")));
    }

    [Fact]
    public void CompletedDialogGoesToTheNextLevelUntilTheLastAndToTheMenu()
    {
        EnterLevel(0).EndGame();
        Shows("next: interactable True");
        // Levels 1 and 2 are reached through Next, each showing the ad log. After the third level,
        // Next is disabled.
        for (int level = 1; level < 3; level++)
        {
            Program.Handle("LevelComplitedDialog.Next");
            Run(1.2f);
            Shows("log: an interstitial ad would show here");
            Assert.Equal(level, All<GameManager>().Single().LevelNumber);
            All<GameManager>().Single().EndGame();
        }
        Shows("next: interactable False");
        Program.Handle("LevelComplitedDialog.Menu");
        Run(0.1f);
        Shows("title: text Stage 1");
    }

    [Fact]
    public void QuitAsksFirstAndNoGivesTheInputBack()
    {
        GameManager game = EnterLevel(0);
        BowInput input = game.ActivePlayer.GetComponent<BowInput>();
        game.Quit();
        Shows("text: text Are you sure you want to quit the level?");
        // The quit dialog takes input away from the player until it is answered.
        Assert.False(input.enabled);
        Program.Handle("Dialog.No");
        Run(0.3f);
        Assert.True(input.enabled);
        Assert.Empty(All<Dialog>());
        game.Quit();
        Program.Handle("Dialog.Yes");
        Run(0.1f);
        Shows("title: text Stage 1", "log: an interstitial ad would show here");
    }

    [Theory]
    [InlineData("ru_RU.UTF-8", "Этап 1")]
    [InlineData("de_DE.UTF-8", "Stage 1")]
    public void TextFollowsTheSystemLanguageWithEnglishForOthers(string language, string title)
    {
        string saved = Environment.GetEnvironmentVariable("LANG");
        // The language is read only when the game starts, so LANG is set just for the Restart and
        // then restored. German falls back to English.
        Environment.SetEnvironmentVariable("LANG", language);
        Restart();
        Environment.SetEnvironmentVariable("LANG", saved);
        Shows("stage_name: text " + title);
        Assert.Equal("Localized text not found", LocalizationManager.Instance.GetLocalizedValue("unknown"));
    }

    [Fact]
    public void MusicLoopsUntilStoppedAndEachSoundPlaysItsClip()
    {
        GameMusicManager music = GameMusicManager.Instance;
        music.StopMusic();
        Shows();
        music.SetMusic(3);
        music.PlayMusicFromBeginning();
        Run(12.1f);
        // Two starts of the silence clip within 12.1 s show the music looping.
        Assert.Equal(2, Shows().Count(l => l == "GameAudioManager: plays silence"));
        music.StopMusic();
        music.EnableMusic(false);
        // With music disabled, even a restart from the beginning plays nothing.
        music.PlayMusicFromBeginning();
        Run(13f);
        Assert.DoesNotContain("GameAudioManager: plays silence", Shows());
        // Each public Play method must have a private instance field named after the rest of its
        // name. Otherwise GetField gives null and the test fails. The clip is named after that
        // field so the printed line can be matched.
        foreach (MethodInfo play in typeof(GameAudioManager).GetMethods().Where(m => m.Name.StartsWith("Play")))
        {
            string clip = play.Name.Substring(4);
            typeof(GameAudioManager).GetField(clip, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameAudioManager.Instance, new AudioClip { name = clip });
            play.Invoke(GameAudioManager.Instance, null);
            Assert.Equal("GameAudioManager: plays " + clip + " once", Shows().Last());
        }
    }

    [Fact]
    public void SpriteTurnsTowardTheFlightAndHoldsTheStickPose()
    {
        Player player = EnterLevel(0).ActivePlayer;
        Transform sprite = player.transform.Find("sprite");
        // Flying right, (1, 0), is a quarter turn clockwise from up, so the sprite's z angle
        // becomes -90.
        player.GetComponent<Rigidbody2D>().velocity = new Vector2(1, 0);
        Engine.Tick(0.02f);
        Assert.Equal(-90, sprite.eulerAngles.z, 3);
        // A contact whose normal points up makes the player stick, which turns the sprite back to
        // 0.
        player.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { contacts = new[] { new ContactPoint2D { normal = new Vector2(0, 1) } } });
        Engine.Tick(0.02f);
        Assert.Equal(0, sprite.eulerAngles.z);
        player.gameObject.SendMessage("OnCollisionExit2D", new Collision2D());
        // The Animator lines are compared in exact order: stick on with power (0, 1), then off
        // with power (0, 0).
        Assert.Equal(new[] { "sticked = True", "stickPowerX = 0", "stickPowerY = 1", "sticked = False", "stickPowerX = 0", "stickPowerY = 0" },
            Shows().Where(l => l.StartsWith("Player: ")).Select(l => l.Substring(8)));
        // Switching players with R plays the activation wave particles.
        Program.Handle("R");
        Engine.Tick(0.02f);
        Shows("Player_activate_wave: particles play");
    }
}
