/*
 * Lists the upgradable turrets and runs the window for buying a skill. Opening the screen reloads
 * every turret from prefs. ShowUpgradeWindow remembers the tower and the cost, and BuyUpgrade
 * charges diamonds and passes the shown upgrade name back to that tower.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCenter : MonoBehaviour
{
    public static UpgradeCenter instance;

    public UpgradableTower[] upgradableTurrets;

    public GameObject fullText;

    public UpgradeStats upgradeStats;
    public Button buyUpgradeButton;
    public GameObject upgradeWindow;
    public Text tooltipText;
    public Text upgradeNameText;
    public Text buyUpgradeCostText;
    public int upgradeCost;

    public Image windowIcon;

    private int _cost;

    private UpgradableTower towerUpgraded;
    void Start()
    {
        instance = this;
        buyUpgradeButton.onClick.AddListener(() => BuyUpgrade());
    }

    void Update()
    {
        // While the window is open, the buy button is re-checked each frame against the current
        // diamonds.
        if (upgradeWindow.activeSelf)
        {
            buyUpgradeButton.interactable = CoinManager.instance.diamonds >= _cost;
        }
    }

    void OnEnable()
    {
        fullText.SetActive(false);
        UpdateItems();
    }

    public void UpdateItems()
    {
        foreach (UpgradableTower tower in upgradableTurrets)
        {
            tower.LoadFromPrefs();
            tower.UpdateItem();
        }
    }

    public void ShowUpgradeWindow(string tooltipString, Sprite icon, string upName, int cost, UpgradableTower tower)
    {
        _cost = cost;
        upgradeWindow.SetActive(true);
        tooltipText.text = tooltipString;
        windowIcon.sprite = icon;
        upgradeNameText.text = upName;
        upgradeCost = cost;
        buyUpgradeCostText.text = "" + cost;
        towerUpgraded = tower;
        buyUpgradeButton.interactable = CoinManager.instance.diamonds >= cost;
    }

    public void CloseUpgradeWindow()
    {
        upgradeWindow.SetActive(false);
    }

    public void BuyUpgrade()
    {
        CoinManager.instance.diamonds -= upgradeCost;
        // The name shown in the window is the key UpgradableTower.BuyUpgrade matches against its
        // skill names.
        towerUpgraded.BuyUpgrade(upgradeNameText.text);
        CloseUpgradeWindow();
        UpdateItems();
    }
}
