using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game from the example's scenes with a fresh data folder; the tests give the player's input
/// through the example's commands, and the scenes' animators play the states to their ends.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh folder per test under the temp path, so no test reads saves or settings left by
    /// another.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured here so Dispose can restore it; a test that sets CurrentCulture would otherwise
    /// change how later tests format numbers.
    /// </summary>
    private readonly CultureInfo culture = CultureInfo.CurrentCulture;

    protected GameTest()
    {
        Session.Start(dataPath);
    }

    public void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        // Copied into a list before Host.Reset, so the assertion below still sees the errors this
        // test logged.
        var errors = Host.errors.ToList();
        Host.Reset();
        Directory.Delete(dataPath, true);
        // Asserted last, so a test that logged errors still resets the host and deletes its
        // folder.
        Assert.Empty(errors);
    }

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines) Session.Run(line);
    }

    /// <summary>From the main menu: an empty slot, the intro clicked through, the first map loaded.</summary>
    protected static void StartNewGame()
    {
        Run("wait 8", "click Start", "wait 0.5", "click Slot0", "wait 0.5");
        // At most 20 clicks, so an intro that never reaches the lab ends the loop instead of
        // hanging the run.
        for (int i = 0; i < 20 && Engine.Instance.currentSceneIndex != SceneIndex.OriginalLab; i++)
            Run("press Mouse0", "wait 0.5");
        Run("wait 0.5");
    }

    /// <summary>Launches the game again on the same data folder and continues the game in slot 0.</summary>
    protected void ContinueGame()
    {
        // Same folder as the first launch, so the game loads the saves that launch wrote.
        Session.Start(dataPath);
        Run("wait 8", "click Start", "wait 0.5", "click Slot0", "wait 1");
    }

    protected static Player Player => Engine.player;

    protected static T Find<T>(string name = null) where T : Component
    {
        // First throws when no component matches, which fails the test at the lookup.
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);
    }

    /// <summary>Puts the player at a point and runs a frame, so triggers see him there.</summary>
    protected static void Place(float x, float y = 0)
    {
        Player.transform.position = new Vector3(x, y);
        Host.Step();
    }

    /// <summary>Stands at a machine, lets it rise, uses it with E and lets its use play to the end.</summary>
    protected static void UseMachine(float x)
    {
        Place(x);
        Run("wait 1.1", "press E", "wait 2.1");
    }

    protected static Animator AnimatorOf(Component owner) => owner.GetComponentInChildren<Animator>();

    /// <summary>Whether the animator plays the named state.</summary>
    protected static bool Plays(Animator animator, string state) => animator.GetCurrentAnimatorStateInfo(0).IsName(state);
}
