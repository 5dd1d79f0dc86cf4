/*
 * Runs the leaderboard popup against a local LeaderboardServer seeded with twelve scores, p1 to
 * p12 at 100 to 1200 points, with p12 signed in under a long display name. xUnit builds a new
 * instance for each test, so every test gets its own server on its own port, which Dispose stops.
 * The tests check the rank, name and score rows, the white highlight on the current player and the
 * break line shown for a player far down the list.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class LeaderboardTests : IDisposable
{
    private readonly LeaderboardServer _server;
    private readonly string _address;

    public LeaderboardTests()
    {
        // Binding to port 0 lets the system choose a free port, which is read and then released
        // for the server to take.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _server = new LeaderboardServer(port);
        _server.Start();
        _address = "http://127.0.0.1:" + port + "/leader_board_record-1.0/v0.3/";
        using (var client = new HttpClient())
        {
            // Scores run from 100 for p1 to 1200 for p12, so p12 ranks first and p4 ninth.
            for (int i = 1; i <= 12; i++)
                client.PostAsync(_address + "score", new StringContent("{\"fid\":\"p" + i + "\",\"score\":\"" + i * 100 + "\"}")).Result.EnsureSuccessStatusCode();
            client.PostAsync(_address + "account/facebook/signin",
                new StringContent("{\"fb_basic_info\":{\"id\":\"p12\",\"name\":\"Anna Maria Theresa Walburga\"}}")).Result.EnsureSuccessStatusCode();
        }
    }

    public void Dispose()
    {
        _server.Stop();
    }

    private static string Row(int row, string part)
    {
        // Row n is the GameObject named User plus n, and part names its Rank, Name or Score child.
        return GameObject.Find("User" + row).transform.FindChild(part).GetComponent<TextMesh>().text;
    }

    [Fact]
    public void The_ranking_shows_the_top_rows_and_the_signed_in_player_in_white()
    {
        using (var game = new Session(leaderboard: _address))
        {
            game.Run("click LeaderboardButton");
            // The home layer is removed while the popup is open and comes back when it closes.
            Assert.Null(game.Find("HomeLayer"));
            game.WaitUntil(() => game.Find("LoadingIndicator") == null);
            // The signed-in name appears shortened to its first three words.
            Assert.Equal(new[] { "1", "Anna Maria Theresa", "1200" }, new[] { Row(1, "Rank"), Row(1, "Name"), Row(1, "Score") });
            Assert.Equal(new[] { "9", "p4", "400" }, new[] { Row(9, "Rank"), Row(9, "Name"), Row(9, "Score") });
            game.Run("click CloseButton");
            Assert.NotNull(game.Find("HomeLayer"));

            // The player's own score is read from this file, and 1150 ranks second, between 1200
            // and 1100.
            File.WriteAllText(Path.Combine(game.Data, "CurrentScore2.txt"), "1150");
            game.Run("click LeaderboardButton", "send LeaderboardPopup ReturnUserInfoFromNative {\"id\":\"me\",\"name\":\"Me\"}");
            game.WaitUntil(() => game.Find("LoadingIndicator") == null && Row(2, "Name") == "Me");
            Assert.Equal(new[] { "2", "1150" }, new[] { Row(2, "Rank"), Row(2, "Score") });
            Assert.Equal(Color.white, GameObject.Find("User2").transform.FindChild("Name").GetComponent<TextMesh>().color);
            Assert.NotEqual(Color.white, GameObject.Find("User1").transform.FindChild("Name").GetComponent<TextMesh>().color);
            game.Run("key Escape");
            Assert.NotNull(game.Find("HomeLayer"));
        }
    }

    [Fact]
    public void A_player_ranked_ninth_or_lower_sees_the_top_five_the_break_line_and_the_neighbours()
    {
        using (var game = new Session(leaderboard: _address))
        {
            game.Run("click LeaderboardButton", "send LeaderboardPopup ReturnFacebookIDFromNative p3");
            game.WaitUntil(() => game.Find("BreakLine") != null && Row(8, "Name") == "p3");
            Assert.NotNull(game.Find("BreakLine"));
            // p3's 300 points rank tenth, so ranks 1 to 5 come first, then the break line, then
            // ranks 8 to 12, two on each side of the player on row 8.
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "8", "9", "10", "11", "12" }, Enumerable.Range(1, 10).Select(i => Row(i, "Rank")));
            Assert.Equal(Color.white, GameObject.Find("User8").transform.FindChild("Score").GetComponent<TextMesh>().color);
        }
    }
}
