/*
 * Keeps one instance across scene loads and stores two tutorial flags in PlayerPrefs as 0/1 ints.
 * Each flag is saved at once when set.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager instance;

    public bool wasTutorialShown
    {
        get
        {
            return PlayerPrefs.GetInt("tutorialShown", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("tutorialShown", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public bool wasTutorialPassed
    {
        get
        {
            return PlayerPrefs.GetInt("tutorialPassed", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("tutorialPassed", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    private void Awake()
    {
        // The first instance survives scene loads; any later copy destroys itself at once.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
}
