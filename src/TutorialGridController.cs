/*
 * Runs the tutorial's wall-building grid: Init fills a jagged gameMatrix of cell types, spawns one
 * tile per cell and puts wall objects on preset fixed-wall cells. Tile clicks pass through
 * OnTileClick, which picks a start cell and then end cells. Each pick is accepted only if the
 * depth-first search in CheckIfPassageExists still finds a route from some entrance to some exit
 * with the new cells treated as walls. Accepted cells build up in wallBuildingPath and show as
 * transparent previews. ConfirmBuild then charges coins and turns the path into real walls. The
 * grid also tracks which placed wall is selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialGridController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; WallScript and other classes reach the grid through it.
    /// </summary>
    public static TutorialGridController instance;
    public enum SquareType
    {
        empty,
        tower,
        wall,
        fixedWall
    }

    /// <summary>
    /// Indexed as gameMatrix[x][y], with x in 0..xSize-1 and y in 0..ySize-1. Every search and
    /// build step reads and writes this array.
    /// </summary>
    public SquareType[][] gameMatrix;

    public Transform entrancePortal;

    #region References and values to set up

    [Header("References and values to set up")]
    public float gridSpacing;
    /// <summary>
    /// Cells that Init forces back to empty after laying the fixed walls, so routes can start here.
    /// </summary>
    public Vector2[] entrancePoints;
    /// <summary>
    /// Like entrancePoints, these are forced empty, so a route can end on them.
    /// </summary>
    public Vector2[] exitPoints;

    public int xSize;
    public int ySize;

    /// <summary>
    /// Coins charged per path tile that has no enemy on it (see GetWallCost).
    /// </summary>
    public int wallCost;

    public GameObject tilePrefab;
    public GameObject transparentWallPrefab;
    public GameObject wallPrefab;

    public bool initOnStart;

    #endregion



    #region Editor Only related stuff
    [Header("Editor Only related stuff")]
    public GameObject startTile;
    public GameObject endTile;

    public Material highlightedGridMaterial;

    public Material normalGridMaterial;
    #endregion


    /// <summary>
    /// Cells picked for the wall being previewed. Entries can repeat, because each segment re-adds
    /// its start point.
    /// </summary>
    public List<Vector2> wallBuildingPath;
    private List<GameObject> instantiatedTiles = new List<GameObject>();
    private List<TileScript> tileScripts = new List<TileScript>();
    private List<GameObject> transparentWalls = new List<GameObject>();
    private List<GameObject> walls = new List<GameObject>();

    /// <summary>
    /// True once a first cell is accepted, so the next OnTileClick draws a segment from startPoint.
    /// </summary>
    private bool startTileSelected;
    /// <summary>
    /// The last accepted cell; later clicks draw their line from here, so segments chain end to
    /// end.
    /// </summary>
    private Vector2 startPoint;

    private WallScript selectedWall;

    /// <summary>
    /// While true, SelectWall ignores clicks on placed walls.
    /// </summary>
    private bool buildingMode = false;

    /// <summary>
    /// True when there is a previewed path; GetWallCost and Update's red marking depend on it.
    /// </summary>
    public bool pathSelected;

    private void Awake()
    {
        instance = this;
        if (initOnStart)
            Init();
        // Hides tiles straight after Init; ShowGrid shows them again when building mode starts.
        HideGrid();
    }

    private void Update()
    {
        // Each frame resets every tile to blue, then turns red any path tile that an enemy stands
        // on.
        TurnAllTransparentBlue();
        if (pathSelected)
        {
            foreach (TileScript tile in tileScripts)
            {
                if (wallBuildingPath.Contains(tile.gridPosition) && tile.enemyOnTile)
                {
                    tile.TurnTransparentRed();
                }
            }
        }
    }

    private void TurnAllTransparentBlue()
    {
        foreach (TileScript tile in tileScripts)
        {
            tile.TurnTransparentBlue();
        }
    }

    /// <summary>
    /// Builds the matrix and the tiles in one pass, then sets the cell types. The order matters:
    /// CreateFixedWalls looks up tiles by gridPosition, so the tiles must exist first.
    /// </summary>
    public void Init()
    {
        gameMatrix = new SquareType[xSize][];
        for (int i = 0; i < gameMatrix.Length; i++)
        {
            gameMatrix[i] = new SquareType[ySize];
        }

        float xOffset = 0;
        for (int x = 0; x < gameMatrix.Length; x++)
        {
            float yOffset = 0;
            for (int y = 0; y < gameMatrix[x].Length; y++)
            {
                GameObject tile = Instantiate(tilePrefab, transform);
                // The offsets grow by gridSpacing per step, so a tile sits at index * (1 +
                // gridSpacing). With spacing 0.1, x = 3 is placed at 3.3.
                tile.transform.localPosition = new Vector3(x + xOffset, 0f, y + yOffset);
                yOffset += gridSpacing;
                TileScript tileScript = tile.GetComponent<TileScript>();
                if (tileScript != null)
                {
                    tileScript.gridPosition = new Vector2(x, y);
                }
                instantiatedTiles.Add(tile);
                // The tile script is added even when null, which keeps tileScripts matched to
                // instantiatedTiles.
                tileScripts.Add(tileScript);
            }
            xOffset += gridSpacing;
        }

        //init empty game grid
        for (int x = 0; x < gameMatrix.Length; x++)
        {
            for (int y = 0; y < gameMatrix[x].Length; y++)
            {
                gameMatrix[x][y] = SquareType.empty;
            }
        }

        for (int i = 0; i < gameMatrix.Length; i++)
        {
            for (int j = 0; j < gameMatrix[i].Length; j++)
            {
                // The border cells, then every cell at y == 4 except x 3, 7 and 8, and every cell
                // at y == 2 except x 1 and 2, become fixedWall.
                if (i == 0 || j == 0 || i == xSize - 1 || j == ySize - 1)
                {
                    gameMatrix[i][j] = SquareType.fixedWall;
                }

                if (j == 4)
                {
                    if (i != 3 && i != 7 && i != 8)
                        gameMatrix[i][j] = SquareType.fixedWall;
                }

                if (j == 2)
                {
                    if (i != 1 && i != 2)
                        gameMatrix[i][j] = SquareType.fixedWall;
                }
            }
        }

        // Entrance and exit cells are reset to empty after the wall pattern, even when they lie on
        // the border.
        foreach (Vector2 entrancePoint in entrancePoints)
        {
            gameMatrix[(int)entrancePoint.x][(int)entrancePoint.y] = SquareType.empty;
        }

        foreach (Vector2 exitPoint in exitPoints)
        {
            gameMatrix[(int)exitPoint.x][(int)exitPoint.y] = SquareType.empty;
        }

        CreateFixedWalls();
    }

    /// <summary>
    /// For each fixedWall cell, scans every tile to find the one at that grid position and spawns a
    /// wall there. The wall keeps a reference to its tile.
    /// </summary>
    private void CreateFixedWalls()
    {
        for (int i = 0; i < gameMatrix.Length; i++)
        {
            for (int j = 0; j < gameMatrix[i].Length; j++)
            {
                if (gameMatrix[i][j] == SquareType.fixedWall)
                {
                    foreach (TileScript script in tileScripts)
                    {
                        if (script.gridPosition == new Vector2(i, j))
                        {
                            var tile = Spawner.CreateSpawn(wallPrefab, script.transform.position, Quaternion.identity);
                            walls.Add(tile);
                            tile.GetComponent<WallScript>().tile = script;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the tile objects and empties both tile lists. gameMatrix and the spawned walls are
    /// left as they are.
    /// </summary>
    public void ClearGrid()
    {
        tileScripts.Clear();
        while (instantiatedTiles.Count > 0)
        {
            DestroyImmediate(instantiatedTiles[0]);
            instantiatedTiles.RemoveAt(0);
        }
    }

    #region Recursion Depth-First Search to verify nodes passability
    /// <summary>
    /// True as soon as any entrance–exit pair is connected. Each pair gets a fresh RouteExists
    /// search.
    /// </summary>
    public bool CheckIfPassageExists()
    {
        foreach (Vector2 entrancePoint in entrancePoints)
        {
            foreach (Vector2 exitPoint in exitPoints)
            {
                if (RouteExists(entrancePoint, exitPoint))
                    return true;
            }
        }
        return false;
    }

    public bool RouteExists(Vector2 start, Vector2 end)
    {
        // The visited array has the same shape as gameMatrix, so each search starts with no cell
        // marked.
        bool[][] visited = new bool[xSize][];
        for (int i = 0; i < visited.Length; i++)
        {
            visited[i] = new bool[ySize];
        }
        return CheckNeighbours(start, end, ref visited);
    }

    private bool CheckNeighbours(Vector2 start, Vector2 end, ref bool[][] visited)
    {
        // The target counts as reached only if the target cell itself is empty.
        if (gameMatrix[(int)start.x][(int)start.y] == SquareType.empty && start == end)
            return true;

        // Stops on cells already seen or not empty. A non-empty start cell therefore fails at
        // once.
        if (visited[(int)start.x][(int)start.y] || gameMatrix[(int)start.x][(int)start.y] != SquareType.empty)
            return false;

        // The cell is marked before recursing, so the search cannot loop back into it. The ||
        // chain stops at the first direction that reaches the target, trying top, then left, right
        // and bottom.
        visited[(int)start.x][(int)start.y] = true;
        return CheckTop(start, end, ref visited) || CheckLeft(start, end, ref visited) || CheckRight(start, end, ref visited) || CheckBottom(start, end, ref visited);
    }

    private bool CheckTop(Vector2 start, Vector2 end, ref bool[][] visited)
    {
        // Bounds checks use visited's shape, which matches gameMatrix, so neighbours off the grid
        // are skipped.
        if (start.y + 1 >= visited[0].Length)
            return false;
        return CheckNeighbours(new Vector2(start.x, start.y + 1), end, ref visited);
    }

    private bool CheckLeft(Vector2 start, Vector2 end, ref bool[][] visited)
    {
        if (start.x - 1 < 0)
            return false;
        return CheckNeighbours(new Vector2(start.x - 1, start.y), end, ref visited);
    }

    private bool CheckRight(Vector2 start, Vector2 end, ref bool[][] visited)
    {
        if (start.x + 1 >= visited.Length)
            return false;
        return CheckNeighbours(new Vector2(start.x + 1, start.y), end, ref visited);
    }

    private bool CheckBottom(Vector2 start, Vector2 end, ref bool[][] visited)
    {
        if (start.y - 1 < 0)
            return false;
        return CheckNeighbours(new Vector2(start.x, start.y - 1), end, ref visited);
    }
    #endregion

    #region Converting a line between 2 points into nodes where we want to create transparent walls in the preview build mode
    /// <summary>
    /// The larger of the x and y distances, truncated to an int; this is the number of steps in
    /// CreateLine.
    /// </summary>
    private int DiagonalDistance(Vector2 p0, Vector2 p1)
    {
        float dx = p1.x - p0.x, dy = p1.y - p0.y;
        return (int)Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy));
    }

    private Vector2 RoundPoint(Vector2 p)
    {
        return new Vector2(Mathf.Round(p.x), Mathf.Round(p.y));
    }

    private Vector2 LerpPoint(Vector2 p0, Vector2 p1, float t)
    {
        return new Vector2(Mathf.Lerp(p0.x, p1.x, t), Mathf.Lerp(p0.y, p1.y, t));
    }

    /// <summary>
    /// Samples N+1 evenly spaced points from p0 to p1 and rounds each one to a cell. For example,
    /// (1,1) to (4,3) gives N = 3 and the cells (1,1), (2,2), (3,2), (4,3). Each point is also
    /// appended to wallBuildingPath, which is how DrawPath and SelectWallEndPoint collect their
    /// cells.
    /// </summary>
    private List<Vector2> CreateLine(Vector2 p0, Vector2 p1)
    {
        List<Vector2> TilesToHighlight = new List<Vector2>();
        var N = DiagonalDistance(p0, p1);
        for (int step = 0; step <= N; step++)
        {
            // When p0 equals p1, N is 0; t stays 0 so the division is never done, and one point is
            // returned.
            float t = N == 0 ? 0.0f : step / (float)N;
            wallBuildingPath.Add(RoundPoint(LerpPoint(p0, p1, t)));
            TilesToHighlight.Add(RoundPoint(LerpPoint(p0, p1, t)));
        }
        return TilesToHighlight;
    }
    #endregion

    public void ChangeTileToType(Vector2 gridPos, SquareType type)
    {
        gameMatrix[(int)gridPos.x][(int)gridPos.y] = type;
    }

    #region Wall building region
    /// <summary>
    /// Starts a fresh path and shows only the empty tiles.
    /// </summary>
    public void OnBuildingModeEnabled()
    {
        buildingMode = true;
        wallBuildingPath = new List<Vector2>();
        ShowGrid();
    }

    public void OnBuildingModeDisabled()
    {
        buildingMode = false;
        HideGrid();
        wallBuildingPath = new List<Vector2>();

        // Drops every preview object and clears each tile's reference to it, so that
        // ShowTransparentWall spawns new previews next time.
        foreach (GameObject transparentWall in transparentWalls)
        {
            Spawner.Despawn(transparentWall);
        }
        transparentWalls.Clear();

        foreach (TileScript tile in tileScripts)
        {
            tile.transparentWall = null;
        }

        startTileSelected = false;
        pathSelected = false;
    }

    /// <summary>
    /// Marks the cell as a wall for the passage test only. It is set back to empty in both
    /// branches, and added to the path only if a route still exists.
    /// </summary>
    private bool SelectWallStartingPoint(Vector2 point)
    {
        gameMatrix[(int)point.x][(int)point.y] = SquareType.wall;
        if (CheckIfPassageExists())
        {
            gameMatrix[(int)point.x][(int)point.y] = SquareType.empty;
            wallBuildingPath.Add(point);
            startTileSelected = true;
            startPoint = point;
            return true;
        }

        gameMatrix[(int)point.x][(int)point.y] = SquareType.empty;
        return false;
    }

    /// <summary>
    /// Appends the line to the path and drops entries whose cells are no longer empty. It then
    /// tests the whole path as walls and sets those cells back to empty. On success the end point
    /// becomes the new startPoint; on failure the line's points are taken out of the path again.
    /// </summary>
    private bool SelectWallEndPoint(Vector2 start, Vector2 point)
    {
        var LineList = CreateLine(start, point);
        RemoveUsedPointsFromList();
        ChangeAllPointsToWall();
        if (CheckIfPassageExists())
        {
            ChangeAllPointsToEmpty();
            startTileSelected = true;
            wallBuildingPath.Add(point);
            startPoint = point;
            return true;
        }
        ChangeAllPointsToEmpty();
        foreach (Vector2 v in LineList)
        {
            if (wallBuildingPath.Contains(v))
            {
                // List.Remove drops only the first match, so a cell that appears more than once
                // keeps its other copies.
                wallBuildingPath.Remove(v);
            }
        }
        LineList.Clear();
        return false;
    }

    private void ChangeAllPointsToWall()
    {
        foreach (Vector2 pos in wallBuildingPath)
        {
            gameMatrix[(int)pos.x][(int)pos.y] = SquareType.wall;
        }
    }

    private void ChangeAllPointsToEmpty()
    {
        foreach (Vector2 pos in wallBuildingPath)
        {
            gameMatrix[(int)pos.x][(int)pos.y] = SquareType.empty;
        }
    }

    /// <summary>
    /// Rebuilds the path keeping only entries whose cell is currently empty, so walls built earlier
    /// are not counted twice.
    /// </summary>
    private void RemoveUsedPointsFromList()
    {
        List<Vector2> OpenTiles = new List<Vector2>();
        for (int i = 0; i < wallBuildingPath.Count; i++)
        {
            if (gameMatrix[(int)wallBuildingPath[i].x][(int)wallBuildingPath[i].y] == SquareType.empty)
            {
                OpenTiles.Add(wallBuildingPath[i]);
            }
        }
        wallBuildingPath = OpenTiles;
    }

    private void ShowTransparentWall()
    {
        foreach (TileScript tile in tileScripts)
        {
            if (wallBuildingPath.Contains(tile.gridPosition))
            {
                // A tile keeps its preview object. A hidden preview is shown again instead of
                // spawning a second one.
                if (tile.transparentWall == null)
                {
                    GameObject transparentWall = Spawner.CreateSpawn(transparentWallPrefab, tile.transform.position, Quaternion.identity);
                    transparentWalls.Add(transparentWall);
                    tile.AddTransparentWall(transparentWall);
                }
                else
                {
                    tile.transparentWall.SetActive(true);
                }
            }
        }
    }

    private void HighlightGridPath()
    {
    }

    private void DehighlightGrid()
    {
        foreach (TileScript tile in tileScripts)
        {
            tile.Highlight();
        }
    }

    /// <summary>
    /// Removes the previews, marks the path cells as walls, then goes tile by tile. A tile with an
    /// enemy on it gets no wall object, and its cell is set back to empty so the grid stays
    /// passable there.
    /// </summary>
    private void BuildWall()
    {
        foreach (GameObject transparentWall in transparentWalls)
        {
            Spawner.Despawn(transparentWall);
        }
        transparentWalls.Clear();

        ChangeAllPointsToWall();

        foreach (TileScript tile in tileScripts)
        {
            if (wallBuildingPath.Contains(tile.gridPosition))
            {
                tile.transparentWall = null;
                if (!tile.enemyOnTile)
                {
                    var wall = Spawner.CreateSpawn(wallPrefab, tile.transform.position, Quaternion.identity);
                    walls.Add(wall);
                    wall.GetComponent<WallScript>().tile = tile;
                }
                else
                {
                    gameMatrix[(int)tile.gridPosition.x][(int)tile.gridPosition.y] = SquareType.empty;
                }
                tile.DeHighlight();
            }
        }

        // Resets the selection so the next click starts a new path; GetWallCost returns 0 from
        // here on.
        startTileSelected = false;
        pathSelected = false;
        wallBuildingPath.Clear();
    }

    private void ShowGrid()
    {
        foreach (TileScript tile in tileScripts)
        {
            // Only empty cells show their tile, so cells under walls stay hidden.
            if (gameMatrix[(int)tile.gridPosition.x][(int)tile.gridPosition.y] == SquareType.empty)
            {
                tile.gameObject.SetActive(true);
            }
        }
    }

    private void HideGrid()
    {
        foreach (TileScript tile in tileScripts)
        {
            tile.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Charges before BuildWall because BuildWall clears the path and pathSelected, after which
    /// GetWallCost would return 0.
    /// </summary>
    public void ConfirmBuild()
    {
        CoinManager.instance.coins -= GetWallCost();
        BuildWall();
    }

    public void OnTileClick(Vector2 pos)
    {
        // A first click picks the start. Later clicks add segments from the previous end point
        // until the build is confirmed or building mode ends.
        if (startTileSelected)
        {
            if (SelectWallEndPoint(startPoint, pos))
            {
                ShowTransparentWall();
                HighlightGridPath();
                pathSelected = true;
            }
            else
            {
                // The popup object is activated first because it hides itself in its Update once
                // its timer runs out.
                UiPopup.instance.gameObject.SetActive(true);
                UiPopup.instance.DisplayPopup("Can't build here");
            }
        }
        else
        {
            pathSelected = false;
            if (SelectWallStartingPoint(pos))
            {
                ShowTransparentWall();
                HighlightGridPath();
                pathSelected = true;
            }
            else
            {
                UiPopup.instance.gameObject.SetActive(true);
                UiPopup.instance.DisplayPopup("Can't build here");
            }
        }
    }

    /// <summary>
    /// Counts distinct path tiles without an enemy, because Contains is checked once per tile. For
    /// example, 4 path tiles with one occupied and wallCost 5 give 15.
    /// </summary>
    public int GetWallCost()
    {
        int res = 0;

        if (!pathSelected)
        {
            return res;
        }

        foreach (TileScript tile in tileScripts)
        {
            if (wallBuildingPath.Contains(tile.gridPosition) && !tile.enemyOnTile)
            {
                res += wallCost;
            }
        }
        return res;
    }
    #endregion

    public void DrawPath()
    {
        // Uses the start and end tiles' local x and z as grid coordinates, then sets a tile's
        // material to highlighted if its local x,z appears in the path.
        CreateLine(new Vector2(startTile.transform.localPosition.x, startTile.transform.localPosition.z), new Vector2(endTile.transform.localPosition.x, endTile.transform.localPosition.z));
        foreach (GameObject tile in instantiatedTiles)
        {
            if (wallBuildingPath.Contains(new Vector2(tile.transform.localPosition.x, tile.transform.localPosition.z)))
            {
                tile.GetComponent<Renderer>().material = highlightedGridMaterial;
            }
            else
            {
                tile.GetComponent<Renderer>().material = normalGridMaterial;
            }
        }
    }

    #region Selecting wall

    /// <summary>
    /// Clicks on walls do nothing in building mode. Otherwise the previous wall is dehighlighted
    /// before the new one is stored, highlighted and passed to the turret HUD.
    /// </summary>
    public void SelectWall(WallScript wall)
    {
        if (buildingMode)
            return;
        if (selectedWall != null)
        {
            RemoveHighlightFromSelectedWall();
        }

        selectedWall = wall;

        HighlightSelectedWall();

        TurretHud.instance.SelectWall(wall);
    }

    private void HighlightSelectedWall()
    {
        selectedWall.Highlight();
    }

    private void RemoveHighlightFromSelectedWall()
    {
        selectedWall.Dehighlight();
    }
    #endregion
}
