// Part of the start: the prefabs and the three scenes a Unity project would hold, built in code
// with the values an inspector would hold. Sprites and sounds are named blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using TDSTK;
using TDSTK_UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shared assets. Build must run before any scene is loaded, because Scenes.Menu and Scenes.Level
/// read these static fields and dereference them.
/// </summary>
public static class Prefabs
{
    public static GameObject tile, wall, previewWall, turretIcon, wallIcon, enemy, tankModel;
    /// <summary>
    /// The order is used by index: 0 is the Cannon and 1 is the Tesla, and Scenes.Menu builds one
    /// store entry for each by those indices.
    /// </summary>
    public static List<GameObject> turrets;
    /// <summary>
    /// Tiles start with normalTile as their shared material; Level hands both materials to the grid
    /// as its normal and highlighted materials.
    /// </summary>
    public static Material normalTile, highlightedTile;

    // Assets, made once a world: they are kept across scene loads.
    public static void Build()
    {
        normalTile = new Material { name = "tile" };
        highlightedTile = new Material { name = "highlighted tile" };
        tile = Headless.Prefab("Tile");
        tile.AddComponent<TileScript>();
        // A flat collider one unit square, so a raycast from TDSTouchInput.OnPlace can hit the
        // tile and send OnMouseDown to its TileScript.
        tile.AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1);
        tile.AddComponent<Renderer>().sharedMaterial = normalTile;

