// Stand-in for the game's leaderboard server (which can't be had here): a small HTTP server on a
// loopback port that keeps scores in memory and answers the four calls that
// LeaderboardSceneController makes, with the JSON that it reads. Values arrive as strings.
//   .../account/facebook/signin  remembers the name of fb_basic_info's id
//   .../score                    keeps the fid's score
//   .../score/topscore           "users" from start to end
//   .../score/topscore/v2        "me" (zero-based rank, or null), "users" (the top maxtop) and
//                                "neighbours" (radius places either side of me)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public class LeaderboardServer
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly Dictionary<string, string> _names = new Dictionary<string, string>();
    private readonly List<KeyValuePair<string, int>> _scores = new List<KeyValuePair<string, int>>();

    public LeaderboardServer(int port)
    {
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public static void Main(string[] args)
    {
        int port = args.Length == 2 && args[0] == "--port" ? int.Parse(args[1]) : 8888;
        var server = new LeaderboardServer(port);
        server.Start();
        Console.WriteLine("Leaderboard server on http://127.0.0.1:" + port + "/");
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }

    public void Start()
    {
        _listener.Start();
        _listener.BeginGetContext(OnRequest, null);
    }

    public void Stop()
    {
        _listener.Close();
    }

    private void OnRequest(IAsyncResult result)
    {
        HttpListenerContext context;
        try
        {
            context = _listener.EndGetContext(result);
            _listener.BeginGetContext(OnRequest, null);
        }
        catch (Exception)
        {
            return; // stopped
        }
        string answer;
        int status = 200;
        try
        {
            var body = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).AsObject();
            lock (_scores) answer = Answer(context.Request.Url.AbsolutePath.TrimEnd('/'), body);
            if (answer == null) status = 404;
        }
        catch (Exception e)
        {
            answer = JsonSerializer.Serialize(new { error = e.Message });
            status = 400;
        }
        Console.WriteLine(context.Request.Url.AbsolutePath + " -> " + status);
        var bytes = Encoding.UTF8.GetBytes(answer ?? "{}");
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private string Answer(string path, JsonObject body)
    {
        if (path.EndsWith("/account/facebook/signin"))
        {
            var info = body["fb_basic_info"];
            _names[Text(info, "id")] = Text(info, "name") ?? "";
            return "{\"status\":\"ok\"}";
        }
        if (path.EndsWith("/score/topscore/v2"))
        {
            var ranking = Ranking();
            int me = ranking.FindIndex(pair => pair.Key == Text(body, "fid"));
            int radius = Number(body, "radius");
            return new JsonObject
            {
                ["me"] = me < 0 ? null : Row(ranking, me),
                ["users"] = Rows(ranking, 0, Number(body, "maxtop") - 1),
                ["neighbours"] = me < 0 ? new JsonArray() : Rows(ranking, me - radius, me + radius),
            }.ToJsonString();
        }
        if (path.EndsWith("/score/topscore"))
        {
            return new JsonObject { ["users"] = Rows(Ranking(), Number(body, "start"), Number(body, "end")) }.ToJsonString();
        }
        if (path.EndsWith("/score"))
        {
            var fid = Text(body, "fid");
            _scores.RemoveAll(pair => pair.Key == fid);
            _scores.Add(new KeyValuePair<string, int>(fid, Number(body, "score")));
            return "{\"status\":\"ok\"}";
        }
        return null;
    }

    /// <summary>Best score first; equal scores keep the order in which they came.</summary>
    private List<KeyValuePair<string, int>> Ranking()
    {
        return _scores.OrderByDescending(pair => pair.Value).ToList();
    }

    private JsonArray Rows(List<KeyValuePair<string, int>> ranking, int first, int last)
    {
        var rows = new JsonArray();
        for (int rank = Math.Max(first, 0); rank <= last && rank < ranking.Count; rank++) rows.Add(Row(ranking, rank));
        return rows;
    }

    private JsonObject Row(List<KeyValuePair<string, int>> ranking, int rank)
    {
        string name;
        var fid = ranking[rank].Key;
        return new JsonObject
        {
            ["rank"] = rank,
            ["fid"] = fid,
            ["name"] = _names.TryGetValue(fid, out name) ? name : fid,
            ["score"] = ranking[rank].Value,
        };
    }

    private static string Text(JsonNode node, string key)
    {
        var value = node == null ? null : node[key];
        return value == null ? null : value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
    }

    private static int Number(JsonNode node, string key)
    {
        int value;
        return int.TryParse(Text(node, key), out value) ? value : 0;
    }
}
