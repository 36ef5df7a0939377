// The start: plays Unity's part. It registers the three scenes, loads the menu, and turns typed
// commands (from standard input, or a file named on the command line) into clicks and frames.
using System;
using System.IO;
using System.Linq;
using System.Text;
using TDSTK;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    public static void Main(string[] args)
    {
        Start();
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            try
            {
                if (!Exec(line))
                    break;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        // Unity saves PlayerPrefs when the application quits.
        PlayerPrefs.Save();
    }

    public static void Start()
    {
        Headless.Reset();
        Prefabs.Build();
        Headless.RegisterScene(1, Scenes.Menu);
        Headless.RegisterScene(2, Scenes.Level);
        Headless.RegisterScene(3, Scenes.Tutorial);
        SceneManager.LoadScene(1);
        Headless.Frame();
        Headless.Frame();
    }

    // Runs one command; false on quit. Input is followed by two frames, so that what it started
    // (a scene, a window) has run its Start.
    public static bool Exec(string line)
    {
        string[] w = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return true;
        int n = w.Length > 2 ? int.Parse(w[2]) : 1;
        switch (w[0])
        {
            case "click":
                if (!Headless.Click(w[1], n))
                    Console.WriteLine(w[1] + " is disabled");
                break;
            case "press":
                Headless.Press(w[1], 1, w.Length > 3 ? new Vector2(float.Parse(w[2]), float.Parse(w[3])) : Vector2.zero);
                break;
            case "release":
                Headless.Release(w[1]);
                break;
            case "tap":
                Headless.Tap(float.Parse(w[1]), float.Parse(w[2]));
                break;
            case "wait":
                Headless.Run(float.Parse(w[1]));
                return true;
            case "show":
                Console.Write(Show());
                return true;
            case "quit":
                return false;
            default:
                Console.WriteLine("commands: click NAME [N], press NAME [X Y], release NAME, tap X Y, wait SECONDS, show, quit");
                return true;
        }
        Headless.Frame();
        Headless.Frame();
        return true;
    }

    // The screen: scene, time, money, the UI, and with a grid loaded a map of it.
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("== scene " + Headless.scene + "  time x" + Time.timeScale + "  coins " + CoinManager.instance.coins + "  diamonds " + CoinManager.instance.diamonds);
        foreach (string line in Headless.Screen())
            screen.AppendLine(line);
        TutorialGridController grid = TutorialGridController.instance;
        if (grid == null)
            return screen.ToString();
        char[][] map = Enumerable.Range(0, grid.ySize).Select(y => Enumerable.Range(0, grid.xSize).Select(x => ".TW#"[(int)grid.gameMatrix[x][y]]).ToArray()).ToArray();
        foreach (Vector2 cell in grid.wallBuildingPath)
            map[(int)cell.y][(int)cell.x] = '+';
        foreach (WallScript wall in UnityEngine.Object.FindObjectsOfType<WallScript>().Where(w => w.turret != null))
            map[(int)wall.tile.gridPosition.y][(int)wall.tile.gridPosition.x] = (char)('0' + wall.turret.currentLevel);
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.GetComponent<UnitAI>() != null || t.name == "TankModel(Clone)"))
            map[(int)Mathf.Round(t.position.z)][(int)Mathf.Round(t.position.x)] = t.name == "TankModel(Clone)" ? 'T' : 'e';
        screen.AppendLine("map (# fixed wall, W wall, 1-3 turret level, e enemy, T player unit, + preview):");
        foreach (char[] row in map.Reverse())
            screen.AppendLine(new string(row));
        return screen.ToString();
    }
}