        wall = Headless.Prefab("Wall");
        WallScript wallScript = wall.AddComponent<WallScript>();
        wallScript.highlight = Scenes.Img("Highlight", wall.transform, "highlight").gameObject;
        wallScript.rangeIndicator = Scenes.Img("RangeIndicator", wall.transform, "range").gameObject;
        wallScript.spawnPos = new Vector3(0, 1, 0);
        // A default box is one unit high, so a centre raised by 0.5 makes it span from y 0 to y 1,
        // standing on the tile rather than half below it.
        wall.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);

        previewWall = Headless.Prefab("PreviewWall");
        // The preview needs its own Renderer, because TileScript.SetTransparentWallColor finds it
        // with GetComponent<Renderer>.
        previewWall.AddComponent<Renderer>().sharedMaterial = new Material { name = "preview" };

        turretIcon = Icon("TurretIcon");
        // The Icon child image is given no sprite here; TurretIconScript receives it as its icon.
        turretIcon.AddComponent<TurretIconScript>().icon = Scenes.Img("Icon", turretIcon.transform, null);
        wallIcon = Icon("WallIcon");
        Scenes.Img("Icon", wallIcon.transform, "wall");
        // This is added after Icon has put a Button and an Image on the root, since
        // WallIconScript.Awake looks both up with GetComponent on the same object.
        wallIcon.AddComponent<WallIconScript>();

        enemy = Headless.Prefab("Enemy");
        UnitAI unit = enemy.AddComponent<UnitAI>();
        unit.unitName = "Creep";
        unit.reward = 5;
        tankModel = Headless.Prefab("TankModel");

        // Cannon: store level 1 and base damage 3, which gives damage from 3 to 4.5. Tesla below:
        // store level 0 and damage from 2 to 3.
        Turret cannon = Turret("Cannon", 1, 3);
        cannon.skill1 = Skill(cannon, "Frost", 15, s =>
        {
            s.effectUpgradeType = UpgradeStats.EffectUpgrade.overrid;
            s.effect = new Effect { icon = Scenes.Sprite("frost"), duration = 2, slow = 0.5f };
            s.attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.add;
        });
        // Power scales both damage bounds by 1.5 and the cooldown by 0.8.
        cannon.skill2 = Skill(cannon, "Power", 20, s =>
        {
            s.effectUpgradeType = UpgradeStats.EffectUpgrade.multiply;
            s.attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.multiply;
            s.attackStats = new AttackStats { damageMin = 1.5f, damageMax = 1.5f };
            s.changesCooldown = true;
            s.cooldownMultiplier = 0.8f;
        });
        cannon.skill3 = Skill(cannon, "Twin", 25, s =>
        {
            s.effectUpgradeType = UpgradeStats.EffectUpgrade.add;
            s.attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.add;
            s.addsNewShootPoint = true;
        });
        Turret tesla = Turret("Tesla", 0, 2);
        // Chain raises chainIncrease by one. ShootObject.Shoot jumps a shot on to chainCount
        // further units.
        tesla.skill1 = Skill(tesla, "Chain", 15, s =>
        {
            s.effectUpgradeType = UpgradeStats.EffectUpgrade.add;
            s.attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.add;
            s.chainIncrease = 1;
        });
        tesla.skill2 = Skill(tesla, "Burn", 20, s =>
        {
            s.effectUpgradeType = UpgradeStats.EffectUpgrade.addNew;
            s.effect = new Effect { icon = Scenes.Sprite("burn"), duration = 3, damagePerSecond = 2 };
            s.attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.add;
        });
        tesla.skill3 = Skill(tesla, "Reach", 25, s =>
        {
            s.effectUpgradeType = UpgradeStats.EffectUpgrade.add;
            // Reach replaces the attack stats outright with 4 to 6 damage, a 0.2 crit chance and a
            // crit multiplier of 2, and scales range by 1.5.
            s.attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.overrid;
            s.attackStats = new AttackStats { damageMin = 4, damageMax = 6, critChance = 0.2f, critMultiplier = 2 };
            s.changesRange = true;
            s.rangeModifier = 1.5f;
        });
        turrets = new List<GameObject> { cannon.gameObject, tesla.gameObject };
    }

    static GameObject Icon(string name)
    {
        GameObject icon = Headless.Prefab(name);
        icon.AddComponent<Button>();
        icon.AddComponent<Image>().sprite = Scenes.Sprite("highlight");
        return icon;
    }

    // A turret with three models, each with a shoot point; the first model shows.
    static Turret Turret(string name, int storeLevel, float damage)
    {
        GameObject obj = Headless.Prefab(name);
        Turret turret = obj.AddComponent<Turret>();
        turret.unitName = name;
        turret.icon = Scenes.Sprite(name.ToLower());
        turret.storeLevel = storeLevel;
        turret.attackStats = new AttackStats { damageMin = damage, damageMax = damage * 1.5f, critChance = 0.1f, critMultiplier = 2 };
        turret.shootSound = new AudioClip { name = "shot" };
        turret.shootObject = Headless.Prefab("Shot");
        turret.shootObject.AddComponent<ShootObject>();
        turret.blankShootObject = Headless.Prefab("BlankShot");
        turret.blankShootObject.AddComponent<ShootObject>();
        turret.upgradeCost = 30;
        turret.sellCost = 10;
        turret.upgradeCosts = new[] { 0, 20, 40 };
        // One level requirement per skill: skill 1 at level 1, skill 2 at 2, skill 3 at 3.
        turret.skill1LevelRequired = 1;
        turret.skill2LevelRequired = 2;
        turret.skill3LevelRequired = 3;
        turret.models = new TurretModelReplacement[3];
        for (int i = 0; i < 3; i++)
        {
            // Each model holds a Head with a ShootPoint half a unit ahead on local z. The models
            // are named Model1 to Model3 from i + 1.
            TurretModelReplacement model = Scenes.Add<TurretModelReplacement>("Model" + (i + 1), obj.transform);
            model.turretObject = Scenes.Obj("Head", model.transform);
            model.shootPointList.Add(Scenes.Obj("ShootPoint", model.turretObject, new Vector3(0, 0, 0.5f)));
            model.gameObject.SetActive(i == 0);
            turret.models[i] = model;
        }
        return turret;
    }

    /// <summary>
    /// The skill lives on a child object named after it. StoreEntry later reads that object's name
    /// as the skill's store name, for example "Frost". The set callback runs after icon and cost
    /// are filled in, so it only has to set the rest.
    /// </summary>
    static UpgradeStats Skill(Turret turret, string name, int cost, Action<UpgradeStats> set)
    {
        UpgradeStats skill = Scenes.Add<UpgradeStats>(name, turret.transform);
        skill.icon = Scenes.Sprite(name.ToLower());
        skill.cost = cost;
        set(skill);
        return skill;
    }
}

