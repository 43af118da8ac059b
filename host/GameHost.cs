/*
 * Boots the game, then runs typed commands against it. Boot resets the engine, loads the "splash"
 * scene and advances one frame. Execute splits each command into a word and an optional argument,
 * then drives the engine: it waits, clicks or presses UI objects found by path, or sets keys,
 * advancing a frame after each input. Show walks the active transform tree depth first and prints
 * label text, sprite, texture and slider values under slash-joined paths, followed by the open
 * windows. Named numbers same-named siblings so that each printed path names one object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

// The start: does Unity's part for the game. Loads the first scene, "splash" (which hands on to "start"),
// runs frames and takes typed commands.
public static class GameHost
{
    public static void Boot()
    {
        Engine.Reset();
        GC.KeepAlive(typeof(GameMgr));
        Engine.LoadScene("splash");
        // Advances one frame so the loaded scene has run once before the first command is read.
        Engine.Frame();
    }

    // Runs one typed command; false once the game should end.
    public static bool Execute(string line, TextWriter output)
    {
        // Splitting into at most two parts keeps spaces inside the argument, so "click Root/Ok
        // Button" gives "click" and "Root/Ok Button"; a blank line gives no parts and is ignored.
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return true;
        }
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait":
                // Invariant parsing means "wait 0.5" reads as half a unit in any locale; an empty
                // or malformed number throws out of Execute.
                Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
            case "press":
            case "release":
                GameObject go = Engine.FindPath(arg);
                // A missing or hidden target only prints a message, and no frame is advanced for
                // it.
                if (go == null || !go.activeInHierarchy)
                {
                    output.WriteLine("not shown: " + arg);
                    break;
                }
                if (parts[0] == "click")
                {
                    UICamera.Click(go);
                }
                else
                {
                    // Press and release share one call; the flag is true only for "press".
                    UICamera.Press(go, parts[0] == "press");
                }
                Engine.Frame();
                break;
            case "keydown":
            case "keyup":
                // The key name is matched ignoring case, so "keydown space" works; an unknown name
                // throws.
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true), parts[0] == "keydown");
                Engine.Frame();
                break;
            case "show":
                Show(arg, output);
                break;
            case "quit":
                // Quit ends at once, without checking whether the engine asked to quit.
                return false;
            default:
                output.WriteLine("unknown command: " + parts[0]);
                break;
        }
        // Every other command keeps the loop going unless the engine has a quit request pending.
        return !Engine.QuitRequested;
    }

    public static void Quit()
    {
        Engine.Quit();
    }

    public static void Show(string path, TextWriter output)
    {
        if (path.Length > 0)
        {
            GameObject root = Engine.FindPath(path);
            if (root == null)
            {
                output.WriteLine("not found: " + path);
                return;
            }
            Show(root.transform, path, output);
        }
        else
        {
            foreach (var (go, name) in Named(Engine.Roots))
            {
                Show(go.transform, name, output);
            }
        }
        // The open windows are listed after the tree in both branches, but not after "not found".
        output.WriteLine("windows: " + string.Join(", ", WindowManager.Instance.OpenedWindows()));
    }

    static void Show(Transform t, string path, TextWriter output)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        var shown = new StringBuilder();
        UILabel label = t.GetComponent<UILabel>();
        if (label != null)
        {
            shown.Append(" text=\"").Append(label.text).Append('"');
        }
        UISprite sprite = t.GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
        {
            shown.Append(" sprite=").Append(sprite.spriteName);
        }
        UITexture texture = t.GetComponent<UITexture>();
        if (texture != null && texture.mainTexture != null)
        {
            shown.Append(" texture=").Append(texture.mainTexture.name);
        }
        UISlider slider = t.GetComponent<UISlider>();
        if (slider != null)
        {
            // "0.##" prints at most two decimals: 0.5 gives "0.5", 1 gives "1", 0.333 gives
            // "0.33".
            shown.Append(" value=").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture));
        }
        // Only objects with at least one shown property get a line, e.g. Root/Title: text="Hi";
        // their children are walked either way.
        if (shown.Length > 0)
        {
            output.WriteLine(path + ":" + shown);
        }
        // All children are collected, inactive ones included, so sibling numbering does not change
        // when an object is hidden.
        var children = new List<GameObject>();
        for (int i = 0; i < t.childCount; i++)
        {
            children.Add(t.GetChild(i).gameObject);
        }
        foreach (var (child, name) in Named(children))
        {
            Show(child.transform, path + "/" + name, output);
        }
    }

    // Siblings of one name are told apart as name, name#2, name#3 ...
    static IEnumerable<(GameObject, string)> Named(IEnumerable<GameObject> objects)
    {
        var seen = new Dictionary<string, int>();
        foreach (GameObject go in objects)
        {
            // A new name leaves n at 0 and becomes 1, so it keeps its plain name; a third sibling
            // "Item" gets n 3 and becomes "Item#3". Each name is counted separately.
            seen.TryGetValue(go.name, out int n);
            seen[go.name] = ++n;
            yield return (go, n == 1 ? go.name : go.name + "#" + n);
        }
    }
}
