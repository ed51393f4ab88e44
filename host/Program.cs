using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does Unity's part for the game. It builds the one scene object the game needs (FBootstrap,
/// with its loading text), runs frames of 1/60 s, and plays commands, one a line, from the script named by
/// the first argument or from standard input:
///   tap X Y | press X Y | move X Y | release X Y   the mouse at a screen pixel, origin bottom left
///   touch X Y                                      a finger taps the screen there (a phone's tap)
///   key NAME                                       a KeyCode, down then up
///   text STRING                                    typed text
///   wait SECONDS                                   runs frames
///   screen                                         lists what is shown and heard: texts, labels, buttons with their
///                                                  rectangles and sprites, the UI's other sprites with their
///                                                  rectangles, the world's sprites (room pictures, the world map)
///                                                  with their places, the sounds playing and their volumes
///   pause | resume                                 the program goes to the background, or comes back
///   url URL                                        a link opens the game: HandleCustomURL to zPluginRelay, as the phone does
///   quit
/// Blank lines and lines starting with '#' are skipped. The game's log goes to standard output.
/// With the argument --item-grant it runs only the item grant stand-in (stubs/ItemGrant) until Enter.
/// </summary>
public static class Program
{
    private const float cFrameTime = 1.0f / 60.0f;

    /// <summary>
    /// Frames the mouse button is held down in a tap.
    /// </summary>
    private const int cTapFrames = 6;

