/*
 * Forwards each press on this UI panel to the touch input's OnPlace, passing the screen position
 * of the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlaceObjectPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    bool touching;
    Vector2 position = new Vector2();

    public void OnPointerDown(PointerEventData eventData)
    {
        touching = true;
        position = eventData.position;
        // touching is set and cleared inside this one call, so it reads false between events.
        TDSTK_UI.TDSTouchInput.instance.OnPlace(position);
        touching = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        touching = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        position = eventData.position;
    }
}
