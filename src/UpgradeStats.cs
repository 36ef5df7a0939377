/*
 * A data-only component: it holds the settings for one upgrade, including how its effect and
 * attack stats are combined. This class has no behaviour of its own.
 */
using UnityEngine;
using TDSTK;

public class UpgradeStats : MonoBehaviour
{
    public enum EffectUpgrade
    {
        overrid, add, multiply, addNew
    }

    public enum AttackStatsUpgrade
    {
        overrid, add, multiply
    }

    public string description;
    public EffectUpgrade effectUpgradeType;
    public AttackStatsUpgrade attackStatsUpgradeType;
    public Effect effect;
    public AttackStats attackStats;
    public bool changesCooldown;
    public bool changesRange;
    public float rangeModifier = 1;
    public float cooldownMultiplier;
    public Sprite icon;
    public int cost;
    public int chainIncrease;
    public bool addsNewShootPoint;
}
