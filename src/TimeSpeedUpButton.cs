using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TDSTK;

public class TimeSpeedUpButton : EventTrigger
{
    public Button timeButton = null;

    public override void OnPointerDown(PointerEventData data)
    {
        if (!GameControl.IsGamePaused())
        {
            Time.timeScale = 1.5f;
        }
    }

    public override void OnPointerUp(PointerEventData data)
    {
        if(!GameControl.IsGamePaused())
        {
            Time.timeScale = 1;
        }
    }

    private void OnDisable()   
    {
        Time.timeScale = 1;
    }
}
