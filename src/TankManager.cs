/*
 * Holds the player's tanks across scene loads, keeping only the first instance, and hands out the
 * game object of the tank at currentTank.
 */
using System.Collections.Generic;
using UnityEngine;

public class TankManager : MonoBehaviour
{
    public static TankManager instance; //Singleton.
    public List<Tank> tanks = new List<Tank>();
    public int currentTank;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            DestroyImmediate(gameObject);
    }

    public GameObject GetCurrentTank()
    {
        return tanks[currentTank].gameObject;
    }
}
