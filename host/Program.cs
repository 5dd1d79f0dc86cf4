// The host: starts the game in HomeScene and takes typed commands on standard input until quit, the
// end of the input, or Application.Quit. Options: --data DIR, --leaderboard URL, --seed N.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var data = "data";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": data = args[i + 1]; break;
                case "--leaderboard": Scenes.LeaderboardAddress = args[i + 1]; break;
                case "--seed": UnityEngine.Random.InitState(int.Parse(args[i + 1])); break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return;
            }
        }
        Directory.CreateDirectory(data);
        Application.persistentDataPath = Path.GetFullPath(data);
        Scenes.Register();
        Engine.LoadScene("HomeScene");
        Engine.Frame();

        string line;
        while ((line = Console.ReadLine()) != null && Commands.Execute(line, Console.Out))
        {
        }
    }
}