/// <summary>
/// Builders for the three scenes, which Host.Start registers as scenes 1 to 3, plus small helpers
/// that make named child objects.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// A null parent leaves the object at the root. The position is local and defaults to zero.
    /// </summary>
    public static Transform Obj(string name, Transform parent, Vector3 position = default)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent);
        obj.transform.localPosition = position;
        return obj.transform;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Obj(name, parent).gameObject.AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// Buttons made without a callback, such as UpgradeBuy, Upgrade and Sell, get no listener here.
    /// </summary>
    public static Button Btn(string name, Transform parent, UnityAction onClick = null)
    {
        Button button = Add<Button>(name, parent);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    public static Image Img(string name, Transform parent, string sprite)
    {
        Image image = Add<Image>(name, parent);
        image.sprite = sprite == null ? null : Sprite(sprite);
        return image;
    }

    /// <summary>
    /// Each call makes a new blank sprite, so two calls with the same name give two distinct
    /// objects.
    /// </summary>
    public static Sprite Sprite(string name) => new Sprite { name = name };

    // Scene 1: the persistent managers, sound, Play, the skip-wave window behind SkipWaves, and the store.
    public static void Menu()
    {
        // PassedWaveManager lives in the menu scene; UnitSpawner.Start in the game scene reads its
        // wavesToSkip. CoinManager, AudioManager and TankManager keep their first instance across
        // loads, so when the menu is built again their new copies destroy themselves in Awake.
        Add<PassedWaveManager>("PassedWaveManager");
        TurretManager turretManager = Add<TurretManager>("TurretManager");
        // A copy of the prefab list, with the matching Turret components in the same order.
        turretManager.turretPrefabs = Prefabs.turrets.ToList();
        turretManager.turrets = Prefabs.turrets.Select(t => t.GetComponent<Turret>()).ToList();
        Add<TutorialManager>("TutorialManager");
        Add<CoinManager>("CoinManager");
        Add<AudioManager>("AudioManager");
        TankManager tankManager = Add<TankManager>("TankManager");
        // The Tank is a child of TankManager, so it persists together with its root. As the only
        // entry it sits at index 0, which is currentTank's default.
        Tank tank = Add<Tank>("Tank", tankManager.transform);
        tank.modelToSpawn = Prefabs.tankModel;
        tankManager.tanks.Add(tank);
        DemoUIMenu menu = Add<DemoUIMenu>("Menu");

        Button sound = Btn("Sound", null);
        Label("SoundText", sound.transform);
        sound.gameObject.AddComponent<SoundToggle>();

        // The skip window costs 3 diamonds per wave, and its counter starts at "1". The
        // DiamondCost label is written once from diamondCost at build time.
        SkipWaveWindow skip = Add<SkipWaveWindow>("SkipWaveWindow");
        skip.diamondCost = 3;
        skip.waveCounter = Label("WaveCounter", skip.transform, "1");
        Label("DiamondCost", skip.transform, "" + skip.diamondCost);
        Btn("+", skip.transform, skip.Increment);
        Btn("-", skip.transform, skip.Decrement);
        skip.confirmButton = Btn("Confirm", skip.transform, skip.Confirm);
        Btn("Cancel", skip.transform, skip.Cancel);
        // Hidden at start; only the SkipWaves button shows it.
        skip.gameObject.SetActive(false);
        // DemoUIMenu.PlayButton loads scene 3 until the tutorial was shown, and scene 2 after
        // that.
        Btn("Play", null, menu.PlayButton);
        Btn("SkipWaves", null, () => skip.gameObject.SetActive(true));

        UpgradeCenter store = Add<UpgradeCenter>("Store");
        store.fullText = Label("Full", store.transform, "Everything bought").gameObject;
        store.upgradeStats = Add<UpgradeStats>("StoreUpgrade", store.transform);
        store.upgradeStats.effectUpgradeType = UpgradeStats.EffectUpgrade.add;
        store.upgradeStats.attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.multiply;
        // Each store purchase multiplies both damage bounds by 1.01 and the cooldown by 0.99. For
        // example, a damage of 3 becomes 3.03.
        store.upgradeStats.attackStats = new AttackStats { damageMin = 1.01f, damageMax = 1.01f };
        store.upgradeStats.changesCooldown = true;
        store.upgradeStats.cooldownMultiplier = 0.99f;
        // The upgrade window and its labels start hidden. UpgradeClose calls CloseUpgradeWindow,
        // and UpgradeBuy gets no listener here.
        Transform window = Obj("UpgradeWindow", store.transform);
        store.upgradeWindow = window.gameObject;
        store.windowIcon = Img("UpgradeIcon", window, null);
        store.upgradeNameText = Label("UpgradeName", window);
        store.tooltipText = Label("Tooltip", window);
        store.buyUpgradeCostText = Label("UpgradeCost", window);
        store.buyUpgradeButton = Btn("UpgradeBuy", window);
        Btn("UpgradeClose", window, store.CloseUpgradeWindow);
        window.gameObject.SetActive(false);
        // Three tooltips per turret, in skill order.
        store.upgradableTurrets = new[]
        {
            StoreEntry(store.transform, Prefabs.turrets[0], "Slows the enemies it hits.", "Hits harder, fires faster.", "Fires at a second enemy too."),
            StoreEntry(store.transform, Prefabs.turrets[1], "The shot jumps on to one more enemy.", "Sets the enemies on fire.", "Reaches further, hits harder.")
        };
        Popup();
    }

    /// <summary>
    /// Every object is named with the turret's unitName as a prefix, for example "Cannon.Buy" or
    /// "Tesla.Skill2Lock". The tooltips must hold at least three entries, or indexing them fails. A
    /// turret costs 5 at first, and its skills cost 3, 4 and 5.
    /// </summary>
    static UpgradableTower StoreEntry(Transform parent, GameObject prefab, params string[] tooltips)
    {
        Turret turret = prefab.GetComponent<Turret>();
        string name = turret.unitName;
        UpgradableTower entry = Add<UpgradableTower>(name, parent);
        Transform t = entry.transform;
        entry.turret = turret;
        entry.initialCost = 5;
        entry.turretIcon = Img(name + ".Icon", t, null);
        entry.turretLock = Img(name + ".Lock", t, "lock").gameObject;
        entry.levelText = Label(name + ".Level", t);
        entry.asText = Label(name + ".AS", t);
        entry.dmgText = Label(name + ".DMG", t);
        entry.costText = Label(name + ".Cost", t);
        entry.buyButton = Btn(name + ".Buy", t);
        Button[] buttons = new Button[3];
        GameObject[] locks = new GameObject[3];
        Text[] levels = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            buttons[i] = Btn(name + ".Skill" + (i + 1), t);
            // Btn gives only a Button, so each skill button also gets an Image.
            buttons[i].gameObject.AddComponent<Image>();
            locks[i] = Img(name + ".Skill" + (i + 1) + "Lock", t, "lock").gameObject;
            levels[i] = Label(name + ".Skill" + (i + 1) + "Level", t);
        }
        entry.skill1Button = buttons[0];
        entry.skill2Button = buttons[1];
        entry.skill3Button = buttons[2];
        entry.skill1LockedImage = locks[0];
        entry.skill2LockedImage = locks[1];
        entry.skill3LockedImage = locks[2];
        entry.skill1LevelReq = levels[0];
        entry.skill2LevelReq = levels[1];
        entry.skill3LevelReq = levels[2];
        // The store names each skill by the name of its UpgradeStats object, as set in
        // Prefabs.Skill.
        entry.skill1UpName = turret.skill1.gameObject.name;
        entry.skill2UpName = turret.skill2.gameObject.name;
        entry.skill3UpName = turret.skill3.gameObject.name;
        entry.skill1Tooltip = tooltips[0];
        entry.skill2Tooltip = tooltips[1];
        entry.skill3Tooltip = tooltips[2];
        entry.skill1Cost = 3;
        entry.skill2Cost = 4;
        entry.skill3Cost = 5;
        return entry;
    }

    /// <summary>
    /// Both Menu and Level call this, so each scene has its own popup with an icon and a message
    /// label.
    /// </summary>
    static void Popup()
    {
        UiPopup popup = Add<UiPopup>("Popup");
        popup.icon = Img("PopupIcon", popup.transform, null);
        Label("PopupMessage", popup.transform);
    }

    // Scene 2: the grid, the HUD, the waves, the speed button, the place panel and the player unit.
    public static void Level()
    {
        Add<Camera>("Main Camera");
        Add<EventSystem>("EventSystem");
        TutorialGridController grid = Add<TutorialGridController>("Grid");
        grid.xSize = 10;
        grid.ySize = 8;
        grid.wallCost = 5;
        grid.entrancePoints = new[] { new Vector2(5, 7) };
        grid.exitPoints = new[] { new Vector2(1, 0) };
        grid.tilePrefab = Prefabs.tile;
        grid.wallPrefab = Prefabs.wall;
        grid.transparentWallPrefab = Prefabs.previewWall;
        // With initOnStart set, the grid builds itself in its own Start.
        grid.initOnStart = true;
        grid.startTile = Obj("StartTile", grid.transform, new Vector3(1, 0, 1)).gameObject;
        grid.endTile = Obj("EndTile", grid.transform, new Vector3(8, 0, 3)).gameObject;
        grid.normalGridMaterial = Prefabs.normalTile;
        grid.highlightedGridMaterial = Prefabs.highlightedTile;
        Add<BuildingManager>("BuildingManager");

        UnitSpawner spawner = Add<UnitSpawner>("UnitSpawner");
        spawner.spawnPoint = Obj("SpawnPoint", null, new Vector3(5, 0, 7));
        spawner.exitPoint = Obj("Exit", null, new Vector3(1, 0, 0));
        // A negative slow of -0.5 that lasts 999 seconds.
        Effect haste = new Effect { icon = Sprite("haste"), duration = 999, slow = -0.5f };
        // The waves are 3 units at 1.5-second intervals, then 4 hasted units at the default 1
        // second, then 6. UnitSpawner repeats the last wave once the list is used up.
        spawner.waves = new List<Wave>
        {
            new Wave { unitPrefab = Prefabs.enemy, count = 3, spawnInterval = 1.5f },
            new Wave { unitPrefab = Prefabs.enemy, count = 4, unitEffects = { haste } },
            new Wave { unitPrefab = Prefabs.enemy, count = 6 }
        };

        TurretHud hud = Add<TurretHud>("HUD");
        Transform h = hud.transform;
        hud.turretIconPrefab = Prefabs.turretIcon;
        hud.wallIconPrefab = Prefabs.wallIcon;
        hud.waveCounterText = Label("WaveCounter", h);
        hud.nextWaveCountdownText = Label("NextWaveCountdown", h);
        hud.unitEffectIcons = new[] { Img("WaveEffect1", h, null), Img("WaveEffect2", h, null) };
        hud.unitEffectIconsNextWave = new[] { Img("NextWaveEffect1", h, null), Img("NextWaveEffect2", h, null) };
        Btn("NextWave", h, hud.NextWave);
        hud.turretGridHolder = Obj("TurretGrid", h);
        hud.skillIconHolder = Obj("SkillIcons", h).gameObject;
        hud.skillIcons = new TowerSkillButton[3];
        for (int i = 0; i < 3; i++)
        {
            // The loop variable is copied into a local so each lambda keeps its own index. If the
            // lambdas captured i, all three would call SelectSkill(3) once the loop ended.
            int index = i;
            TowerSkillButton skill = Add<TowerSkillButton>("Skill" + (i + 1), hud.skillIconHolder.transform);
            skill.icon = skill.gameObject.AddComponent<Image>();
            skill.button = skill.gameObject.AddComponent<Button>();
            skill.button.onClick.AddListener(() => hud.SelectSkill(index));
            skill.tick = Img("Tick" + (i + 1), skill.transform, "tick").gameObject;
            hud.skillIcons[i] = skill;
        }
        hud.costText = Label("Cost", h);
        hud.upgradeButton = Btn("Upgrade", h);
        hud.sellButton = Btn("Sell", h);
        hud.confirmButton = Btn("Confirm", h, hud.ConfirmButton);
        hud.cancelButton = Btn("Cancel", h, hud.CancelButton);

        Button speed = Btn("Speed", null);
        // TimeSpeedUpButton is given the button it sits on.
        speed.gameObject.AddComponent<TimeSpeedUpButton>().timeButton = speed;
        Add<PlaceObjectPanel>("PlacePanel");
        // TDSTouchInput turns a screen press into an OnMouseDown on the object the ray hits.
        Add<TDSTouchInput>("TouchInput");
        // The player unit spawner stands at world (8, 0, 5).
        Add<PlayerUnitSpawner>("PlayerUnitSpawner").transform.localPosition = new Vector3(8, 0, 5);
        Popup();
    }

    // Scene 3: the game scene with the tutorial's panels, Finish, the end screen and its Next Wave.
    public static void Tutorial()
    {
        // Scene 3 is all of scene 2 with the tutorial objects added on top.
        Level();
        TutorialController tutorial = Add<TutorialController>("Tutorial");
        Transform t = tutorial.transform;
        // Hints and panel texts are paired by index.
        string[] hints = { "Tap the wall icon, then tiles", "Tap a wall", "Pick a turret for it" };
        string[] texts = { "Walls are built on the grid.", "Turrets stand on walls.", "Call the next wave when ready." };
        GameObject[] hintObjects = new GameObject[3];
        TutorialWindow[] panels = new TutorialWindow[3];
        for (int i = 0; i < 3; i++)
        {
            hintObjects[i] = Label("Hint" + (i + 1), t, hints[i]).gameObject;
            // Hints and panels start hidden; each panel's Next button calls its NextButton.
            hintObjects[i].SetActive(false);
            panels[i] = Add<TutorialWindow>("Panel" + (i + 1), t);
            Label("PanelText", panels[i].transform, texts[i]);
            Btn("Next", panels[i].transform, panels[i].NextButton);
            panels[i].gameObject.SetActive(false);
        }
        // Panel 1 enables hint 1. Panel 2 enables hint 2 and, with showsTwo, hint 3 as its second,
        // while disableOld is set. No objects are assigned to panel 3 here.
        panels[0].objectsToEnable = new[] { hintObjects[0] };
        panels[1].objectsToEnable = new[] { hintObjects[1] };
        panels[1].secondToEnable = new[] { hintObjects[2] };
        panels[1].showsTwo = true;
        panels[1].disableOld = true;
        // The panels are handed over in order.
        tutorial.tutorialPanels = panels.Select(p => p.gameObject).ToArray();
        Btn("Finish", t, tutorial.OnFinish);
        // The end screen starts hidden, and its BackToMenu button calls the tutorial's BackToMenu.
        tutorial.endScreen = Obj("EndScreen", t).gameObject;
        Label("EndText", tutorial.endScreen.transform, "Tutorial passed!");
        Btn("BackToMenu", tutorial.endScreen.transform, tutorial.BackToMenu);
        tutorial.endScreen.SetActive(false);
        TutorialTurretHud tutorialHud = Add<TutorialTurretHud>("TutorialHud");
        // The tutorial HUD has its own next-wave button, apart from the HUD's NextWave.
        Btn("TutorialNextWave", tutorialHud.transform, tutorialHud.NextWave);
    }
}
