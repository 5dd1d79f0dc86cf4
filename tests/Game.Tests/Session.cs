using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A run of the game in a new data folder, its scenes built by the host and driven by the
/// host's commands; the engine's log is kept in Log.</summary>
public sealed class Session : IDisposable
{
    public readonly string Data = Directory.CreateTempSubdirectory("game").FullName;
    public readonly StringWriter Log = new StringWriter();
    private readonly TextWriter _console = Console.Out;

    public Session(int seed = 1, string leaderboard = null)
    {
        Console.SetOut(Log);
        Application.persistentDataPath = Data;
        Engine.QuitRequested = false;
        PokemonBlockController.Freeze = false;
        UnityEngine.Random.InitState(seed);
        Scenes.LeaderboardAddress = leaderboard;
        Scenes.Register();
        Restart("HomeScene");
    }

    /// <summary>Opens the scene anew, as the next start of the program would, and runs its first frame.</summary>
    public void Restart(string scene)
    {
        Engine.LoadScene(scene);
        Engine.Frame();
    }

    public string Run(params string[] commands)
    {
        var output = new StringWriter();
        foreach (var command in commands) Commands.Execute(command, output);
        return output.ToString();
    }

    public GameObject Find(string name) { return GameObject.Find(name); }

    public string Text(string name) { return Find(name).GetComponent<TextMesh>().text; }

    public bool Shows(string popup) { return Find(popup + "(Clone)") != null; }

    public PlaySceneController Play { get { return UnityEngine.Object.FindObjectOfType<PlaySceneController>(); } }

    public List<PokemonBlockController> Tiles
    {
        get { return Engine.SceneObjects().Select(go => go.GetComponent<PokemonBlockController>()).Where(t => t != null).ToList(); }
    }

    public int[,] Map { get { return Commands.Map(Play); } }

    public float Cutoff { get { return Find("Foreground").GetComponent<SpriteRenderer>().material.GetFloat("_Cutoff"); } }

    public string SavePath { get { return Path.Combine(Data, PlaySceneController.SaveFileName); } }

    /// <summary>From home: Play now, close the first-game help, then Normal.</summary>
    public void NewNormalGame()
    {
        Run("click PlayNowButton", "click DismissButton", "click NormalButton");
    }

    /// <summary>Two tiles that link (or, asked for, that don't), as two "tap" commands.</summary>
    public string[] LinkablePair(bool links = true)
    {
        var tiles = Tiles;
        var map = Map;
        foreach (var a in tiles)
            foreach (var b in tiles)
                if (a != b && PathFinding.Find(map, map.GetLength(0), map.GetLength(1), a.Position, b.Position).Count > 0 == links)
                    return new[] { Tap(a.Position), Tap(b.Position) };
        throw new InvalidOperationException("no such pair");
    }

    /// <summary>The selected or highlighted tiles, as "tap" commands.</summary>
    public string[] Highlighted()
    {
        return Tiles.Where(t => t.transform.FindChild("Background").GetComponent<SpriteRenderer>().sprite.name == "selected")
            .Select(t => Tap(t.Position)).ToArray();
    }

    public static string Tap(Point p) { return "tap " + p.X + " " + p.Y; }

    /// <summary>A board from its interior rows, top row first, with the empty border ring around.</summary>
    public static int[,] Board(params string[] rows)
    {
        var cells = rows.Select(r => r.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray()).ToArray();
        var map = new int[cells.Length + 2, cells[0].Length + 2];
        for (int i = 0; i < cells.Length; i++)
            for (int j = 0; j < cells[i].Length; j++)
                map[cells.Length - i, j + 1] = cells[i][j];
        return map;
    }

    public void WriteSave(int[,] map, int level = 1, int time = 100, int reborn = 10, int score = 0)
    {
        var state = new SaveGameState
        {
            Map = map, MapHeight = map.GetLength(0), MapWidth = map.GetLength(1), BlockScale = 1,
            NumberOfPokemonSpecies = map.Cast<int>().Max(), Level = level, Time = time, RebornCount = reborn, Score = score,
            ZeroCount = map.Cast<int>().Count(v => v == 0),
        };
        using (var file = File.Create(SavePath)) new BinaryFormatter().Serialize(file, state);
    }

    public SaveGameState ReadSave()
    {
        using (var file = File.OpenRead(SavePath)) return (SaveGameState)new BinaryFormatter().Deserialize(file);
    }

    /// <summary>Runs frames until the condition holds, for at most the given seconds of game time.</summary>
    public void WaitUntil(Func<bool> condition, float seconds = 10)
    {
        for (int i = 0; i < seconds * 30 && !condition(); i++) Engine.Frame();
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        Directory.Delete(Data, true);
    }
}
