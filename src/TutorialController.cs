/*
 * Shows tutorial panels one at a time in array order. Start marks the tutorial as shown, queues
 * every panel and opens the first; each OnNext call hides the panel passed in and shows the next
 * one until the queue is empty. OnFinish shows the end screen five seconds later and marks the
 * tutorial as passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialController : MonoBehaviour {

    public static TutorialController instance;

    public GameObject[] tutorialPanels;

    public Queue<GameObject> tutorialQueue;

    public GameObject endScreen;

    void Start () {
        TutorialManager.instance.wasTutorialShown = true;
        tutorialQueue = new Queue<GameObject>();
        instance = this;
        for (int i = 0; i < tutorialPanels.Length; i++)
        {
            tutorialQueue.Enqueue(tutorialPanels[i]);
        }

        OnNext(null);
    }

    public void OnFinish()
    {
        // Invoke looks the method up by name, so renaming ShowEnd would stop the end screen from
        // appearing.
        Invoke("ShowEnd", 5);
    }

    void ShowEnd()
    {
        TutorialManager.instance.wasTutorialPassed = true;
        endScreen.SetActive(true);
    }

    public void BackToMenu()
    {
        // Loads the scene at build index 1.
        SceneManager.LoadScene(1);
    }

    public void OnNext(GameObject last)
    {
        if (last != null)
        {
            last.SetActive(false);
        }
        if (tutorialQueue.Count > 0)
        {
            tutorialQueue.Dequeue().SetActive(true);
        }
    }
}
