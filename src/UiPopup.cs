/*
 * Shows a short message, with or without an icon, then hides itself when its timer runs out.
 * Callers activate the object before calling DisplayPopup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPopup : MonoBehaviour
{
    public static UiPopup instance;
    public Image icon;
    public Text message;
    public float duration = 1f;
    private float timeLeft = 1f;

    void Start()
    {
        instance = this;
        message = GetComponentInChildren<Text>();
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Update only runs while the object is active, so the countdown runs only while the popup
        // is visible.
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void DisplayPopup(Sprite _icon, string _message)
    {
        // Each call restarts the timer at one second.
        timeLeft = 1f;
        icon.gameObject.SetActive(true);
        icon.sprite = _icon;
        message.text = _message;
    }

    public void DisplayPopup(string _message)
    {
        timeLeft = 1f;
        icon.gameObject.SetActive(false);
        message.text = _message;
    }
}
