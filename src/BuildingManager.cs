using UnityEngine;

public class BuildingManager : MonoBehaviour
{
    public static BuildingManager instance;

    GameObject turretToBuild;

    void Awake()
    {
        instance = this;
    }

    public void SelectTurretToBuild(GameObject turretPrefab)
    {
        turretToBuild = turretPrefab;
    }

    /// <summary>
    /// The prefab's upgradeCost is its build price.
    /// </summary>
    public void BuildTurret(WallScript wall)
    {
        CoinManager.instance.coins -= turretToBuild.GetComponent<Turret>().upgradeCost;
        wall.PlaceTurret(turretToBuild);
    }

    public void UpgradeTurret(WallScript wall)
    {
        CoinManager.instance.coins -= wall.turret.upgradeCost;
        wall.turret.Upgrade();
    }

    /// <summary>
    /// A turret goes for its sell value; an empty wall for the wall cost, and its cell opens again.
    /// </summary>
    public void SellWallOrTurret(WallScript wall)
    {
        if (wall.turret != null)
        {
            CoinManager.instance.coins += wall.turret.sellCost;
            Destroy(wall.turret.gameObject);
        }
        else
        {
            CoinManager.instance.coins += TutorialGridController.instance.wallCost;
            TutorialGridController.instance.ChangeTileToType(wall.tile.gridPosition, TutorialGridController.SquareType.empty);
            Spawner.Despawn(wall.gameObject);
        }
    }

    //skills are paid for in Turret.BuySkill
    public void BuySkill(WallScript wall, int skill)
    {
        wall.turret.BuySpecialSkill(skill);
    }
}