    /// <summary>
    /// The stages the game adds, in draw order.
    /// </summary>
    private static readonly string[] cStageNames = { "World2", "UI", "Debug" };

    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "--item-grant")
        {
            using (ItemGrantServer server = new ItemGrantServer())
            {
                Console.WriteLine("Item grant stand-in (Enter stops it); its key line for UserConfig.txt:");
                Console.WriteLine("ItemGrantAddress=" + server.Address);
                Console.ReadLine();
            }
            return 0;
        }
        CreateScene();

        TextReader input = (args.Length > 0) ? File.OpenText(args[0]) : Console.In;
        string line;
        while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                if (!RunCommand(line))
                {
                    break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("Bad command: " + line + " (" + e.Message + ")");
            }
        }
        return 0;
    }

    /// <summary>
    /// The boot scene: a GameObject with FBootstrap, and under it the loading canvas with the percentage text.
    /// </summary>
    private static void CreateScene()
    {
        GameObject bootstrapObject = new GameObject("Bootstrap");
        bootstrapObject.SetActive(false);
        GameObject canvasObject = new GameObject("LoadingCanvas");
        canvasObject.transform.SetParent(bootstrapObject.transform);
        GameObject percentObject = new GameObject("PercentInitialized");
        percentObject.transform.SetParent(canvasObject.transform);

        FBootstrap bootstrap = bootstrapObject.AddComponent<FBootstrap>();
        bootstrap.LoadingCanvas = canvasObject.AddComponent<Canvas>();
        bootstrap.PercentInitializedText = percentObject.AddComponent<Text>();
        bootstrapObject.SetActive(true);
    }

    /// <summary>
    /// Runs one command; false for quit.
    /// </summary>
    private static bool RunCommand(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "tap":
                MouseTo(words);
                EngineHost.MouseButtonDown(0);
                RunFrames(cTapFrames);
                EngineHost.MouseButtonUp(0);
                RunFrames(1);
                break;
            case "touch":
                Vector2 finger = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                EngineHost.TouchBegin(0, finger.x, finger.y);
                RunFrames(cTapFrames);
                EngineHost.TouchEnd(0, finger.x, finger.y);
                RunFrames(1);
                break;
            case "press":
                MouseTo(words);
                EngineHost.MouseButtonDown(0);
                RunFrames(1);
                break;
            case "move":
                MouseTo(words);
                RunFrames(1);
                break;
            case "release":
                MouseTo(words);
                EngineHost.MouseButtonUp(0);
                RunFrames(1);
                break;
            case "key":
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                EngineHost.KeyDown(key);
                RunFrames(1);
                EngineHost.KeyUp(key);
                RunFrames(1);
                break;
            case "text":
                EngineHost.TypeText(line.Substring(words[0].Length).Trim());
                RunFrames(1);
                break;
            case "wait":
                RunFrames(Mathf.Max(1, Mathf.RoundToInt(float.Parse(words[1], CultureInfo.InvariantCulture) / cFrameTime)));
                break;
            case "screen":
                PrintScreen();
                break;
            case "pause":
            case "resume":
                EngineHost.SetPaused(words[0] == "pause");
                RunFrames(1);
                break;
            case "url":
                GameObject relay = GameObject.Find("zPluginRelay");
                if (relay == null)
                {
                    Console.WriteLine("SendMessage: object zPluginRelay not found");
                }
                else
                {
                    relay.SendMessage("HandleCustomURL", words[1]);
                }
                RunFrames(1);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("Unknown command: " + words[0] + " (tap, touch, press, move, release, key, text, wait, screen, pause, resume, url, quit)");
                break;
        }
        return true;
    }

    private static void MouseTo(string[] words)
    {
        EngineHost.MouseMove(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
    }

    private static void RunFrames(int count)
    {
        for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
        {
            EngineHost.RunFrame(cFrameTime);
        }
    }

    /// <summary>
    /// Stands in for looking at the screen and listening: the scene's shown texts, then each stage's visible
    /// labels, buttons and sprites, a button with its text, its rectangle in screen pixels and its sprites, a
    /// sprite with its rectangle and its atlas element, then the world's sprites that have art with their
    /// centres on the screen (their art is blank), then the sounds playing.
    /// </summary>
    private static void PrintScreen()
    {
        foreach (Text text in Object.FindObjectsOfType<Text>())
        {
            if (text.enabled && text.gameObject.activeInHierarchy && text.text.Length > 0)
            {
                Console.WriteLine("  text \"" + text.text + "\"");
            }
        }
        foreach (string stageName in cStageNames)
        {
            FStage stage = Futile.GetStage(stageName);
            if (stage != null)
            {
                PrintNode(stage);
            }
        }
        Camera camera = FApp.World != null ? FApp.World.Camera : null;
        foreach (SpriteRenderer renderer in Object.FindObjectsOfType<SpriteRenderer>())
        {
            if (renderer.enabled && renderer.gameObject.activeInHierarchy && renderer.sprite != null)
            {
                Vector3 centre = camera != null ? camera.WorldToScreenPoint(renderer.bounds.center) : Vector3.zero;
                Console.WriteLine("  sprite " + renderer.sprite.name + (camera == null ? string.Empty
                    : string.Format(CultureInfo.InvariantCulture, " at ({0:0},{1:0})", centre.x, centre.y)));
            }
        }
        foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
        {
            if (source.isPlaying)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  sound {0} volume {1:0.##}", source.clip.name, source.volume));
            }
        }
    }

    private static void PrintNode(FNode node)
    {
        if (!node.Visible)
        {
            return;
        }
        FUIButton button = node as FUIButton;
        FLabel label = node as FLabel;
        FSprite sprite = node as FSprite;
        if (button != null)
        {
            Console.WriteLine("  button " + button.Name + " \"" + LabelTexts(button) + "\" " + ScreenRectText(button) + SpriteNames(button));
            return;
        }
        if (label != null && label.Text.Length > 0)
        {
            Console.WriteLine("  label \"" + label.Text + "\"");
        }
        if (sprite != null && !string.IsNullOrEmpty(sprite.ElementName))
        {
            Console.WriteLine("  sprite " + sprite.Name + " " + ScreenRectText(sprite) + (sprite.Name == sprite.ElementName ? string.Empty : " " + sprite.ElementName));
        }
        for (int i = 0; i < node.GetChildCount(); i++)
        {
            PrintNode(node.GetChildAt(i));
        }
    }

    /// <summary>
    /// The node's rectangle in screen pixels, "(left,bottom)-(right,top)".
    /// </summary>
    private static string ScreenRectText(FNode node)
    {
        Rect rect = node.ScreenRect;
        Vector2 min = Futile.Screen.GlobalToScreen(rect.min);
        Vector2 max = Futile.Screen.GlobalToScreen(rect.max);
        return string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0})-({2:0},{3:0})", min.x, min.y, max.x, max.y);
    }

    /// <summary>
    /// The atlas elements of the button's visible sprites (its background and icon), each after a space.
    /// </summary>
    private static string SpriteNames(FNode button)
    {
        string names = string.Empty;
        for (int i = 0; i < button.GetChildCount(); i++)
        {
            FSprite sprite = button.GetChildAt(i) as FSprite;
            if (sprite != null && sprite.Visible && !string.IsNullOrEmpty(sprite.ElementName))
            {
                names += " " + sprite.ElementName;
            }
        }
        return names;
    }

    /// <summary>
    /// The texts of the visible labels under the node, joined by " | ".
    /// </summary>
    private static string LabelTexts(FNode node)
    {
        string texts = string.Empty;
        for (int i = 0; i < node.GetChildCount(); i++)
        {
            FNode child = node.GetChildAt(i);
            FLabel label = child as FLabel;
            string text = !child.Visible ? string.Empty : (label != null) ? label.Text : LabelTexts(child);
            if (text.Length > 0)
            {
                texts += ((texts.Length > 0) ? " | " : string.Empty) + text;
            }
        }
        return texts;
    }
}
