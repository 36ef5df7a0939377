using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a fresh world from the start (host/), with PlayerPrefs in a temporary file.
public abstract class World : IDisposable
{
    protected const string BuildCannon = "tap 4 4\nclick TurretIcon(Clone)\nclick Confirm";
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    readonly StringWriter output = new StringWriter();

    protected World()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
        Console.SetOut(output);
        Host.Start();
    }

    // Runs commands, one a line, and returns what the host printed.
    protected string Play(string commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string line in commands.Split('\n'))
            Host.Exec(line);
        return output.ToString();
    }

    // Quitting saves PlayerPrefs, as Unity does; the new world reads them back.
    protected void Restart()
    {
        PlayerPrefs.Save();
        Host.Start();
    }

    // From the menu into the game scene, the tutorial already shown.
    protected void StartGame()
    {
        TutorialManager.instance.wasTutorialShown = true;
        Play("click Play");
    }

    protected static bool Enabled(string button) => Headless.Find(button).GetComponent<UnityEngine.UI.Button>().interactable;

    public void Dispose() => File.Delete(prefs);
}
