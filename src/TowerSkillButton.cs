using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    /// <summary>
    /// One skill slot of the HUD; the scene wires its button to TurretHud.SelectSkill(its index).
    /// </summary>
    public class TowerSkillButton : MonoBehaviour
    {
        public UpgradeStats stats;
        public Image icon;
        public Button button;
        public GameObject tick;
    }
}
