// The host's typed commands of shared/SCENES.md: show, click, tap, key, wait, send, background and
// quit. After each command but wait, one frame runs; wait runs frames of 1/30 s for its time.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands
{
    /// <summary>Carries out one command line; false when the host is to stop.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // Splitting into at most four words keeps the rest of the line, spaces and all, in the
        // fourth. So "send Hud SetText two words" passes "two words" as one argument. A blank line
        // gives no words and runs no frame.
        var words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "show":
                Show(output);
                break;
            case "click":
                // The name is cut from the trimmed line past "click " rather than taken from
                // words, so a name with spaces, such as "Main Camera", stays whole.
                var name = line.Trim().Substring(6).Trim();
                var target = GameObject.Find(name);
                if (target == null) output.WriteLine("no active object named " + name);
                else foreach (var message in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" }) target.SendMessage(message);
                break;
            case "tap":
                // Row comes first, then column, the order in which Show prints the board and
                // compares Position. So "tap 3 5" means row 3, column 5.
                var position = new Point(int.Parse(words[1]), int.Parse(words[2]));
                var tile = Engine.SceneObjects().Select(go => go.GetComponent<PokemonBlockController>())
                    .FirstOrDefault(t => t != null && t.Position == position);
                if (tile == null) output.WriteLine("no tile at " + words[1] + " " + words[2]);
                else foreach (var message in new[] { "OnMouseDown", "OnMouseUp" }) tile.SendMessage(message);
                break;
            case "key":
                Input.ReleaseKeyNextFrame((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "wait":
                // Seconds become frames at 30 a second, parsed with a dot in any culture. 0.5
                // gives 15 frames, Math.Round takes 0.05 (1.5 frames) to 2, and zero or less runs
                // no frame.
                var frames = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) * 30);
                for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Frame();
                // Wait returns here and skips the settling frames below.
                return !Engine.QuitRequested;
            case "send":
                var receiver = GameObject.Find(words[1]);
                if (receiver == null) output.WriteLine("no active object named " + words[1]);
                else receiver.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                break;
            case "background":
                // The objects are copied first, so any object a handler adds during this pass is
                // not sent the pause message.
                foreach (var go in Engine.SceneObjects().ToArray()) go.SendMessage("OnApplicationPause", true);
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + words[0]);
                return true;
        }
        // A frame that loads a scene is followed by the new scene's first frame, so Start has run.
        while (Engine.Frame() && !Engine.QuitRequested)
        {
        }
        // This is false once Engine.QuitRequested is set, which stops Program's read loop.
        return !Engine.QuitRequested;
    }

    /// <summary>Active texts, active popup layers and the board, top row first.</summary>
    private static void Show(TextWriter output)
    {
        foreach (var go in Engine.SceneObjects())
        {
            var text = go.GetComponent<TextMesh>();
            // Newlines are escaped so each text takes one output line.
            if (text != null) output.WriteLine(go.name + ": " + text.text.Replace("\n", "\\n"));
        }
        foreach (var go in Engine.SceneObjects().Where(go => go.tag == "PopupLayer" && go.transform.parent == null))
            output.WriteLine("popup: " + go.name);

        var play = UnityEngine.Object.FindObjectOfType<PlaySceneController>();
        if (play == null) return;
        var map = Map(play);
        if (map == null) return;
        var tiles = Engine.SceneObjects().Select(go => go.GetComponent<PokemonBlockController>()).Where(t => t != null).ToList();
        output.WriteLine("board:");
        // The map keeps a border ring, so only indices 1 to length minus 2 are printed. An 11 by
        // 18 map shows rows 9 down to 1, each with columns 1 to 16.
        for (int row = map.GetLength(0) - 2; row >= 1; row--)
        {
            var cells = Enumerable.Range(1, map.GetLength(1) - 2).Select(col =>
            {
                var tile = tiles.FirstOrDefault(t => t.Position == new Point(row, col));
                if (tile == null) return ". ".PadLeft(4);
                // A cell shows the tile's index in ListBackgrounds (-1 for a sprite not in it),
                // with * when selected, padded to four characters. So "12*" prints as " 12*", and
                // an empty cell as "  . ".
                var index = Array.IndexOf(play.ListBackgrounds, tile.transform.FindChild("Pokemon").GetComponent<SpriteRenderer>().sprite);
                var selected = tile.transform.FindChild("Background").GetComponent<SpriteRenderer>().sprite.name == "selected";
                return (index + (selected ? "*" : " ")).PadLeft(4);
            });
            output.WriteLine(row.ToString().PadLeft(2) + " |" + string.Concat(cells));
        }
    }

    /// <summary>The play scene's board, border ring included; null before one is made.</summary>
    public static int[,] Map(PlaySceneController play)
    {
        // The private _pokeMap field is read by reflection. If that field is renamed in
        // PlaySceneController, GetField gives null and this line throws.
        return (int[,])typeof(PlaySceneController).GetField("_pokeMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(play);
    }
}
