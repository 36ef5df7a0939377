/*
 * Keeps one sound setting for the whole game. The first instance survives scene loads and applies
 * the saved setting to the listener volume, and any later copy destroys itself.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance; //Singleton.

    //kept in PlayerPrefs; off mutes the game
    public bool soundOn
    {
        // An unset key counts as on.
        get => PlayerPrefs.GetInt("soundOn", 1) == 1;
        set
        {
            PlayerPrefs.SetInt("soundOn", value ? 1 : 0);
            PlayerPrefs.Save();
            AudioListener.volume = value ? 1 : 0;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            AudioListener.volume = soundOn ? 1 : 0;
        }
        else
            DestroyImmediate(gameObject);
    }
}
