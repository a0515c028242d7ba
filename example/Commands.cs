using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The user's side of the start: each command it reads is a public call here, which the tests
/// make too.
/// </summary>
public static class Commands
{
    static readonly string[] Directions = { "up", "down", "left", "right" };

    /// <summary>
    /// Registers the scenes and prefabs and loads MenuScene, as the game's first start does.
    /// </summary>
    public static void Start()
    {
        Scenes.Register();
        Host.Reset();
        Host.LoadScene("MenuScene");
        Host.Frame();
    }

    /// <summary>
    /// Runs one command line; false once the program is to end.
    /// </summary>
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "":
                break;
            case "click":
                Click(argument);
                break;
            case "hold":
                Hold(argument);
                break;
            case "release":
                Release(argument);
                break;
            case "key":
                Key(argument);
                break;
            case "wait":
                Host.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "look":
                Console.Write(Look());
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return !Host.HasQuit;
    }

    /// <summary>
    /// Clicks the first active control named so or showing that text: a 2D Toolkit button is
    /// pressed for one frame, then released; any other control is sent OnClick.
    /// </summary>
    public static void Click(string name)
    {
        GameObject control = Find(name);
        if (control == null)
        {
            Console.WriteLine("nothing to click: " + name);
            return;
        }
        var button = control.GetComponent<tk2dButton>();
        if (button != null)
        {
            button.Press();
            Host.Frame();
            button.Release();
        }
        else
        {
            control.SendMessage("OnClick");
        }
        Host.Frame();
    }

    /// <summary>
    /// Holds a 2D Toolkit button (Fire) or a D-pad direction until it is released.
    /// </summary>
    public static void Hold(string name)
    {
        Press(name, true);
    }

    public static void Release(string name)
    {
        Press(name, false);
    }

    static void Press(string name, bool down)
    {
        ETCDPad pad = Object.FindObjectOfType<ETCDPad>();
        GameObject control = Find(name);
        tk2dButton button = control == null ? null : control.GetComponent<tk2dButton>();
        if (Directions.Contains(name) && pad != null)
        {
            if (down)
            {
                pad.Hold(name);
            }
            else
            {
                pad.Release();
            }
        }
        else if (button != null)
        {
            if (down)
            {
                button.Press();
            }
            else
            {
                button.Release();
            }
        }
        else
        {
            Console.WriteLine("nothing to hold: " + name);
            return;
        }
        Host.Frame();
    }

    public static void Key(string name)
    {
        if (name != "escape")
        {
            Console.WriteLine("unknown key: " + name);
            return;
        }
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
    }

    static GameObject Find(string name)
    {
        return Host.ActiveObjects().FirstOrDefault(go => IsControl(go) && (go.name == name || TextsOf(go).Contains(name)));
    }

    static bool IsControl(GameObject go)
    {
        return go.GetComponents<MonoBehaviour>().Any(b => b is tk2dButton
            || b.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
    }

    static string[] TextsOf(GameObject go)
    {
        return Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject)
            .Where(c => c.activeSelf).Prepend(go).Select(Text).Where(t => t != null).ToArray();
    }

    static string Text(GameObject go)
    {
        var label = go.GetComponent<UILabel>();
        var mesh = go.GetComponent<tk2dTextMesh>();
        return label != null ? label.text : mesh != null ? mesh.text : null;
    }

    /// <summary>
    /// The scene's name, one line per active text, and while a stage is loaded the field.
    /// </summary>
    public static string Look()
    {
        var screen = new StringBuilder("scene: " + Host.SceneName + "\n");
        foreach (GameObject go in Host.ActiveObjects())
        {
            if (!string.IsNullOrEmpty(Text(go)))
            {
                screen.Append(go.name + ": " + Text(go) + "\n");
            }
        }
        if (Object.FindObjectOfType<LevelManager>() != null)
        {
            screen.Append(Field());
        }
        return screen.ToString();
    }

    /// <summary>
    /// One character a cell, walls around; where several things share a cell the one that moves
    /// shows.
    /// </summary>
    public static string Field()
    {
        int size = Scenes.Size + 2;
        var cells = new char[size, size];
        var rank = new int[size, size];
        for (int row = 0; row < size; row++)
        {
            for (int column = 0; column < size; column++)
            {
                bool border = row == 0 || column == 0 || row == size - 1 || column == size - 1;
                cells[row, column] = border ? '#' : '.';
            }
        }
        foreach (GameObject go in Host.ActiveObjects())
        {
            char mark = Mark(go, out int priority);
            int column = (int)Math.Round(go.transform.position.x / Scenes.Cell) + 7;
            int row = 7 - (int)Math.Round(go.transform.position.y / Scenes.Cell);
            if (mark != 0 && row > 0 && column > 0 && row < size - 1 && column < size - 1 && priority > rank[row, column])
            {
                cells[row, column] = mark;
                rank[row, column] = priority;
            }
        }
        var field = new StringBuilder();
        for (int row = 0; row < size; row++)
        {
            for (int column = 0; column < size; column++)
            {
                field.Append(cells[row, column]);
            }
            field.Append('\n');
        }
        return field.ToString();
    }

    /// <summary>
    /// The mark of each tag, and its priority in a shared cell.
    /// </summary>
    static readonly (string, char, int)[] Marks =
    {
        ("Player", 'P', 6), ("Enemy", 'E', 6), ("BulletPlayer", '*', 5), ("BulletEnemy", 'o', 5), ("Bonus", '+', 4),
        ("Brick", 'B', 2), ("BrickCastle", 'B', 2), ("Stone", 'S', 2), ("Ice", ':', 1),
    };

    static char Mark(GameObject go, out int priority)
    {
        var found = Marks.FirstOrDefault(m => go.CompareTag(m.Item1));
        priority = found.Item3;
        if (found.Item2 != 0)
        {
            return found.Item2;
        }
        priority = 3;
        if (go.CompareTag("Bird"))
        {
            return go.GetComponent<tk2dSprite>().spriteName == "bird/1" ? 'X' : 'H';
        }
        if (go.name == "Appear")
        {
            return '@';
        }
        priority = 2;
        return go.layer == 4 ? '~' : (char)0;
    }
}
