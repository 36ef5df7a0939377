using UnityEngine;
using UnityEngine.UI;

public class WallIconScript : MonoBehaviour
{
    public Button button;
    public Image highlight;

    /// <summary>
    /// Button and highlight image are on this same object, as on the turret icons.
    /// </summary>
    void Awake()
    {
        button = GetComponent<Button>();
        highlight = GetComponent<Image>();

        button.onClick.AddListener(() => { OnClick(); });
        Dehighlight();
    }

    public void OnClick()
    {
        TurretHud.instance.DehighlightAllIcons();
        // Building mode resets the HUD first, so the highlight comes after it.
        TurretHud.instance.EnableWallBuildingMode();
        Highlight();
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
