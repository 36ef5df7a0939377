/*
 * Hooks for HUD buttons; NextWave asks the unit spawner for a wave on demand.
 */
using UnityEngine;

public class TutorialTurretHud : MonoBehaviour
{
    public void NextWave()
    {
        TDSTK.UnitSpawner.instance.SpawnWaveOnDemand();
    }

    public void OnWallIconClicked()
    {

    }
}
