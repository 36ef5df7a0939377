/*
 * Keeps one instance alive across scene loads and stores the highest wave reached in PlayerPrefs
 * under "wave".
 */
using UnityEngine;

public class PassedWaveManager : MonoBehaviour
{
    public static PassedWaveManager instance; //Singleton.
    public int wavesToSkip;

    public int reachedWave
    {
        get => PlayerPrefs.GetInt("wave", 0);
        // The value only ever rises, so setting 5 and then 3 leaves 5 stored.
        set
        {
            if (value > reachedWave)
            {
                PlayerPrefs.SetInt("wave", value);
                PlayerPrefs.Save();
            }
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
