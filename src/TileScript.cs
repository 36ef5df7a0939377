/*
 * One cell of the grid. It forwards clicks to the grid controller with its gridPosition, tints its
 * wall preview, and swaps its material to highlight. It answers from the grid matrix whether it is
 * a fixed wall, and from the spawner's unit list whether an enemy stands on it.
 */
using TDSTK;
using UnityEngine;

public class TileScript : MonoBehaviour
{
    public Vector2 gridPosition;
    public GameObject transparentWall;

    //true while a live enemy stands on this tile
    public bool enemyOnTile
    {
        get
        {
            foreach (UnitAI unit in UnitSpawner.instance.units)
            {
                // A unit counts when it is within half a unit on both x and z; for a tile at x 3,
                // that means units from 2.5 to 3.5. Null entries in the list are skipped.
                if (unit != null && Mathf.Abs(unit.thisT.position.x - transform.position.x) <= 0.5f && Mathf.Abs(unit.thisT.position.z - transform.position.z) <= 0.5f)
                    return true;
            }
            return false;
        }
    }

    private void OnMouseDown()
    {
        TutorialGridController.instance.OnTileClick(gridPosition);
    }

    public void AddTransparentWall(GameObject wall)
    {
        transparentWall = wall;
    }

    public void TurnTransparentRed()
    {
        SetTransparentWallColor(Color.red);
    }

    public void TurnTransparentBlue()
    {
        SetTransparentWallColor(Color.blue);
    }

    void SetTransparentWallColor(Color color)
    {
        if (transparentWall != null)
            transparentWall.GetComponent<Renderer>().material.color = color;
    }

    public void Highlight()
    {
        GetComponent<Renderer>().material = TutorialGridController.instance.highlightedGridMaterial;
    }

    public void DeHighlight()
    {
        GetComponent<Renderer>().material = TutorialGridController.instance.normalGridMaterial;
    }

    public bool fixedWall()
    {
        return TutorialGridController.instance.gameMatrix[(int)gridPosition.x][(int)gridPosition.y] == TutorialGridController.SquareType.fixedWall;
    }
}
