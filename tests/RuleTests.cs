/*
 * Checks the rules the game rests on, one fact each: which wall lines the route check refuses,
 * wall cost under an enemy, HUD buttons tied to selection and coins, store prices and skill
 * levels, turret saves, the skip window's limits, each way BuySkill combines stats, a chained shot
 * and the end of the tutorial queue. Facts that need the game scene call StartGame themselves. The
 * others start in the menu or work on prefab components directly.
 */
using System.Linq;
using TDSTK;
using UnityEngine;
using Xunit;

// The rules the game rests on.
public class RuleTests : World
{
    [Fact]
    public void RouteCheckRefusesOnlyWallsThatCutEveryRoute()
    {
        StartGame();
        TutorialGridController grid = TutorialGridController.instance;
        // A refused tap shows the one-second popup, so later steps wait a second before checking
        // for a fresh message or for none.
        Play("click WallIcon(Clone)");
        // (5,7) and (1,0) are refused, and a refused single tap leaves wallBuildingPath empty.
        Assert.Contains("Can't build here", Play("tap 5 7\nshow"));
        Assert.Contains("Can't build here", Play("wait 1\ntap 1 0\nshow"));
        Assert.Empty(grid.wallBuildingPath);
        // (1,2) alone is allowed and joins the path, but adding (2,2) is refused, so the path
        // keeps only (1,2).
        Assert.DoesNotContain("Can't build here", Play("wait 1\ntap 1 2\nshow"));
        Assert.Contains("Can't build here", Play("tap 2 2\nshow"));
        Assert.Equal(new[] { new Vector2(1, 2) }, grid.wallBuildingPath);
        // The line from (2,5) to (2,3) is refused. gameMatrix shows a fixed wall at [2][4] between
        // the two taps and an empty tile at [2][3].
        Assert.Contains("Can't build here", Play("click Cancel\nclick WallIcon(Clone)\ntap 2 5\ntap 2 3\nshow"));
        Assert.Equal(TutorialGridController.SquareType.fixedWall, grid.gameMatrix[2][4]);
        Assert.Equal(TutorialGridController.SquareType.empty, grid.gameMatrix[2][3]);
    }

    [Fact]
    public void WallCostSkipsTilesUnderAnEnemy()
    {
        StartGame();
        // Freezes the first spawned enemy at world x 5, z 1, on grid tile (5,1).
        UnitAI enemy = UnitSpawner.instance.units[0];
        enemy.moveSpeed = 0;
        enemy.transform.position = new Vector3(5, 0, 1);
        // The line from (4,1) to (7,1) has four tiles, but the one under the enemy is skipped.
        // Three tiles at $5 cost $15, leaving 85, and the map shows e on the skipped tile.
        Assert.Contains("Cost: -$15", Play("click WallIcon(Clone)\ntap 4 1\ntap 7 1\nshow"));
        Assert.Contains("\n#...WeWW.#\n", Play("click Confirm\nshow"));
        Assert.Equal(85, CoinManager.instance.coins);
    }

    [Fact]
    public void HudShowsSellByWallAndConfirmByCoins()
    {
        StartGame();
        Assert.Contains("[Sell]", Play("click WallIcon(Clone)\ntap 4 1\nclick Confirm\ntap 4 1\nshow"));
        // 29 coins are one short of the $30 turret, so Confirm is disabled. After raising the
        // coins to 30, the short wait lets frames run before the check.
        CoinManager.instance.coins = 29;
        Play("click Cancel\ntap 4 4\nclick TurretIcon(Clone)");
        Assert.False(Enabled("Confirm"));
        CoinManager.instance.coins = 30;
        Play("wait 0.1");
        Assert.True(Enabled("Confirm"));
    }

    [Fact]
    public void StoreCostFollowsTheLevelAndSkillsTheirRequiredLevel()
    {
        // Cannon levels cost 3 and then 7 diamonds (100 − 3 − 7 = 90), and the shown next price
        // goes from 7 to 12. Skill2 opens at level 2 and Skill3 at level 3.
        CoinManager.instance.diamonds = 100;
        Assert.False(Enabled("Cannon.Skill2"));
        Assert.Contains("Cannon.Cost: 7", Play("click Cannon.Buy\nshow"));
        Assert.True(Enabled("Cannon.Skill2"));
        Assert.False(Enabled("Cannon.Skill3"));
        Assert.Contains("Cannon.Cost: 12", Play("click Cannon.Buy\nshow"));
        Assert.True(Enabled("Cannon.Skill3"));
        Assert.Equal(90, CoinManager.instance.diamonds);
    }

