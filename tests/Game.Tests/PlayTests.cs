/*
 * Plays the play scene end to end: board generation per mode, selecting and matching tiles with
 * their score, sound and save effects, reborns on a stuck board, level completion and victory, the
 * time bar, pause and resume, continuing a saved game and the hint. Many tests start from a board
 * written with WriteSave and reached through Practice and Continue. That way the tile positions
 * and the level, time, score and reborn values are known in advance.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    [Fact]
    public void A_fresh_play_scene_generates_the_board_of_the_chosen_mode()
    {
        using (var game = new Session())
        {
            game.Run("click PlayNowButton", "click DismissButton");
            Assert.True(game.Shows("StartLayer"));
            game.Run("click NormalButton");
            // Normal mode gives a 9 by 18 map holding 112 tiles, and the labels show level 1, a
            // count of 10 and a score of 0.
            Assert.Equal(new[] { 9, 18 }, new[] { game.Map.GetLength(0), game.Map.GetLength(1) });
            Assert.Equal(112, game.Tiles.Count);
            Assert.Equal(new[] { "Level 1", "10", "0" }, new[] { game.Text("Level"), game.Text("Count"), game.Text("ScoreText") });
            var cutoff = game.Cutoff;
            game.Run("wait 1");
            // Cutoff shrinking after a second of play shows that the time bar is running.
            Assert.True(game.Cutoff < cutoff);

            game.Run("click PauseButton", "click SettingButton", "click ToggleButton");
            Assert.Equal(new[] { 11, 18 }, new[] { game.Map.GetLength(0), game.Map.GetLength(1) });
            // Switching to hard from the pause settings regenerates an 11 by 18 map with 144
            // tiles.
            Assert.Equal(144, game.Tiles.Count);
        }
    }

    [Fact]
    public void Tapping_a_linking_pair_scores_and_clears_it_and_a_wrong_pair_resets()
    {
        using (var game = new Session())
        {
            game.NewNormalGame();
            var pair = game.LinkablePair();
            game.Run(pair[0]);
            // The show output marks a selected tile with a star, and tapping the same tile again
            // clears the selection.
            Assert.Contains("*", game.Run("show"));
            game.Run(pair[0]);
            Assert.DoesNotContain("*", game.Run("show"));

            game.Run(pair[0], pair[1]);
            Assert.NotNull(game.Find("ConnectedLine(Clone)"));
            // The pair leaves the board within 0.2 seconds of the connecting line, and 110 is 112
            // minus the pair.
            game.Run("wait 0.2");
            Assert.Equal(110, game.Tiles.Count);
            Assert.True(File.Exists(game.SavePath));
            // The score label counts up to the pair's 20 points over about a second rather than
            // jumping there.
            Assert.NotEqual("20", game.Text("ScoreText"));
            game.Run("wait 1");
            Assert.Equal("20", game.Text("ScoreText"));
            Assert.Contains("PlayClipAtPoint BlockPressed", game.Log.ToString());
            Assert.Contains("PlayClipAtPoint SuccessfullMatch", game.Log.ToString());

            // A pair that does not link clears the selection and leaves every tile in place.
            game.Run(game.LinkablePair(false));
            Assert.DoesNotContain("*", game.Run("show"));
            Assert.Equal(110, game.Tiles.Count);
            Assert.Contains("PlayClipAtPoint FailMatch", game.Log.ToString());

            game.Run("click SoundEffectButton");
            // Only log text written after this point is checked, once the sound button has turned
            // effects off.
            var log = game.Log.ToString().Length;
            game.Run(game.LinkablePair(false));
            Assert.DoesNotContain("PlayClipAtPoint", game.Log.ToString().Substring(log));
        }
    }

    [Fact]
    public void A_board_with_no_move_left_costs_a_reborn_or_ends_the_game()
    {
        // After the 2-2 pair goes, only the two enclosed 1s are equal, and they can't link.
        var stuck = Session.Board("3 4 5 6 7", "8 9 10 1 11", "12 13 14 15 16", "17 1 18 19 20", "2 2 21 22 23");
        using (var game = new Session())
        {
            // With one reborn, the stuck board is reshuffled: Count drops to 0 and all 23 tiles
            // (25 minus the 2-2 pair) stay.
            game.WriteSave(stuck, reborn: 1);
            game.Run("click PracticeButton", "click ContinueButton", "tap 1 1", "tap 1 2", "wait 0.5");
            Assert.Equal("0", game.Text("Count"));
            Assert.Equal(23, game.Tiles.Count);
            // The reshuffled board is expected to offer a linkable pair.
            game.LinkablePair();
            Assert.False(game.Shows("GameOverLayer"));

            game.WriteSave(stuck, reborn: 0);
            game.Restart("PlayScene");
            // With no reborn left, the same stuck board ends the game and the save is deleted.
            game.Run("click ContinueButton", "tap 1 1", "tap 1 2", "wait 0.5", "background");
            Assert.True(game.Shows("GameOverLayer"));
            Assert.False(File.Exists(game.SavePath));
        }
    }

    [Fact]
    public void Clearing_the_board_shows_the_bonus_then_goes_to_the_next_level_or_to_victory()
    {
        using (var game = new Session())
        {
            // The board holds one pair of 1s, so two taps clear the level: 100 plus 20 for the
            // pair gives the 120 shown.
            game.WriteSave(Session.Board("1 1"), level: 3, time: 10, score: 100, reborn: 4);
            game.Run("click PracticeButton", "click ContinueButton", "tap 1 1", "tap 1 2", "wait 0.5");
            Assert.True(game.Shows("CompleteLayer"));
            Assert.Equal(new[] { "Lv 3", "120" }, new[] { game.Find("CompleteLayer(Clone)").transform.FindChild("Level").GetComponent<TextMesh>().text, game.Text("Score") });
            game.Run("wait 1.5");
            // After 1.5 seconds a 50-point bonus is added, for a total of 170 that also becomes
            // the running score.
            Assert.Equal(new[] { "50", "170", "170" }, new[] { game.Text("BonusScore"), game.Text("TotalScore"), game.Text("ScoreText") });

            game.Run("click NextLevelButton");
            // The next level is 4, and the count shows 5 where the save held 4.
            Assert.Equal(new[] { "Level 4", "5" }, new[] { game.Text("Level"), game.Text("Count") });
            Assert.Equal(2, game.Tiles.Count);

            game.WriteSave(Session.Board("1 1"), level: 11, time: 10, score: 100);
            game.Restart("PlayScene");
            game.Run("click ContinueButton", "tap 1 1", "tap 1 2", "wait 2");
            // Clearing level 11 leads to victory instead, and its 170 is stored as the best score.
            Assert.True(game.Shows("VictoryLayer"));
            Assert.Equal("170", game.Text("BestScore"));
            Assert.Equal(170, ScoreManager.GetBestScore());
        }
    }

    [Fact]
    public void The_time_bar_runs_down_to_game_over_and_replay_starts_over()
    {
        using (var game = new Session())
        {
            // The two seconds of time run out during the waits and end the game.
            game.WriteSave(Session.Board("1 2 2 1"), level: 5, time: 2, score: 40);
            game.Run("click PracticeButton", "click ContinueButton", "wait 0.5");
            var cutoff = game.Cutoff;
            game.Run("wait 0.5");
            Assert.True(game.Cutoff < cutoff);
            game.Run("wait 2");
            Assert.True(game.Shows("GameOverLayer"));
            Assert.Equal("40", game.Text("Score"));
            // The final score goes to CurrentScore2.txt, the file the leaderboard takes the
            // player's score from, and the save is removed.
            Assert.Equal("40", File.ReadAllText(Path.Combine(game.Data, "CurrentScore2.txt")));
            Assert.False(File.Exists(game.SavePath));

            game.Run("click ReplayButton");
            Assert.False(game.Shows("GameOverLayer"));
            // Replay starts over at level 1 with a score of 0.
            Assert.Equal(new[] { "Level 1", "0" }, new[] { game.Text("Level"), game.Text("ScoreText") });
        }
    }

    [Fact]
    public void Pause_hides_the_tiles_stops_the_timer_and_saves()
    {
        using (var game = new Session())
        {
            game.NewNormalGame();
            game.Run(game.LinkablePair());
            game.Run("wait 0.5", "click PauseButton");
            Assert.True(game.Shows("PauseLayer"));
            // Pausing removes every tile from view and writes the save.
            Assert.Empty(game.Tiles);
            Assert.True(File.Exists(game.SavePath));
            var cutoff = game.Cutoff;
            game.Run("key Escape", "wait 1");
            // Escape while paused neither resumes nor opens a second pause layer, and the timer
            // does not move.
            Assert.Equal(cutoff, game.Cutoff);
            Assert.Single(Engine.SceneObjects(), go => go.name == "PauseLayer(Clone)");

            game.Run("click ResumeButton", "wait 1");
            Assert.Equal(110, game.Tiles.Count);
            // Resume brings back the 110 tiles left and starts the timer again.
            Assert.True(game.Cutoff < cutoff);

            game.Run("key Escape");
            Assert.True(game.Shows("PauseLayer"));
            game.Run("click ReplayButton");
            Assert.Equal(new[] { "Level 1", "0" }, new[] { game.Text("Level"), game.Text("ScoreText") });
            // Replay from the pause layer gives a fresh level 1 board of 112 tiles.
            Assert.Equal(112, game.Tiles.Count);

            File.Delete(game.SavePath);
            game.Run(game.LinkablePair());
            // The save was deleted first, so going to the background must both pause the game and
            // write the save again.
            game.Run("wait 0.5", "background");
            Assert.True(game.Shows("PauseLayer"));
            Assert.True(File.Exists(game.SavePath));
        }
    }

    [Fact]
    public void Coming_back_offers_continue_with_the_saved_game_or_starts_fresh()
    {
        using (var game = new Session())
        {
            // The board has five tiles, since zeros are empty cells, and level 6, 50 seconds, 300
            // points and 7 reborns all come back on Continue.
            game.WriteSave(Session.Board("1 0 3", "2 2 3"), level: 6, time: 50, score: 300, reborn: 7);
            game.Run("click PracticeButton");
            Assert.True(game.Shows("StartLayerWithContinue"));
            game.Run("click ContinueButton");
            Assert.Equal(new[] { "Level 6", "7", "300" }, new[] { game.Text("Level"), game.Text("Count"), game.Text("ScoreText") });
            Assert.Equal(5, game.Tiles.Count);
            Assert.Equal(50, Object.FindObjectOfType<TimeBarController>().GetTime());

            game.Restart("PlayScene");
            game.Run("click NewGameButton");
            Assert.True(game.Shows("StartLayer"));

            // A save with no time left is ignored, and so is a file that is not a save; both lead
            // to the plain start layer.
            game.WriteSave(Session.Board("1 1"), time: 0);
            game.Restart("PlayScene");
            game.Run("wait 0.1");
            Assert.True(game.Shows("StartLayer"));
            File.WriteAllText(game.SavePath, "no save");
            game.Restart("PlayScene");
            game.Run("wait 0.1");
            Assert.True(game.Shows("StartLayer"));
        }
    }

    [Fact]
    public void The_hint_highlights_a_linkable_pair_then_does_nothing_for_eleven_seconds()
    {
        using (var game = new Session())
        {
            game.NewNormalGame();
            game.Run("click HelpButton");
            var hinted = game.Highlighted();
            Assert.Equal(2, hinted.Length);
            // The hint button's label shows 10 right after a hint is used.
            Assert.Equal("10", game.Find("HelpButton").transform.GetChild(0).GetChild(0).GetComponent<TextMesh>().text);

            game.Run(hinted);
            game.Run("wait 0.5", "click HelpButton");
            // Within the countdown a second press highlights nothing.
            Assert.Empty(game.Highlighted());

            game.Run("wait 11", "click PauseButton", "click HelpButton", "wait 0.1");
            // After 11 seconds the label has reached 0.
            Assert.Equal("0", game.Find("HelpButton").transform.GetChild(0).GetChild(0).GetComponent<TextMesh>().text);
        }
    }
}
