/*
 * Drives the game from console commands. Main starts the engine with a save folder and a seed,
 * builds the menu scene, then reads one line at a time until input ends or the application quits.
 * Each command becomes a button click, a key press, a touch, a timed run or a focus change, and
 * each input is followed by at least one Engine.Frame so the scripts react before the next line is
 * read. Show prints the scene's state as text, reading the same objects the commands act on.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the engine's part: registers the scenes, loads scene 0, and turns the player's commands
/// into input and frames.
/// </summary>
public static class Host
{
    /// <summary>
    /// Tags whose objects Show reports with screen positions. Scenes gives these same tags to the
    /// pooled zombies, brains and items.
    /// </summary>
    static readonly string[] _shownTags = { "Enemy", "Brain", "Barrel", "Meat", "Tnt" };

    public static void Start(string dataPath, int seed)
    {
        // DataManager.Instance is cleared before scene 0 builds its own DataManager. Slots 0 and 1
        // take the builder methods from Scenes, so loading 0 starts at the menu.
        Engine.Reset(dataPath, seed);
        DataManager.Instance = null;
        Engine.scenes[0] = Scenes.Menu;
        Engine.scenes[1] = Scenes.Game;
        Engine.LoadScene(0);
    }

    /// <summary>
    /// Returns the text of the button's child named "Text", or null when there is no such child.
    /// The popup buttons get their Ok, Yes and No labels this way.
    /// </summary>
    static string Label(Button button) => button.transform.Find("Text")?.GetComponent<Text>().text;

    /// <summary>Clicks the active, interactable button with that name or label.</summary>
    public static bool Click(string name)
    {
        // Matching by label lets "click Yes" press a popup button named "Popup Button 2". When
        // several buttons match, the first one FindObjectsOfType yields wins. A frame still runs
        // when nothing matched.
        Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.interactable && (b.name == name || Label(b) == name));
        button?.onClick();
        Engine.Frame();
        return button != null;
    }

    public static void Key(KeyCode key)
    {
        Input.SetKeyDown(key);
        Engine.Frame();
    }

    /// <summary>A touch at screen pixels: pressed for one frame, released the next.</summary>
    public static void Tap(float x, float y)
    {
        // Press and release happen on separate frames. PlaceItem first sees GetMouseButtonDown and
        // shows its dummy, then sees GetMouseButtonUp and places the item.
        Input.SetMouse(true, new Vector3(x, y));
        Engine.Frame();
        Input.SetMouse(false, new Vector3(x, y));
        Engine.Frame();
    }

    public static void Focus(bool focus)
    {
        Engine.Broadcast("OnApplicationFocus", focus);
        Engine.Frame();
    }

    /// <summary>The screen: active texts and images, clickable buttons, and where the zombies,
    /// brains and items stand in screen pixels.</summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (Text text in Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
        {
            // A label child named "Text" is listed under its parent's name, so a popup button
            // reads as "Popup Button 1: Ok".
            screen.AppendLine((text.name == "Text" ? text.transform.parent.name : text.name) + ": " + text.text);
        }
        foreach (Image image in Object.FindObjectsOfType<Image>().Where(i => i.sprite != null))
        {
            screen.AppendLine(image.name + ": " + image.sprite.name);
        }
        screen.AppendLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Where(b => b.interactable).Select(b => b.name + (Label(b) == null ? "" : " (" + Label(b) + ")"))));
        foreach (Transform t in Object.FindObjectsOfType<Transform>().Where(t => _shownTags.Contains(t.tag)))
        {
            // The camera maps its 10-unit-high view onto the screen. World (0, 0) prints as half
            // the screen width and half the height, and world y = 5 prints as the top edge. F0
            // rounds to whole pixels.
            Vector3 p = Camera.main.WorldToScreenPoint(t.position);
            screen.AppendLine($"{t.name} at {p.x:F0} {p.y:F0}");
        }
        return screen.ToString();
    }

    public static void Command(string line)
    {
        // Splitting at the first space only keeps the rest as one argument. "tap 100 200" gives
        // "tap" and "100 200", which the tap case splits again.
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "click":
                if (!Click(argument)) Console.WriteLine("no button to click: " + argument);
                break;
            // Only escape is accepted; any other key name falls through to the help text.
            case "key" when argument == "escape":
                Key(KeyCode.Escape);
                break;
            case "tap":
                string[] xy = argument.Split(' ');
                Tap(float.Parse(xy[0]), float.Parse(xy[1]));
                break;
            case "wait":
                Engine.Run(float.Parse(argument));
                break;
            case "focus":
                Focus(argument == "on");
                break;
            case "show":
                Console.Write(Show());
                break;
            case "":
                break;
            default:
                Console.WriteLine("commands: click NAME, key escape, tap X Y, wait SECONDS, focus off|on, show");
                break;
        }
    }

    /// <summary>The save folder is the first argument, or one under the user's local data.</summary>
    public static void Main(string[] args)
    {
        // Using TickCount as the seed gives each start a different run.
        Start(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "zombie-smasher"), Environment.TickCount);
        // The menu gets one frame before the first command arrives.
        Engine.Frame();
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            // Each command is echoed with "> " so its output can be told apart from the next one.
            Console.WriteLine("> " + line);
            Command(line);
        }
    }
}
