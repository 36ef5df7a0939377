/*
 * Checks the tutorial scene: its hint panels in order, the end message about five seconds after
 * Finish, the return to the menu as scene 1, and the grid's DrawPath and ClearGrid calls.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The tutorial scene and the grid's level-design calls.
public class TutorialTests : World
{
    [Fact]
    public void TutorialShowsItsPanelsInTurnThenEndsAndGoesBack()
    {
        string first = Play("click Play\nshow");
        Assert.True(TutorialManager.instance.wasTutorialShown);
        Assert.Contains("Hint1: Tap the wall icon, then tiles\nPanelText: Walls are built on the grid.", first);
        Assert.Contains("Hint2: Tap a wall\nPanelText: Turrets stand on walls.", Play("click Next\nshow"));
        string third = Play("click Next\nshow");
        Assert.Contains("Hint3: Pick a turret for it\nPanelText: Call the next wave when ready.", third);
        Assert.DoesNotContain("Hint2", third);
        Assert.Contains("WaveCounter: Wave 2", Play("click TutorialNextWave\nshow"));
        // EndText is still absent 4.5 seconds after Finish and appears by 5 seconds, together with
        // wasTutorialPassed.
        Assert.DoesNotContain("EndText", Play("click Finish\nwait 4.5\nshow"));
        Assert.False(TutorialManager.instance.wasTutorialPassed);
        Assert.Contains("EndText: Tutorial passed!", Play("wait 0.5\nshow"));
        Assert.True(TutorialManager.instance.wasTutorialPassed);
        Play("click BackToMenu");
        Assert.Equal(1, Headless.scene);
    }

    [Fact]
    public void DrawPathMarksTheLineAndClearGridRemovesTheTiles()
    {
        // Marking the tutorial as shown makes Play open the game instead of the tutorial.
        TutorialManager.instance.wasTutorialShown = true;
        Play("click Play\nclick WallIcon(Clone)");
        TutorialGridController.instance.DrawPath();
        string[] marked = Object.FindObjectsOfType<TileScript>().Where(t => t.GetComponent<Renderer>().sharedMaterial.name == "highlighted tile")
            .Select(t => t.gridPosition.x + "," + t.gridPosition.y).ToArray();
        // DrawPath marks tiles with the highlighted material, and the marked tiles are listed as
        // x,y in the order FindObjectsOfType returns them.
        Assert.Equal(new[] { "1,1", "2,1", "7,3", "8,3" }, marked);
        TutorialGridController.instance.ClearGrid();
        Assert.Empty(Object.FindObjectsOfType<TileScript>());
    }
}
