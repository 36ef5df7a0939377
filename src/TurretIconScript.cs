/*
 * Represents one turret prefab as a button in the HUD grid. Initialize must run after turretPrefab
 * is assigned: it reads the Turret component, enables the button only when storeLevel is above
 * zero, and wires clicks so that all icons are dehighlighted, this one is highlighted and
 * TurretHud selects it.
 */
using TDSTK;
using UnityEngine;
using UnityEngine.UI;

public class TurretIconScript : MonoBehaviour {
    public Button button;
    public GameObject turretPrefab;
    public Turret turret;
    public Image icon;
    public Image highlight;

    public void Initialize()
    {
        button = GetComponent<Button>();
        highlight = GetComponent<Image>();

        button.onClick.AddListener(() => { OnClick(); });

        turret = turretPrefab.GetComponent<Turret>();
        button.interactable = turret.storeLevel > 0;
        icon.sprite = turret.icon;
        Dehighlight();
    }

    public void OnClick()
    {
        TurretHud.instance.DehighlightAllIcons();
        Highlight();
        TurretHud.instance.SelectTurret(this);
    }

    public void Highlight()
    {
        highlight.enabled = true;
    }

    public void Dehighlight()
    {
        highlight.enabled = false;
    }

}
