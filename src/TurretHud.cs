/*
 * Runs the build, upgrade, sell and skill HUD as a state machine over HudStatus. Icon clicks and
 * the Upgrade and Sell buttons call the Select methods, which store the choice and call
 * ChangeState; that method sets which buttons and panels are visible and what the cost text shows.
 * ConfirmButton then carries out the pending action through BuildingManager or
 * TutorialGridController, and CancelButton returns to none. Update re-checks coins every frame so
 * Confirm stays in step with the current price. Separately, wave-spawn events update the wave
 * counter and the effect icons for the current and next wave.
 */
using System.Collections.Generic;
using TDSTK;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TurretHud : MonoBehaviour {
    /// <summary>
    /// Current mode, changed through ChangeState so widget visibility matches it; Update and
    /// ConfirmButton branch on it.
    /// </summary>
    public HudStatus hudStatus;

    /// <summary>
    /// Set in Awake to the most recently awakened HUD; turret icons call back through it.
    /// </summary>
    public static TurretHud instance;
    /// <summary>
    /// Rebuilt by FillTurretIcons with one icon per prefab in TurretManager's list, in the same
    /// order.
    /// </summary>
    public TurretIconScript[] turretIcons;

    /// <summary>
    /// Holds the same icons as turretIcons; used only to dehighlight them all at once.
    /// </summary>
    List<TurretIconScript> iconScripts = new List<TurretIconScript>();
    [Header("Prefabs")]
    public GameObject turretIconPrefab;
    public GameObject wallIconPrefab;
    

    [Header("OnScene")]
    public Button confirmButton;
    public Button cancelButton;
    public Button upgradeButton;
    public Button sellButton;
    public Text costText;
    public Text waveCounterText;
    public Text nextWaveCountdownText;
    public Image[] unitEffectIcons;
    public Image[] unitEffectIconsNextWave;
    public GameObject skillIconHolder;
    public TowerSkillButton[] skillIcons;
    public Transform turretGridHolder;
    /// <summary>
    /// Wall that the selection states act on; cleared when returning to none.
    /// </summary>
    public WallScript wallSelected;

    /// <summary>
    /// Icon picked in the turret grid; its turret's upgradeCost is the price checked and shown in
    /// turretSelected.
    /// </summary>
    TurretIconScript turretSelected = null;
    /// <summary>
    /// Zero-based index into skillIcons; BuySkill receives it plus one.
    /// </summary>
    int skillSelected;
    int currentWallCost = 0;
    WallIconScript wallIcon;

    /// <summary>
    /// Taken from the first current-wave slot in Awake and used to blank every effect slot before a
    /// wave's effects are drawn.
    /// </summary>
    Sprite neutralIconSprite;

   
    //called by the UI -> 'Next Wave'
    public void NextWave()
    {
        UnitSpawner.instance.SpawnWaveOnDemand();
    }

    /// <summary>
    /// Each case sets only the widgets it names, so anything it leaves alone keeps the previous
    /// state's setting; for example, going from wallSelected to upgradeSelected leaves the sell
    /// button and skill panel as they were.
    /// </summary>
    private void ChangeState(HudStatus _status)
    {
        hudStatus = _status;
        switch (hudStatus)
        {
            // Full reset: leaves wall building mode, dehighlights the wall and all icons, and
            // shows the turret grid with the wall icon; it reads wallIcon, so FillTurretIcons must
            // have run first.
            case HudStatus.none:
                costText.text = string.Empty;
                DisableTurretIcons();
                wallIcon.gameObject.SetActive(true);
                DisableWallBuildingMode();

                if (wallSelected != null)
                {
                    wallSelected.Dehighlight();
                }
                
                wallSelected = null;

                DehighlightAllIcons();
                cancelButton.gameObject.SetActive(false);
                confirmButton.gameObject.SetActive(false);
                costText.gameObject.SetActive(false);
                skillIconHolder.SetActive(false);
                turretGridHolder.gameObject.SetActive(true);
                upgradeButton.gameObject.SetActive(false);
                sellButton.gameObject.SetActive(false);
                break;
            case HudStatus.skillSelected:
                // Shows the bare number with no currency sign, unlike the other states.
                costText.text = string.Empty + skillIcons[skillSelected].stats.cost;
                costText.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);
                confirmButton.gameObject.SetActive(true);
                // Set at once here and then re-evaluated every frame by Update.
                confirmButton.interactable = CoinManager.instance.coins >= skillIcons[skillSelected].stats.cost;
                break;
            case HudStatus.turretSelected:
                costText.text = string.Empty;
                costText.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);
                confirmButton.gameObject.SetActive(true);
                // The same upgradeCost is compared with coins in SelectTurret and Update.
                costText.text = "$" + turretSelected.turret.upgradeCost;
                skillIconHolder.SetActive(false);
                turretGridHolder.gameObject.SetActive(true);
                break;
            case HudStatus.wallSelected:
                costText.text = string.Empty;
                EnableTurretIcons();
                wallIcon.gameObject.SetActive(false);
                // A wall with a turret shows the skill panel and an empty wall shows the turret
                // grid, so exactly one of the two is visible.
                skillIconHolder.SetActive(wallSelected.turret != null);
                turretGridHolder.gameObject.SetActive(wallSelected.turret == null);
                costText.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);
                confirmButton.gameObject.SetActive(true);
                ShowUpgradeButton();
                // Nothing is pending yet, so Confirm stays disabled until a turret, skill, upgrade
                // or sale is chosen.
                confirmButton.interactable = false;
                sellButton.gameObject.SetActive(true);
                // An empty fixed wall cannot be sold; if it carries a turret, Sell is switched
                // back on just below.
                if(wallSelected.tile.fixedWall()) {
                    sellButton.gameObject.SetActive(false);
                }

                if (wallSelected.turret != null)
                {
                    sellButton.gameObject.SetActive(true);
                    DisplaySkillIcons();
                }
                break;
            case HudStatus.sellingTurret:
                costText.text = string.Empty;
                costText.gameObject.SetActive(true);

                // With no selected wall, the cost text stays empty and Confirm keeps its earlier
                // interactable value.
                if (wallSelected != null)
                {
                    if (wallSelected.turret != null)
                    {
                        costText.text = "+$" + wallSelected.turret.sellCost;
                    }
                    else
                    {
                        // Selling an empty wall refunds the grid controller's wallCost.
                        costText.text = "+$" + TutorialGridController.instance.wallCost;
                    }
                    confirmButton.interactable = true;
                }
                cancelButton.gameObject.SetActive(true);
                confirmButton.gameObject.SetActive(true);
                break;
            case HudStatus.buildingMode:
                costText.text = string.Empty;
                // costText is left empty here because Update fills it every frame with the current
                // wall cost.
                DisableTurretIcons();
                costText.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);
                confirmButton.gameObject.SetActive(true);
                skillIconHolder.SetActive(false);
                upgradeButton.gameObject.SetActive(false);
                sellButton.gameObject.SetActive(false);
                break;
            case HudStatus.upgradeSelected:
                costText.text = string.Empty;
                costText.gameObject.SetActive(true);
                // Reached through the Upgrade button, which ShowUpgradeButton shows only when the
                // wall has a turret.
                costText.text = "-$" + wallSelected.turret.upgradeCost;

                ShowUpgradeButton();
                cancelButton.gameObject.SetActive(true);
                confirmButton.gameObject.SetActive(true);
                // Also requires the Upgrade button to be visible, so a turret at maxLevel or above
                // cannot be upgraded through Confirm.
                confirmButton.interactable = CoinManager.instance.coins >= wallSelected.turret.upgradeCost && upgradeButton.gameObject.activeInHierarchy;
                break;
        }
    }
    void Awake()
    {
        instance = this;
        // Requires at least one current-wave effect slot.
        neutralIconSprite = unitEffectIcons[0].sprite;
    }

    void OnEnable()
    {
        // Removed again in OnDisable; every enable also resets the kill and diamond counters.
        UnitSpawner.onWaveSpawnedE += OnWaveSpawned;
        GameControl.killCount = 0;
        GameControl.diamondsEarned = 0;
    }
    void DisableTurretIcons() {
        foreach (TurretIconScript icon in turretIcons) {
            icon.gameObject.SetActive(false);
        }
    }
    void EnableTurretIcons() {
        foreach (TurretIconScript icon in turretIcons) {
            icon.gameObject.SetActive(true);
        }
    }
    void OnDisable()
    {
        UnitSpawner.onWaveSpawnedE -= OnWaveSpawned;
    }

    void Start()
    {
        // Builds the icons and the wall icon before any state change can reach wallIcon.
        FillTurretIcons();


        upgradeButton.onClick.AddListener(() => { SelectUpgrade(); });
        sellButton.onClick.AddListener(() => { SelectSell(); });



        // Hides every action widget so the HUD starts with nothing selected.
        skillIconHolder.SetActive(false);
        upgradeButton.gameObject.SetActive(false);
        sellButton.gameObject.SetActive(false);
        DisableTurretIcons();
        confirmButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);

        
    }

    /// <summary>
    /// Blanks every slot, then fills slots from index 0 in order; a wave with two effects shows
    /// them in slots 0 and 1 and neutral sprites in the rest.
    /// </summary>
    void OnWaveSpawned(int waveNumber, Wave wave, Wave nextWave)
    {
        waveCounterText.text = "Wave " + waveNumber;

        foreach (Image img in unitEffectIcons)
        {
            img.sprite = neutralIconSprite;
        }

        foreach (Image img in unitEffectIconsNextWave)
        {
            img.sprite = neutralIconSprite;
        }

        //current wave
        for (int i = 0; i < wave.unitEffects.Count; i++)
        {
            unitEffectIcons[i].sprite = wave.unitEffects[i].icon;
        }

        //next wave
        for (int i = 0; i < nextWave.unitEffects.Count; i++)
        {
            unitEffectIconsNextWave[i].sprite = nextWave.unitEffects[i].icon;
        }
    }

    /// <summary>
    /// Coins can change while a state stays open, so Confirm's interactable flag is recomputed
    /// every frame for each state that has a price.
    /// </summary>
    void Update()
    {
        if (hudStatus == HudStatus.buildingMode)
        {
            // Re-read each frame from the grid controller and shown as a cost in the text.
            currentWallCost = TutorialGridController.instance.GetWallCost();
            confirmButton.interactable = CoinManager.instance.coins >= currentWallCost;
            costText.text = "-$" + currentWallCost;
        }

        if (hudStatus == HudStatus.turretSelected) {
            confirmButton.interactable = CoinManager.instance.coins >= turretSelected.turret.upgradeCost;
        }

        if (hudStatus == HudStatus.upgradeSelected)
        {
            confirmButton.interactable = CoinManager.instance.coins >= wallSelected.turret.upgradeCost && upgradeButton.gameObject.activeInHierarchy;
        }
        if (hudStatus == HudStatus.skillSelected)
        {
            confirmButton.interactable = CoinManager.instance.coins >= skillIcons[skillSelected].stats.cost;
        }
    }

    void FillTurretIcons()
    {
        int i = 0;
        // Sized to the prefab list so slot i always holds the icon for prefab i.
        turretIcons = new TurretIconScript[TurretManager.instance.turretPrefabs.Count];

        foreach (GameObject turretPrefab in TurretManager.instance.turretPrefabs)
        {

            GameObject holder = Instantiate(turretIconPrefab, turretGridHolder);
            TurretIconScript iconScript = holder.GetComponent<TurretIconScript>();
            iconScript.turretPrefab = turretPrefab;
            turretIcons[i] = iconScript;
            iconScript.Initialize();
            iconScript.Dehighlight();
            iconScripts.Add(iconScript);
            i++;
        }
        // Created last, so the wall icon becomes the final child of the grid holder after all
        // turret icons.
        GameObject wallIconHolder = Instantiate(wallIconPrefab, turretGridHolder);
        wallIcon = wallIconHolder.GetComponent<WallIconScript>();
    }

    public void DehighlightAllIcons()
    {
        foreach (TurretIconScript iconScript in iconScripts)
        {
            iconScript.Dehighlight();
        }

        wallIcon.Dehighlight();
    }

    public void SelectTurret(TurretIconScript icon)
    {
        // With no wall to build on, the turret pick is dropped and the HUD resets.
        if (wallSelected == null)
        {
            ChangeState(HudStatus.none);
            return;
        }

        turretSelected = icon;
        // Tells BuildingManager which prefab to place before Confirm calls BuildTurret.
        BuildingManager.instance.SelectTurretToBuild(icon.turretPrefab);
        confirmButton.interactable = CoinManager.instance.coins >= icon.turret.upgradeCost;
        ChangeState(HudStatus.turretSelected);
    }

    public void EnableWallBuildingMode()
    {
        // Resetting first clears any earlier selection and calls OnBuildingModeDisabled before
        // building mode is enabled again.
        ChangeState(HudStatus.none);
        TutorialGridController.instance.OnBuildingModeEnabled();
        ChangeState(HudStatus.buildingMode);
    }

    void DisableWallBuildingMode()
    {
        TutorialGridController.instance.OnBuildingModeDisabled();
    }

    /// <summary>
    /// Also called again after a build, upgrade or skill purchase to redraw the panel for the same
    /// wall.
    /// </summary>
    public void SelectWall(WallScript wall)
    {
        wallSelected = wall;
        wallSelected.Highlight();
        ChangeState(HudStatus.wallSelected);
    }

    public void SelectUpgrade()
    {
        ChangeState(HudStatus.upgradeSelected);
    }

    /// <summary>
    /// Copies the turret's three skills onto the first three buttons, then sets each button:
    /// unlocked and not bought is clickable with no tick, bought is disabled with a tick, locked is
    /// disabled with no tick.
    /// </summary>
    void DisplaySkillIcons()
    {


        skillIcons[0].stats = wallSelected.turret.skill1;
        skillIcons[1].stats = wallSelected.turret.skill2;
        skillIcons[2].stats = wallSelected.turret.skill3;

        skillIcons[0].icon.sprite = wallSelected.turret.skill1.icon;
        skillIcons[1].icon.sprite = wallSelected.turret.skill2.icon;
        skillIcons[2].icon.sprite = wallSelected.turret.skill3.icon;

        for (int i = 0; i < skillIcons.Length; i++)
        {
            if (!wallSelected.turret.skillsBought[i] && wallSelected.turret.skillsUnlocked[i])
            {
                skillIcons[i].button.interactable = true;
                skillIcons[i].tick.SetActive(false);
            }
            else if (wallSelected.turret.skillsBought[i])
            {
                skillIcons[i].button.interactable = false;
                skillIcons[i].tick.SetActive(true);
            }
            else
            {
                skillIcons[i].button.interactable = false;
                skillIcons[i].tick.SetActive(false);
            }


        }
    }

    public void SelectSkill(int ind)
    {
        skillSelected = ind;
        ChangeState(HudStatus.skillSelected);
    }

    public void SelectSell()
    {
        ChangeState(HudStatus.sellingTurret);
    }

    void ShowUpgradeButton()
    {
        if (wallSelected.turret != null)
        {

            // maxLevel is the cap: the button hides at maxLevel or higher.
            upgradeButton.gameObject.SetActive(wallSelected.turret.currentLevel < wallSelected.turret.maxLevel);
        }
        else
        {
            upgradeButton.gameObject.SetActive(false);
        }
    }


    void ShowSellButton()
    {
        sellButton.gameObject.SetActive(true);
    }

    void BuildTurret()
    {
        // A wall that already has a turret is left unchanged.
        if (wallSelected.turret != null)
        {
            return;
        }
        BuildingManager.instance.BuildTurret(wallSelected);
        // Reselecting the wall switches to wallSelected, so the new turret's upgrade, sell and
        // skill controls appear.
        SelectWall(wallSelected);
    }

    void UpgradeTurret()
    {
        if (wallSelected.turret == null)
        {
            return;
        }

        // Returns without upgrading only when currentLevel is strictly greater than maxLevel.
        if (wallSelected.turret.currentLevel > wallSelected.turret.maxLevel)
        {
            return;
        }

        BuildingManager.instance.UpgradeTurret(wallSelected);
        ChangeState(HudStatus.upgradeSelected);
        // SelectWall ends in wallSelected, so the upgradeSelected state set just above is replaced
        // at once.
        SelectWall(wallSelected);
    }

    public void SellWallOrTurret()
    {
        BuildingManager.instance.SellWallOrTurret(wallSelected);
        // The reset clears wallSelected after the sale.
        ChangeState(HudStatus.none);
    }

    public void ConfirmButton()
    {
        // In none and wallSelected, Confirm does nothing.
        switch (hudStatus)
        {
            case HudStatus.buildingMode:
                TutorialGridController.instance.ConfirmBuild();
                ChangeState(HudStatus.none);
                break;
            case HudStatus.turretSelected:
                if (wallSelected.turret == null)
                {
                    BuildTurret();
                }
                break;
            case HudStatus.upgradeSelected:
                UpgradeTurret();
                break;
            case HudStatus.sellingTurret:
                SellWallOrTurret();
                break;
            case HudStatus.skillSelected:
                // BuildingManager takes a one-based skill number, so index 0 is sent as skill 1.
                BuildingManager.instance.BuySkill(wallSelected, skillSelected + 1);
                skillIcons[skillSelected].button.interactable = false;
                // Redraws every skill button from the turret's bought and unlocked flags.
                SelectWall(wallSelected);
                break;
        }
    }

    public void CancelButton()
    {
        ChangeState(HudStatus.none);
    }

    /// <summary>
    /// Mode of the HUD; ChangeState and ConfirmButton each handle every value except that
    /// ConfirmButton ignores none and wallSelected.
    /// </summary>
    public enum HudStatus
    {
        none,
        wallSelected,
        turretSelected,
        skillSelected,
        sellingTurret,
        buildingMode,
        upgradeSelected,
    }
}
