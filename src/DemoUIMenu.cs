using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoUIMenu : MonoBehaviour
{
    public static DemoUIMenu instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The tutorial (scene 3) comes first; once it was shown, Play starts the game (scene 2).
    /// </summary>
    public void PlayButton()
    {
        SceneManager.LoadScene(TutorialManager.instance.wasTutorialShown ? 2 : 3);
    }
}
