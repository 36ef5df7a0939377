/*
 * Sits on each placed wall. A click selects the wall through TutorialGridController unless the
 * pointer is over UI, and a turret can be placed as a child at spawnPos. Highlight shows the
 * outline and, when there is a turret, its range.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallScript : MonoBehaviour
{
    public TileScript tile;
    public GameObject highlight;
    public GameObject rangeIndicator;
    public Turret turret;
    public Vector3 spawnPos;

    private void Start()
    {
        Dehighlight();
    }

    private void OnMouseDown()
    {
        if (!IsPointerOverUIObject())
            TutorialGridController.instance.SelectWall(this);
    }

    /// <summary>
    /// Raycasts the current mouse position against the EventSystem; any hit at all counts as being
    /// over UI.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        UnityEngine.EventSystems.PointerEventData eventDataCurrentPosition = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    public void PlaceTurret(GameObject turObj)
    {
        var tur = Instantiate(turObj, transform);
        tur.transform.localPosition = spawnPos;
        // The spawned turret becomes a child of the wall, placed at spawnPos in the wall's local
        // space.
        turret = tur.GetComponent<Turret>();
    }

    public void Highlight()
    {
        highlight.SetActive(true);
        if (turret != null)
        {
            rangeIndicator.SetActive(true);
            // The indicator's scale is twice the turret's range, so a range of 3 gives a scale of
            // 6.
            rangeIndicator.transform.localScale = Vector3.one * turret.GetRange() * 2;
        }
    }

    public void Dehighlight()
    {
        highlight.SetActive(false);
        rangeIndicator.SetActive(false);
    }
}
