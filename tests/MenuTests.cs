/*
 * Drives the menu scene and checks the sound toggle, the wave-skip window, the choice between
 * tutorial and game, and the diamond store, including what survives a Restart. No constructor
 * starts the game, so each fact begins in the menu unless it calls StartGame. The diamond figures
 * trace a starting stock of 10.
 */
using System.Linq;
using TDSTK;
using UnityEngine;
using Xunit;

// The menu, its store and the progress it saves.
public class MenuTests : World
{
    [Fact]
    public void SoundButtonMutesTheGameAndKeepsTheChoice()
    {
        // The choice is checked across StartGame and Restart: play prints no "sound:" lines, and
        // after the restart the Off text and volume 0 come back.
        Assert.Contains("SoundText: Sound: Off", Play("click Sound\nshow"));
        StartGame();
        Assert.DoesNotContain("sound:", Play(BuildCannon + "\nwait 6"));
        Assert.True(GameControl.killCount > 0);
        Restart();
        Assert.Contains("SoundText: Sound: Off", Play("show"));
        Assert.Equal(0, AudioListener.volume);
        Assert.Contains("SoundText: Sound: On", Play("click Sound\nshow"));
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void SkipWindowStartsTheGameAtTheChosenWaveForDiamonds()
    {
        PassedWaveManager.instance.reachedWave = 2;
        TutorialManager.instance.wasTutorialShown = true;
        // With reachedWave 2, the counter stops at 3 after three + clicks. One − click and Confirm
        // then start the game at wave 2 and take 3 of the 10 diamonds, leaving 7.
        Assert.Contains("WaveCounter: 3", Play("click SkipWaves\nclick +\nclick +\nclick +\nshow"));
        Assert.Contains("WaveCounter: Wave 2", Play("click -\nclick Confirm\nshow"));
        Assert.Equal(7, CoinManager.instance.diamonds);
    }

    [Fact]
    public void FirstPlayStartsTheTutorialLaterOnesTheGame()
    {
        CoinManager.instance.diamonds = 2;
        // The first Play opens scene 3, the tutorial. After finishing it and going back, Play
        // opens scene 2, the game.
        Play("click Play");
        Assert.Equal(3, Headless.scene);
        Play("click Finish\nwait 5\nclick BackToMenu\nclick Play");
        Assert.Equal(2, Headless.scene);
    }

    [Fact]
    public void StoreBuysALockedTurretThenLevelsItUp()
    {
        CoinManager.instance.diamonds = 14;
        Assert.Contains("Tesla.Level: Locked", Play("show"));
        // The locked Tesla costs 5 diamonds (14 to 9) and its next level costs 3 (9 to 6). The
        // following price of 7 exceeds 6, so Buy shows as disabled.
        Play("click Tesla.Buy");
        Assert.Equal(9, CoinManager.instance.diamonds);
        string store = Play("click Tesla.Buy\nshow");
        Assert.Equal(6, CoinManager.instance.diamonds);
        Assert.Contains("Tesla.Level: LVL 2\nTesla.AS: +1%AS\nTesla.DMG: +1%DMG\nTesla.Cost: 7\n[Tesla.Buy] (disabled)", store);
        Turret tesla = Prefabs.turrets[1].GetComponent<Turret>();
        Assert.Equal(0.99f, tesla.cooldown, 4);
        Assert.Equal(2.02f, tesla.attackStats.damageMin, 4);
        Assert.Equal(2, new SaveLoadManager().LoadTurret("Tesla").storeLevel);
    }

    [Fact]
    public void StoreSkillOpensItsWindowAndUnlocksForDiamonds()
    {
        string window = Play("click Cannon.Skill1\nshow");
        Assert.Contains("<UpgradeIcon: frost>\nUpgradeName: Frost\nTooltip: Slows the enemies it hits.\nUpgradeCost: 3\n[UpgradeBuy]", window);
        Assert.DoesNotContain("UpgradeName", Play("click UpgradeClose\nshow"));
        // Both the close button and buying shut the window. Buying costs 3 diamonds (10 to 7),
        // saves skill1Unlocked and disables the store button.
        Assert.DoesNotContain("UpgradeName", Play("click Cannon.Skill1\nclick UpgradeBuy\nshow"));
        Assert.Equal(7, CoinManager.instance.diamonds);
        Assert.True(new SaveLoadManager().LoadTurret("Cannon").skill1Unlocked);
        Assert.False(Enabled("Cannon.Skill1"));
    }

    [Fact]
    public void ProgressComesBackAfterARestartInStoreAndGame()
    {
        CoinManager.instance.diamonds = 20;
        // 20 diamonds cover the cannon's next level (3) and its first skill (3). After Restart
        // both are read back from the save, so the built cannon has the raised stats and an
        // enabled Skill1 button.
        Play("click Cannon.Buy\nclick Cannon.Skill1\nclick UpgradeBuy");
        Restart();
        Assert.Contains("Cannon.Level: LVL 2", Play("show"));
        StartGame();
        string hud = Play(BuildCannon + "\nshow");
        Turret cannon = Object.FindObjectsOfType<Turret>().Single();
        Assert.Equal(0.99f, cannon.cooldown, 4);
        Assert.Equal(3.03f, cannon.attackStats.damageMin, 4);
        Assert.Contains("[Skill1]\n", hud);
    }
}
