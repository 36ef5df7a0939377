/*
 * Drives one turret's row in the upgrade shop. It shows level, cost and skill buttons, spends
 * diamonds on levels and skills, saves the turret and then asks UpgradeCenter to refresh every
 * row. UpdateItem computes cost, so it must run before a level purchase relies on that value.
 */
using TDSTK;
using UnityEngine;
using UnityEngine.UI;

public class UpgradableTower : MonoBehaviour
{
    public Image turretIcon;

    public Text costText;
    public Text levelText;
    public Text asText;
    public Text dmgText;

    public Turret turret;
    public Button buyButton;
    public int cost;
    public int initialCost;

    public Button skill1Button;
    public Button skill2Button;
    public Button skill3Button;

    public string skill1Tooltip;
    public string skill2Tooltip;
    public string skill3Tooltip;

    public string skill1UpName;
    public string skill2UpName;
    public string skill3UpName;

    public Sprite skill1Icon;
    public Sprite skill2Icon;
    public Sprite skill3Icon;

    public int skill1Cost;
    public int skill2Cost;
    public int skill3Cost;

    public GameObject skill1LockedImage;
    public GameObject skill2LockedImage;
    public GameObject skill3LockedImage;

    public Text skill1LevelReq;
    public Text skill2LevelReq;
    public Text skill3LevelReq;

    public GameObject turretLock;

    void Start()
    {
        costText.text = "$" + cost;

        // Skill icons come from the turret's skills and replace whatever was assigned in the
        // Inspector.
        skill1Icon = turret.skill1.icon;
        skill2Icon = turret.skill2.icon;
        skill3Icon = turret.skill3.icon;

        skill1LevelReq.text = "" + turret.skill1LevelRequired;
        skill2LevelReq.text = "" + turret.skill2LevelRequired;
        skill3LevelReq.text = "" + turret.skill3LevelRequired;

        skill1Button.GetComponent<Image>().sprite = skill1Icon;
        skill2Button.GetComponent<Image>().sprite = skill2Icon;
        skill3Button.GetComponent<Image>().sprite = skill3Icon;

        // The lambdas read the fields at click time, so later changes to tooltips, names or costs
        // are picked up.
        skill1Button.onClick.AddListener(() => OnSkillClicked(skill1Tooltip, skill1Icon, skill1UpName, skill1Cost));
        skill2Button.onClick.AddListener(() => OnSkillClicked(skill2Tooltip, skill2Icon, skill2UpName, skill2Cost));
        skill3Button.onClick.AddListener(() => OnSkillClicked(skill3Tooltip, skill3Icon, skill3UpName, skill3Cost));

        turretIcon.sprite = turret.icon;

        buyButton.onClick.AddListener(() => BuyNextLevelButton());
    }

    public void LoadFromPrefs()
    {
        // A new SaveLoadManager is made on each call; the turret is loaded by its unitName.
        SaveLoadManager loader = new SaveLoadManager();
        SaveLoadManager.TurretSerializable turretData = loader.LoadTurret(turret.unitName);
        turret.LoadFromPrefs(turretData);
    }

    public void SaveToPrefs()
    {
        SaveLoadManager loader = new SaveLoadManager();
        loader.Save(turret);
    }

    public void SetButtonInteractable(bool canAfford)
    {
        buyButton.interactable = canAfford;
    }

    public void BuyNextLevelButton()
    {
        // Level 0 means the turret is not owned yet, so the first purchase charges initialCost and
        // later ones charge cost.
        if (turret.storeLevel == 0)
        {
            CoinManager.instance.diamonds -= initialCost;
        }
        else
        {
            CoinManager.instance.diamonds -= cost;
        }
        turret.StoreUpgrade();
        SaveToPrefs();
        UpdateItem();
        // Refreshing the center reloads every turret from prefs, which is why SaveToPrefs is
        // called first.
        UpgradeCenter.instance.UpdateItems();
    }

    private void OnSkillClicked(string tooltipString, Sprite icon, string upName, int cost)
    {
        UpgradeCenter.instance.ShowUpgradeWindow(tooltipString, icon, upName, cost, this);
        UpdateItem();
    }

    /// <summary>
    /// Matches the name against each skill name separately; every name that matches unlocks its
    /// skill and the matching skillsUnlocked entry.
    /// </summary>
    public void BuyUpgrade(string upgradeName)
    {
        if (upgradeName == skill1UpName)
        {
            turret.skill1Unlocked = true;
            turret.skillsUnlocked[0] = true;
        }
        if (upgradeName == skill2UpName)
        {
            turret.skill2Unlocked = true;
            turret.skillsUnlocked[1] = true;
        }
        if (upgradeName == skill3UpName)
        {
            turret.skill3Unlocked = true;
            turret.skillsUnlocked[2] = true;
        }
        SaveToPrefs();
        UpdateItem();
        UpgradeCenter.instance.UpdateItems();
    }

    public void UpdateItem()
    {
        if (turret.storeLevel == 0)
        {
            skill1Button.interactable = false;
            skill2Button.interactable = false;
            skill3Button.interactable = false;
            cost = initialCost;
            turretLock.SetActive(true);
            // A locked turret gets the unlock price, and its buy button is enabled only when the
            // diamonds cover it.
            buyButton.interactable = CoinManager.instance.diamonds >= initialCost;
            levelText.text = "Locked";
            costText.text = "" + initialCost;
            asText.text = "";
            dmgText.text = "";
        }
        else
        {
            turretLock.SetActive(false);
            // The level price is (storeLevel + 1)^1.8, truncated: level 1 costs 3 and level 2
            // costs 7.
            cost = (int)(Mathf.Pow(turret.storeLevel + 1, 1.8f));
            // A skill button is usable only while that skill is still locked and the store level
            // has reached its required level.
            skill1Button.interactable = !turret.skill1Unlocked && turret.storeLevel >= turret.skill1LevelRequired;
            skill1LockedImage.SetActive(!turret.skill1Unlocked);
            skill2Button.interactable = !turret.skill2Unlocked && turret.storeLevel >= turret.skill2LevelRequired;
            skill2LockedImage.SetActive(!turret.skill2Unlocked);
            skill3Button.interactable = !turret.skill3Unlocked && turret.storeLevel >= turret.skill3LevelRequired;
            skill3LockedImage.SetActive(!turret.skill3Unlocked);
            buyButton.interactable = CoinManager.instance.diamonds >= cost;
            costText.text = "" + cost;
            levelText.text = "LVL " + turret.storeLevel;
            // The bonus shown is storeLevel - 1, so level 1 shows +0%.
            asText.text = "+" + (turret.storeLevel - 1) + "%AS";
            dmgText.text = "+" + (turret.storeLevel - 1) + "%DMG";
        }
    }
}
