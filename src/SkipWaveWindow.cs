using UnityEngine;
using UnityEngine.UI;

public class SkipWaveWindow : MonoBehaviour
{
    //the amount of waves the player chose to skip
    public int wavesToSkip = 0;

    //the max amount of waves the player can skip
    public int maxWavesToSkip = 0;

    //how much the player has to pay for skipping the waves
    public int diamondCost = 0;

    //where the waveCounter text is stored
    public Text waveCounter = null;

    public Button confirmButton = null;

    void Start()
    {
        maxWavesToSkip = PassedWaveManager.instance.reachedWave;
    }

    private void Update()
    {
        confirmButton.interactable = (wavesToSkip == 0 || CoinManager.instance.diamonds >= diamondCost);
    }

    /// <summary>
    /// Increments waves to skip by 1 and clamps it from 0 to the maximum amount of waves the player has reached
    /// then, it changes the wave counter text to whatever waves to skip is. Also increased by 1 because of wave array index shenanigans
    /// </summary>
    public void Increment()
    {
        wavesToSkip++;
        wavesToSkip = Mathf.Clamp(wavesToSkip, 0, maxWavesToSkip);
        waveCounter.text = (wavesToSkip + 1).ToString();
    }

    /// <summary>
    /// decrements waves to skip by 1 and clamps it from 0 to the maximum amount of waves the player has reached
    /// then, it changes the wave counter text to whatever waves to skip is. Also increased by 1 because of wave array index shenanigans
    /// </summary>
    public void Decrement()
    {
        wavesToSkip--;
        wavesToSkip = Mathf.Clamp(wavesToSkip, 0, maxWavesToSkip);
        waveCounter.text = (wavesToSkip + 1).ToString();
    }

    public void Cancel()
    {
        wavesToSkip = 0;
        waveCounter.text = (wavesToSkip + 1).ToString();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// confirms your choice, and subtracts the diamond cost if you chose to skip any waves.
    /// then it starts the game
    /// </summary>
    public void Confirm()
    {
        if (wavesToSkip > 0)
        {
            CoinManager.instance.diamonds -= diamondCost;
            PassedWaveManager.instance.wavesToSkip = wavesToSkip;
        }
        DemoUIMenu.instance.PlayButton();
    }
}
