/*
 * On Awake, spawns the current tank's model at this spawner's position with no rotation.
 */
using UnityEngine;

public class PlayerUnitSpawner : MonoBehaviour
{
    void Awake()
    {
        var tankToSpawn = TankManager.instance.GetCurrentTank().GetComponent<Tank>();
        Instantiate(tankToSpawn.modelToSpawn, transform.position, Quaternion.identity);
    }
}
