using UnityEngine;
using UnityEngine.UI;

public class SoundToggle : MonoBehaviour
{
    public bool changesImage = false;

    public Image image = null;

    public Button button = null;

    public Text text = null;

    public Sprite onSprite = null;
    public Sprite offSprite = null;

    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        text = GetComponentInChildren<Text>();

        button.onClick.AddListener(() => { Toggle(); });
    }

    private void OnEnable()
    {
        if (changesImage)
        {
            button = GetComponent<Button>();
            image = GetComponent<Image>();

            image.sprite = (AudioManager.instance.soundOn) ? onSprite : offSprite;
        }
        else
        {
            button = GetComponent<Button>();
            text = GetComponentInChildren<Text>();

            text.text = (AudioManager.instance.soundOn) ? "Sound: On" : "Sound: Off";
        }
    }

    /// <summary>
    /// toggles sound depending on whether the image should be changed on off or text
    /// </summary>
    public void Toggle()
    {
        if (changesImage)
        {
            AudioManager.instance.soundOn = !AudioManager.instance.soundOn;

            image.sprite = (AudioManager.instance.soundOn) ? onSprite : offSprite;
        }
        else
        {
            AudioManager.instance.soundOn = !AudioManager.instance.soundOn;

            text.text = (AudioManager.instance.soundOn) ? "Sound: On" : "Sound: Off";
        }
    }
}
