/*
 * Drives one tutorial step. Enabling it turns on objectsToEnable, and its Next button can hide
 * those, show secondToEnable and then report the step to TutorialController.
 */
using UnityEngine;

public class TutorialWindow : MonoBehaviour
{
    public GameObject[] objectsToEnable;
    public bool showsTwo;
    public bool disableOld;
    private bool shown;
    private bool clicked;
    public GameObject[] secondToEnable;

    public void OnEnable()
    {
        foreach (GameObject obj in objectsToEnable)
        {
            obj.SetActive(true);
        }
    }

    public void NextButton()
    {
        // Only the first press has any effect; clicked is never reset in this class.
        if (clicked)
            return;
        clicked = true;

        if (disableOld)
        {
            foreach (GameObject obj in objectsToEnable)
            {
                obj.SetActive(false);
            }
        }

        if (showsTwo && !shown)
        {
            shown = true;
            if (disableOld)
            {
                foreach (GameObject obj in objectsToEnable)
                {
                    obj.SetActive(false);
                }
            }
            foreach (GameObject obj in secondToEnable)
            {
                obj.SetActive(true);
            }
        }

        TutorialController.instance.OnNext(gameObject);
    }
}
