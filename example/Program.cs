// The example: a console host doing Unity's part for the game. It loads the scene "Start", runs frames of
// 1/60 s, reads one command a line from standard input and prints what the screen shows after each:
// wait S, tap NAME, touch X Y, swap X1 Y1 X2 Y2, line X1 Y1 X2 Y2 ..., key escape, show, quit.
// A number given as its argument seeds Random, so a run can be played again on the same boards.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            UnityEngine.Random.seed = int.Parse(args[0]);
        }
        GameStart.Register();
        Player.Launch("Start");
        Wait(1f);
        Show();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            Console.WriteLine("> " + line.Trim());
            try
            {
                Run(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("usage: wait S | tap NAME | touch X Y | swap X1 Y1 X2 Y2 | line X1 Y1 X2 Y2 ... | key escape | show | quit");
            }
            Show();
        }
        PlayerPrefs.Save();
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "tap":
                Tap(words[1]);
                break;
            case "touch":
            case "swap":
            case "line":
                Drag(words);
                break;
            case "key":
                if (words[1] != "escape") throw new FormatException();
                Player.PressKey(KeyCode.Escape);
                Player.RunFrame();
                break;
            case "show":
                break;
            default:
                throw new FormatException();
        }
    }

    static void Wait(float seconds)
    {
        for (int i = 0; i < (int)Math.Round(seconds * 60f); i++)
        {
            Player.RunFrame();
        }
    }

    /// <summary>Presses on the first cell, moves through the others while pressed, and releases on the last.</summary>
    static void Drag(string[] words)
    {
        if (GameManger.inter == null || words.Length < 3 || words.Length % 2 == 0) throw new FormatException();
        for (int i = 1; i < words.Length; i += 2)
        {
            Vector3 screen = CellOnScreen(int.Parse(words[i]), int.Parse(words[i + 1]));
            for (int frame = 0; frame < (i == 1 ? 1 : 3); frame++)
            {
                Player.SetPointer(screen, true);
                Player.RunFrame();
            }
            if (i == words.Length - 2)
            {
                Player.SetPointer(screen, false);
                Player.RunFrame();
            }
        }
    }

    static Vector3 CellOnScreen(int x, int y)
    {
        GameManger game = GameManger.inter;
        Vector3 world = game.itemRoot.transform.TransformPoint(game.GetLatticeLocalPosition(x, y));
        return game.itemCamera.WorldToScreenPoint(world);
    }

    static void Tap(string name)
    {
        List<KeyValuePair<string, GameObject>> buttons = Buttons();
        foreach (KeyValuePair<string, GameObject> button in buttons)
        {
            if (button.Key == name && Player.Tap(button.Value)) return;
        }
        Console.WriteLine("no button " + name + " on the screen");
    }

    /// <summary>The buttons a tap reaches, by name; a name shown more than once gets #1, #2, ... in screen order.</summary>
    static List<KeyValuePair<string, GameObject>> Buttons()
    {
        List<GameObject> found = new List<GameObject>();
        foreach (GameObject go in Player.SceneObjects())
        {
            Collider collider = go.GetComponent<Collider>();
            if (go.activeInHierarchy && go.GetComponent<UIEventListener>() != null && (collider == null || collider.enabled)) found.Add(go);
        }
        List<KeyValuePair<string, GameObject>> buttons = new List<KeyValuePair<string, GameObject>>();
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (GameObject go in found)
        {
            int count = found.FindAll(other => other.name == go.name).Count;
            seen[go.name] = seen.ContainsKey(go.name) ? seen[go.name] + 1 : 1;
            buttons.Add(new KeyValuePair<string, GameObject>(count > 1 ? go.name + "#" + seen[go.name] : go.name, go));
        }
        return buttons;
    }

    /// <summary>The scene, the game status, the labels of the open panels, the buttons and the board.</summary>
    static void Show()
    {
        StringBuilder screen = new StringBuilder();
        screen.Append("scene " + Application.loadedLevelName);
        if (GameManger.inter != null) screen.Append(" | status " + GameManger.inter.gameStatus);
        screen.AppendLine();
        foreach (GameObject go in Player.SceneObjects())
        {
            if (go.transform.parent == null && go.activeSelf) ShowLabels(go, go.name, screen);
        }
        List<string> names = new List<string>();
        foreach (KeyValuePair<string, GameObject> button in Buttons())
        {
            names.Add(button.Key);
        }
        screen.AppendLine("buttons: " + string.Join(" ", names));
        if (GameManger.inter != null && GameManger.inter.gameStatus != GameStatus.LoadingGround) ShowBoard(screen);
        Console.Write(screen.ToString());
        Console.WriteLine();
    }

    /// <summary>The active labels under go, grouped under the nearest panel (an object holding one of the game's scripts).</summary>
    static void ShowLabels(GameObject go, string panel, StringBuilder screen)
    {
        foreach (Component component in go.GetComponents<MonoBehaviour>())
        {
            if (component.GetType().Assembly == typeof(GameManger).Assembly) panel = go.name;
        }
        StringBuilder texts = new StringBuilder();
        foreach (Transform child in go.transform)
        {
            UILabel label = child.GetComponent<UILabel>();
            if (!child.gameObject.activeSelf) continue;
            if (label != null && !string.IsNullOrEmpty(label.text)) texts.Append("  " + child.name + "=" + label.text.Replace("\n", " "));
        }
        if (texts.Length > 0) screen.AppendLine("[" + panel + "]" + texts);
        foreach (Transform child in go.transform)
        {
            if (child.gameObject.activeSelf) ShowLabels(child.gameObject, panel, screen);
        }
    }

    /// <summary>The board, top row first: each cell's pieces from the bottom layer up, "." for a cell with none.</summary>
    static void ShowBoard(StringBuilder screen)
    {
        LatticeMatrix matrix = GameManger.inter.getLatticeMatrix;
        for (int y = matrix.yCount - 1; y >= 0; y--)
        {
            StringBuilder row = new StringBuilder(y + " |");
            for (int x = 0; x < matrix.xCount; x++)
            {
                Lattice lattice = matrix.GetLattice(x, y);
                List<string> pieces = new List<string>();
                for (int i = 0; lattice != null && !lattice.isNull && i < lattice.defulLayerCount; i++)
                {
                    GameObject piece = lattice.GetDefulLayer(i).layerObject;
                    if (piece != null && piece.activeSelf) pieces.Add(piece.GetComponent<UI_ItemUI>().item.name);
                }
                row.Append(" " + (lattice == null || lattice.isNull ? " " : pieces.Count == 0 ? "." : string.Join("+", pieces)).PadRight(8));
            }
            screen.AppendLine(row.ToString().TrimEnd());
        }
        StringBuilder columns = new StringBuilder("   ");
        for (int x = 0; x < matrix.xCount; x++)
        {
            columns.Append(" " + x.ToString().PadRight(8));
        }
        screen.AppendLine(columns.ToString().TrimEnd());
    }
}
