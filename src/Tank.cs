using UnityEngine;

public class Tank : MonoBehaviour
{
    //what the player unit spawner places
    public GameObject modelToSpawn;
}
