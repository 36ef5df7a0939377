using TDSTK;
using UnityEngine;

/// <summary>
/// Walls and wall previews come and go, so they are pooled.
/// </summary>
public class Spawner
{
    public static GameObject CreateSpawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return ObjectPoolManager.Spawn(prefab, position, rotation);
    }

    public static void Despawn(GameObject obj)
    {
        ObjectPoolManager.Unspawn(obj);
    }
}