    [Fact]
    public void SaveRoundTripsATurretAndAnUnsavedNameGivesNull()
    {
        SaveLoadManager saves = new SaveLoadManager();
        Turret cannon = Prefabs.turrets[0].GetComponent<Turret>();
        // Only cooldown, level, skill2 and damageMax are changed, so damageMin comes back as the
        // prefab's 3. A name never saved loads as null.
        cannon.cooldown = 0.5f;
        cannon.storeLevel = 4;
        cannon.skill2Unlocked = true;
        cannon.attackStats.damageMax = 9;
        saves.Save(cannon);
        SaveLoadManager.TurretSerializable loaded = saves.LoadTurret("Cannon");
        Assert.Equal((0.5f, 4, false, true, 3f, 9f), (loaded.cooldown, loaded.storeLevel, loaded.skill1Unlocked, loaded.skill2Unlocked, loaded.damageMin, loaded.damageMax));
        Assert.Null(saves.LoadTurret("Mortar"));
    }

    [Fact]
    public void SkipWindowClampsCancelsAndNeedsDiamonds()
    {
        PassedWaveManager.instance.reachedWave = 1;
        Assert.Contains("WaveCounter: 1", Play("click SkipWaves\nclick -\nshow"));
        SkipWaveWindow window = Object.FindObjectsOfType<SkipWaveWindow>().Single();
        Assert.Contains("WaveCounter: 2", Play("click +\nclick +\nshow"));
        Play("click Cancel");
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(0, window.wavesToSkip);
        CoinManager.instance.diamonds = 2;
        Assert.Contains("WaveCounter: 1\nDiamondCost: 3\n[+]\n[-]\n[Confirm]\n", Play("click SkipWaves\nshow"));
        Assert.Contains("WaveCounter: 2\nDiamondCost: 3\n[+]\n[-]\n[Confirm] (disabled)", Play("click +\nshow"));
    }

    [Fact]
    public void BuySkillAppliesEachEffectAndStatUpgradeType()
    {
        Turret turret = Prefabs.turrets[0].GetComponent<Turret>();
        Effect slow = new Effect { slow = 0.2f, duration = 1 };
        // damageMin goes 3 + 1 = 4 by add, then × 2 = 8 by multiply. The $10 cost takes coins from
        // 100 to 90, and the overriding effect is the very instance passed in.
        turret.BuySkill(new UpgradeStats { effectUpgradeType = UpgradeStats.EffectUpgrade.overrid, effect = slow, attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.add, attackStats = new AttackStats { damageMin = 1 }, cost = 10 });
        Assert.Same(slow, turret.attackStats.effect);
        Assert.Equal(4, turret.attackStats.damageMin);
        Assert.Equal(90, CoinManager.instance.coins);
        turret.BuySkill(new UpgradeStats { effectUpgradeType = UpgradeStats.EffectUpgrade.add, effect = slow, attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.multiply, attackStats = new AttackStats { damageMin = 2 } });
        // add sums slow 0.2 + 0.2 = 0.4, and the next multiply doubles it to 0.8.
        Assert.Equal(0.4f, turret.attackStats.effect.slow, 4);
        Assert.Equal(8, turret.attackStats.damageMin);
        Assert.Equal(4.5f, turret.attackStats.damageMax);
        turret.BuySkill(new UpgradeStats { effectUpgradeType = UpgradeStats.EffectUpgrade.multiply, effect = new Effect { slow = 2 }, attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.add, attackStats = new AttackStats() });
        Assert.Equal((0.8f, 2f), (turret.attackStats.effect.slow, turret.attackStats.effect.duration));
        AttackStats fixedStats = new AttackStats { damageMin = 1 };
        // overrid for stats installs the passed instance itself, and addNew puts the effect in the
        // effects list.
        turret.BuySkill(new UpgradeStats { effectUpgradeType = UpgradeStats.EffectUpgrade.addNew, effect = slow, attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.overrid, attackStats = fixedStats });
        Assert.Same(fixedStats, turret.attackStats);
        Assert.Equal(new[] { slow }, turret.effects);
    }

    [Fact]
    public void ChainedShotHitsASecondEnemy()
    {
        // storeLevel 1 makes the Tesla, the second turret icon, buyable. The 1.5-second wait lets
        // enemies arrive before it is built.
        Turret tesla = Prefabs.turrets[1].GetComponent<Turret>();
        tesla.storeLevel = 1;
        StartGame();
        Play("wait 1.5\ntap 4 4\nclick TurretIcon(Clone) 2\nclick Confirm");
        Object.FindObjectsOfType<Turret>().Single().BuySpecialSkill(1);
        Play("wait 0.6");
        // After 0.6 seconds two enemies are below 10 hit points, so the special skill's damage
        // reached a second enemy.
        Assert.Equal(2, UnitSpawner.instance.units.Count(u => u.hitPoint < 10));
    }

    [Fact]
    public void TutorialQueueRunningOutOnlyHidesTheLastPanel()
    {
        // Three Next clicks run the queue out, and the panel text disappears.
        Play("click Play\nclick Next\nclick Next\nclick Next");
        Assert.DoesNotContain("PanelText", Play("show"));
        Assert.Empty(TutorialController.instance.tutorialQueue);
        // One more OnNext on the empty queue has to return without throwing.
        TutorialController.instance.OnNext(null);
    }
}
