using UnityEngine;

public class CoinManager : MonoBehaviour
{
    public static CoinManager instance; //Singleton.

    //the game's money, from a starting amount
    public int coins = 100;

    //what a new player starts with
    public int startingDiamonds = 10;

    public int diamonds
    {
        get => PlayerPrefs.GetInt("diamonds", startingDiamonds);
        set
        {
            PlayerPrefs.SetInt("diamonds", value);
            PlayerPrefs.Save();
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            DestroyImmediate(gameObject);
    }
}
