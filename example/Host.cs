// The host's side of the stand-in engine: it loads the scenes and turns a player's commands into
// frames, pad presses, stick and key input, and contacts (see the README for the commands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XboxCtrlrInput;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Plays the game from text commands. Each call to Execute handles one line, drives Engine, Input
/// or scene objects, and prints errors for bad input instead of throwing.
/// </summary>
public class Host
{
    /// <summary>
    /// Engine is reset first, then the scene builders are registered, and the menu scene is loaded
    /// at once.
    /// </summary>
    public Host()
    {
        Engine.Reset();
        GameScenes.Register();
        Engine.LoadNow("Scene_Menu");
    }

    public void Execute(string line)
    {
        // Text after # is ignored, e.g. "wait 2 # pause" runs "wait 2". Blank lines are skipped
        // without an echo.
        var text = line.Split('#')[0].Trim();
        if (text.Length == 0) return;
        Engine.Out.WriteLine("> " + text);
        var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "menu":
                    var menu = Object.FindObjectOfType<MainMenuBehaviour>();
                    // "menu 2 hard" parses the difficulty name ignoring case, sets Hard (value 2),
                    // then plays with 2.
                    menu.SetDifficulty((int)Enum.Parse<Difficulty>(words[2], true));
                    menu.Play(int.Parse(words[1]));
                    Engine.Step();
                    break;
                case "wait":
                    Engine.Run(Number(words[1]));
                    break;
                case "press":
                    // The key name is built from the pad number and the XboxButton's integer
                    // value.
                    Input.PressKey("Joystick" + int.Parse(words[1]) + "Button" + (int)Enum.Parse<XboxButton>(words[2], true));
                    Engine.Step();
                    break;
                case "stick":
                    // Takes pad, left or right, then X and Y. No frame is stepped here, unlike
                    // press and key.
                    var stick = words[2] == "left" ? "LeftStick" : words[2] == "right" ? "RightStick" : throw new ArgumentException("left or right");
                    Input.SetAxis("Joystick" + int.Parse(words[1]) + stick + "X", Number(words[3]));
                    Input.SetAxis("Joystick" + int.Parse(words[1]) + stick + "Y", Number(words[4]));
                    break;
                case "key":
                    Input.PressKey(Enum.Parse<KeyCode>(words[1], true).ToString());
                    Engine.Step();
                    break;
                case "axis":
                    Input.SetAxis(words[1], Number(words[2]));
                    break;
                case "touch":
                    Touch(Collider(words[1]), Collider(words[2]));
                    break;
                case "leave":
                    Engine.Leave(Collider(words[1]), Collider(words[2]));
                    break;
                case "show":
                    // On its own it lists the root objects. With a path it prints that object,
                    // with its position, and its whole subtree.
                    Show(words.Length > 1 ? Find(text.Substring(4).Trim()) : null, asked: true);
                    break;
                case "screen":
                    Screen.width = int.Parse(words[1]);
                    Screen.height = int.Parse(words[2]);
                    break;
                case "seed":
                    Random.InitState(int.Parse(words[1]));
                    break;
                default:
                    throw new ArgumentException("unknown command " + words[0]);
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
        {
            // Only these exception types are caught, covering bad numbers, missing words, unknown
            // commands and missing objects. Any other exception leaves Execute.
            Engine.Out.WriteLine("error: " + e.Message);
        }
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same whatever the locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>A path from a root, such as Map/Sector2/Gears, or P1 to P4 for a player.</summary>
    public static GameObject Find(string path)
    {
        // P3 becomes Player3(Clone). Other paths split at the first slash, e.g. Map/Sector2/Gears
        // becomes root Map and child path Sector2/Gears.
        if (path.Length == 2 && path[0] == 'P') path = "Player" + path[1] + "(Clone)";
        var parts = path.Split('/', 2);
        var root = Engine.Roots.FirstOrDefault(r => r.name == parts[0]);
        var found = parts.Length == 1 ? root : root?.transform.Find(parts[1])?.gameObject;
        return found ?? throw new ArgumentException("no object " + path);
    }

    static Collider2D Collider(string path) => Find(path).GetComponent<Collider2D>() ?? throw new ArgumentException("no collider on " + path);

    /// <summary>A body that touches a Stage lands on top of it.</summary>
    static void Touch(Collider2D a, Collider2D b)
    {
        // Only a solid rigidbody body meeting a solid Stage is moved: it keeps its x and goes one
        // unit above the Stage, so the floor at -4 puts it at -3. Engine hears of the contact
        // either way.
        if (b.CompareTag("Stage") && a.GetComponent<Rigidbody2D>() != null && !a.isTrigger && !b.isTrigger)
        {
            a.transform.position = new Vector3(a.transform.position.x, b.transform.position.y + 1);
        }
        Engine.Touch(a, b);
    }

    static void Show(GameObject go, string indent = "", bool asked = false)
    {
        if (go == null)
        {
            foreach (var root in Engine.Roots) Engine.Out.WriteLine(Describe(root));
            return;
        }
        Engine.Out.WriteLine(indent + Describe(go, asked));
        for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, indent + "  ");
    }

    static string Describe(GameObject go, bool asked = false)
    {
        var parts = new List<string> { go.name };
        if (!go.activeSelf) parts.Add("[inactive]");
        var t = go.transform;
        // The position is shown when asked for or for rigidbody objects. Rotation and scale appear
        // only when they differ from their defaults.
        if (asked || go.GetComponent<Rigidbody2D>() != null) parts.Add("at " + t.position);
        if (!t.eulerAngles.Equals(default(Vector3))) parts.Add("rotation " + t.eulerAngles);
        if (t.localScale.x != 1 || t.localScale.y != 1) parts.Add("scale " + (Vector2)t.localScale);
        foreach (var c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case Text text: parts.Add("text \"" + text.text + "\""); break;
                case Image image: parts.Add("image " + image.sprite?.name); break;
                case SpriteRenderer r:
                    parts.Add("sprite " + r.sprite?.name + (r.color.Equals(Color.white) ? "" : " colour " + r.color));
                    var flash = r.material.GetFloat("_FlashAmount");
                    if (flash != 0) parts.Add("flash " + flash.ToString("0.##", CultureInfo.InvariantCulture));
                    break;
                case Animator animator when animator.currentClip != null: parts.Add("plays " + animator.currentClip); break;
                case Camera camera: parts.Add("size " + camera.orthographicSize.ToString("0.##", CultureInfo.InvariantCulture)); break;
                case AudioSource source when source.isPlaying: parts.Add("audio " + source.clip?.name); break;
            }
        }
        return string.Join("  ", parts);
    }
}
