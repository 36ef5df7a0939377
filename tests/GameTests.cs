/*
 * Runs the game scene through scripted input and checks its printed output and the state it
 * leaves: building walls and turrets, upgrading, selling, skills, waves, combat, game speed and
 * the popup. Play takes newline-separated commands such as click, tap x y, press, release, wait
 * seconds and show, and returns the text they produced. Map rows print fixed walls as #, built
 * walls as W and previewed tiles as +. Every fact starts the game in the constructor, with 100
 * coins as the coin asserts trace: a four-tile wall at $20 leaves 80.
 */
using System.Linq;
using TDSTK;
using UnityEngine;
using Xunit;

// The game scene.
public class GameTests : World
{
    public GameTests()
    {
        StartGame();
    }

    /// <summary>
    /// Single throws unless exactly one turret is alive, so the facts that use this build only one.
    /// </summary>
    static Turret PlacedTurret => Object.FindObjectsOfType<Turret>().Single();

    [Fact]
    public void WallLineIsPreviewedPaidAndBuilt()
    {
        // The WallIcon(Clone) click picks the wall tool, and the taps at (4,1) and (7,1) preview
        // the four tiles between them for $20, which is $5 a tile.
        string preview = Play("click WallIcon(Clone)\ntap 4 1\ntap 7 1\nshow");
        Assert.Contains("<WallIcon(Clone): highlight>", preview);
        Assert.Contains("Cost: -$20", preview);
        Assert.Contains("\n#...++++.#\n", preview);
        // Confirming pays the previewed cost: 100 − 20 leaves 80.
        Assert.Contains("\n#...WWWW.#\n", Play("click Confirm\nshow"));
        Assert.Equal(80, CoinManager.instance.coins);
        // A single tap previews one tile, and Cancel drops it without charging.
        Assert.Contains("\n#...WWWW+#\n", Play("click WallIcon(Clone)\ntap 8 1\nshow"));
        Assert.Contains("\n#...WWWW.#\n", Play("click Cancel\nshow"));
    }

    [Fact]
    public void SelectingAWallShowsTurretIconsOrTheTurretsOptions()
    {
        string fixedWall = Play("tap 4 4\nshow");
        Assert.Contains("<Highlight: highlight>", fixedWall);
        Assert.Contains("[TurretIcon(Clone)]\n<Icon: cannon>\n[TurretIcon(Clone)] (disabled)\n<Icon: tesla>", fixedWall);
        Assert.DoesNotContain("[Sell]", fixedWall);
        // Once the cannon stands on the fixed wall, the same selection shows the turret's skill,
        // upgrade, sell and range options instead of the turret icons.
        string turretWall = Play("click TurretIcon(Clone)\nclick Confirm\nshow");
        Assert.Contains("<Skill1: frost>", turretWall);
        Assert.Contains("[Upgrade]\n[Sell]", turretWall);
        Assert.Contains("<RangeIndicator: range>", turretWall);
        Assert.DoesNotContain("TurretIcon", turretWall);
        Assert.Equal(6, Headless.Find("RangeIndicator").transform.localScale.x);
    }

    [Fact]
    public void TurretIsBoughtForItsPriceAndPlacedOnTheWall()
    {
        // Tapping the fixed wall at (4,4) and picking the first icon shows the $30 price.
        // Confirming leaves 70 coins, and the turret stands at world x 4, z 4, one unit up.
        Assert.Contains("Cost: $30", Play("tap 4 4\nclick TurretIcon(Clone)\nshow"));
        Assert.Contains("\n###.1##..#\n", Play("click Confirm\nshow"));
        Assert.Equal(70, CoinManager.instance.coins);
        Assert.Equal(new Vector3(4, 1, 4), PlacedTurret.transform.position);
    }

    [Fact]
    public void UpgradeRaisesTheLevelUpToThree()
    {
        Play(BuildCannon);
        Turret turret = PlacedTurret;
        float damage = turret.attackStats.damageMin, cooldown = turret.cooldown, range = turret.range;
        // Level 2 costs $20, so coins go from 70 to 50, and the stats are checked as ratios of the
        // level-1 values read just before.
        Assert.Contains("Cost: -$20", Play("click Upgrade\nshow"));
        Play("click Confirm");
        Assert.Equal(2, turret.currentLevel);
        Assert.Equal(50, CoinManager.instance.coins);
        Assert.Equal(damage * 2.8f, turret.attackStats.damageMin, 4);
        Assert.Equal(cooldown * 0.85f, turret.cooldown, 4);
        Assert.Equal(range * 1.3f, turret.range, 4);
        Assert.Equal(30, turret.sellCost);
        Assert.True(turret.models[1].gameObject.activeSelf && !turret.models[0].gameObject.activeSelf);
        // Refills the coins so that level 3 is affordable; at that level the Upgrade button is
        // gone.
        CoinManager.instance.coins = 100;
        Assert.DoesNotContain("[Upgrade]", Play("click Upgrade\nclick Confirm\nshow"));
        Assert.Equal(3, turret.currentLevel);
    }

