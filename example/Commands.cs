// The typed commands: show, click NAME [N], tap [Y], hit NAME [OTHER], wait SECONDS. Each prints
// what it showed, or what it changed on screen (lines gone "-", lines come "+"); a click lets half
// a second pass, as a player's press does, a tap or a hit one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        if (words[0] == "show") return string.Join("\n", Show());

        List<string> before = Show();
        string done;
        switch (words[0])
        {
            case "click":
                done = Click(words.Length > 1 ? words[1] : "", words.Length > 2 ? int.Parse(words[2]) : 1);
                break;
            case "tap":
                float y = words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 0.5f;
                Host.Press(new Vector2(Screen.width / 2, y * Screen.height));
                Host.Frame();
                done = "tapped at " + y.ToString(CultureInfo.InvariantCulture);
                break;
            case "hit":
                done = Hit(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "Player");
                break;
            case "wait":
                Host.Run(float.Parse(words.Length > 1 ? words[1] : "1", CultureInfo.InvariantCulture));
                done = "waited " + (words.Length > 1 ? words[1] : "1") + " s";
                break;
            default:
                return "unknown command: " + words[0];
        }
        List<string> after = Show();
        List<string> changes = new List<string> { done };
        foreach (string l in before) if (!after.Contains(l)) changes.Add("- " + l);
        foreach (string l in after) if (!before.Contains(l)) changes.Add("+ " + l);
        return string.Join("\n", changes);
    }

    // Every active text, every enabled image's sprite, every audio source's state, by object path.
    public static List<string> Show()
    {
        List<string> lines = new List<string>();
        foreach (Transform t in FindAll<Transform>())
        {
            string path = PathOf(t);
            Text text = t.GetComponent<Text>();
            if (text != null && text.enabled && text.text != "") lines.Add(path + ": \"" + text.text + "\"");
            Image image = t.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null) lines.Add(path + " [" + image.sprite.name + "]");
            Button button = t.GetComponent<Button>();
            if (button != null && !button.interactable) lines.Add(path + " (not interactable)");
            AudioSource audio = t.GetComponent<AudioSource>();
            if (audio != null)
            {
                lines.Add(path + " (audio: " + (audio.clip != null ? audio.clip.name : "-") + (audio.isPlaying ? " playing" : "")
                    + (audio.mute ? " muted" : "") + (audio.lastOneShot != null ? ", last " + audio.lastOneShot.name : "") + ")");
            }
        }
        return lines;
    }

    static string Click(string name, int n)
    {
        Button button = Find<Button>(name, n);
        if (button == null) return "no button " + name + (n > 1 ? " " + n : "");
        if (!button.interactable) return PathOf(button.transform) + " is not interactable";
        button.onClick.Invoke();
        Host.Run(0.5f);
        return "clicked " + PathOf(button.transform);
    }

    static string Hit(string name, string other)
    {
        Collider2D a = Find<Collider2D>(name, 1), b = Find<Collider2D>(other, 1);
        if (a == null || b == null) return "no collider " + (a == null ? name : other);
        a.SendMessage("OnTriggerEnter2D", b);
        b.SendMessage("OnTriggerEnter2D", a);
        Host.Frame();
        return "hit " + PathOf(a.transform) + " with " + PathOf(b.transform);
    }

    // The n-th active one whose path ends with name or whose object's name begins with it.
    public static T Find<T>(string name, int n) where T : Component
    {
        foreach (T c in FindAll<T>())
        {
            string path = PathOf(c.transform);
            if ((path == name || path.EndsWith("/" + name) || c.name.StartsWith(name)) && --n == 0) return c;
        }
        return null;
    }

    static T[] FindAll<T>() where T : Component
    {
        return Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(T)), o => (T)o);
    }

    // Names from the root; a name that its siblings share gets its rank among them: World(Clone)[2].
    public static string PathOf(Transform t)
    {
        string name = t.name;
        if (t.parent != null)
        {
            int rank = 0, same = 0;
            for (int i = 0; i < t.parent.childCount; i++)
            {
                Transform s = t.parent.GetChild(i);
                if (s.name != name) continue;
                same++;
                if (s == t) rank = same;
            }
            if (same > 1) name += "[" + rank + "]";
            return PathOf(t.parent) + "/" + name;
        }
        return name;
    }
}