    [Fact]
    public void SellingRefundsTheTurretThenTheWall()
    {
        // A one-tile wall ($5) and a cannon ($30) leave 65. Selling the turret refunds $10 (75),
        // and then selling the bare wall refunds its $5 (80).
        Play("click WallIcon(Clone)\ntap 4 1\nclick Confirm\ntap 4 1\nclick TurretIcon(Clone)\nclick Confirm");
        Assert.Contains("Cost: +$10", Play("click Sell\nshow"));
        Play("click Confirm");
        Assert.Equal(75, CoinManager.instance.coins);
        Assert.Empty(Object.FindObjectsOfType<Turret>());
        Assert.Contains("\n#........#\n#.########", Play("tap 4 1\nclick Sell\nclick Confirm\nshow"));
        Assert.Equal(80, CoinManager.instance.coins);
    }

    [Fact]
    public void UnlockedSkillIsBoughtInGameAndTicked()
    {
        // Unlocks the first skill on the prefab before building, so the built cannon offers it.
        // Buying the skill takes $15 (70 to 55) and then disables its button.
        Prefabs.turrets[0].GetComponent<Turret>().skillsUnlocked[0] = true;
        Play(BuildCannon);
        Assert.True(Enabled("Skill1"));
        Assert.Contains("<Tick1: tick>", Play("click Skill1\nclick Confirm\nshow"));
        Assert.Equal(55, CoinManager.instance.coins);
        Assert.Equal(0.5f, PlacedTurret.attackStats.effect.slow);
        Assert.False(Enabled("Skill1"));
    }

    [Fact]
    public void WavesComeOnATimerAndOnDemand()
    {
        string first = Play("show");
        Assert.Contains("WaveCounter: Wave 1", first);
        Assert.Contains("<NextWaveEffect1: haste>", first);
        string second = Play("click NextWave\nshow");
        Assert.Contains("WaveCounter: Wave 2", second);
        Assert.Contains("<WaveEffect1: haste>", second);
        // Twenty seconds without input bring wave 3, while reachedWave stays one behind at 2.
        Assert.Contains("WaveCounter: Wave 3", Play("wait 20\nshow"));
        Assert.Equal(2, PassedWaveManager.instance.reachedWave);
    }

    [Fact]
    public void TurretTurnsToEnemiesAndKillsThemForCoins()
    {
        string output = Play(BuildCannon + "\nwait 8");
        Assert.Contains("sound: shot", output);
        Assert.True(GameControl.killCount > 0);
        // Each kill adds $5 on top of the 70 left after buying the cannon.
        Assert.Equal(70 + 5 * GameControl.killCount, CoinManager.instance.coins);
        Assert.NotEqual(Quaternion.identity, PlacedTurret.turretObj.rotation);
    }

    [Fact]
    public void SpeedButtonRunsTimeFasterOnlyWhileHeld()
    {
        Play("press Speed");
        Assert.Equal(1.5f, Time.timeScale);
        Play("release Speed");
        Assert.Equal(1f, Time.timeScale);
        // With time stopped, pressing Speed leaves the scale at 0. A scene load restores 1 once
        // Headless.Frame reaches the end of the frame.
        Time.timeScale = 0;
        Play("press Speed");
        Assert.Equal(0f, Time.timeScale);
        Time.timeScale = 1;
        Play("press Speed");
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        Headless.Frame();
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PlacePanelPressClicksTheTileUnderIt()
    {
        Assert.Contains("\n#...+....#\n", Play("click WallIcon(Clone)\npress PlacePanel 4 1\nshow"));
    }

    [Fact]
    public void PlayerSpawnerPlacesTheChosenTank()
    {
        Assert.Contains("\n#.......T#\n", Play("show"));
    }

    [Fact]
    public void PopupShowsAMessageForASecond()
    {
        // Tile (1,0) takes no wall, and the popup text is gone again one second later.
        Assert.Contains("PopupMessage: Can't build here", Play("click WallIcon(Clone)\ntap 1 0\nshow"));
        Assert.DoesNotContain("PopupMessage", Play("wait 1\nshow"));
    }
}
