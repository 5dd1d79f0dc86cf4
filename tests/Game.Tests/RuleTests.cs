/*
 * Checks the game's rules by driving a Session: generated boards in both modes, how each level's
 * logic type shifts the board after a match, refusal of a save of the wrong type, and best-score
 * keeping. Each test opens its own Session and disposes it, so saves and engine state don't carry
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void Generated_boards_hold_every_species_an_even_number_of_times()
    {
        using (var game = new Session())
        {
            game.NewNormalGame();
            foreach (var mode in new[] { "Normal", "Hard" })
            {
                game.Play.ChooseGameMode(mode == "Hard" ? PlaySceneController.GameModeEnum.Hard : PlaySceneController.GameModeEnum.Normal);
                // Map includes the empty border ring, so zeros are dropped before grouping by
                // species.
                var species = game.Map.Cast<int>().Where(v => v != 0).GroupBy(v => v).ToList();
                Assert.Equal(mode == "Hard" ? 144 : 112, species.Sum(g => g.Count()));
                // An odd count would leave a tile that can never be paired.
                Assert.All(species, g => Assert.Equal(0, g.Count() % 2));
            }
        }
    }

    // The 5-5 pair at the bottom left goes; the board then shifts by the level's logic type.
    public static IEnumerable<object[]> Shifts()
    {
        var after = new[]
        {
            new[] { "1 0 0 1", "0 3 0 0", "7 0 4 0", "0 0 0 6" },
            new[] { "0 0 0 0", "0 0 0 0", "1 0 0 1", "7 3 4 6" },
            new[] { "1 1 0 0", "3 0 0 0", "7 4 0 0", "6 0 0 0" },
            new[] { "1 3 0 1", "0 0 0 0", "0 0 0 0", "7 0 4 6" },
            new[] { "1 0 0 1", "3 0 0 0", "7 0 0 4", "0 0 0 6" },
            new[] { "0 0 0 0", "1 3 0 1", "7 0 4 6", "0 0 0 0" },
            new[] { "0 1 1 0", "0 3 0 0", "0 7 4 0", "0 0 6 0" },
            new[] { "0 0 4 1", "0 0 0 6", "1 0 0 0", "7 3 0 0" },
            new[] { "1 1 0 0", "3 0 0 0", "0 0 7 4", "0 0 0 6" },
            new[] { "1 0 0 1", "3 0 0 0", "0 0 0 4", "7 0 0 6" },
            new[] { "0 1 0 0", "0 3 1 0", "0 7 4 0", "0 0 6 0" },
        };
        // The array index becomes the logic type, so reordering the rows changes which rule each
        // row is checked against.
        return after.Select((rows, type) => new object[] { type, rows });
    }

    [Theory]
    [MemberData(nameof(Shifts))]
    public void Each_level_shifts_the_board_by_its_own_rule(int logicType, string[] expected)
    {
        using (var game = new Session())
        {
            // Levels count from 1, so logic type 0 is written as level 1.
            game.WriteSave(Session.Board("1 0 0 1", "0 3 0 0", "7 0 4 0", "5 5 0 6"), level: logicType + 1);
            // Rows count from the bottom, so "tap 1 1" and "tap 1 2" hit the two 5s in the bottom
            // row.
            game.Run("click PracticeButton", "click ContinueButton", "tap 1 1", "tap 1 2", "wait 0.5");
            Assert.Equal(Session.Board(expected), game.ReadSave().Map);
            // Tile X counts rows from the bottom and Y columns after the border, so X=1, Y=1 reads
            // expected[3], entry 0, the bottom-left cell.
            Assert.All(game.Tiles, t => Assert.Equal(expected[4 - t.Position.X].Split(' ')[t.Position.Y - 1], game.Map[t.Position.X, t.Position.Y].ToString()));
        }
    }

    [Fact]
    public void A_save_file_of_any_other_type_is_refused()
    {
        using (var game = new Session())
        {
            // The file is valid BinaryFormatter data, but a List<int> rather than a SaveGameState.
            using (var file = File.Create(game.SavePath)) new BinaryFormatter().Serialize(file, new List<int> { 1, 2 });
            game.Run("click PracticeButton");
            Assert.False(game.Play.LoadGame());
            Assert.True(game.Shows("StartLayer"));
        }
    }

    [Fact]
    public void Only_a_higher_score_replaces_the_best()
    {
        using (new Session())
        {
            ScoreManager.SaveBestScore(300);
            // A repeated equal score and a lower one must both leave 300.
            ScoreManager.SaveBestScore(300);
            ScoreManager.SaveBestScore(200);
            Assert.Equal(300, ScoreManager.GetBestScore());
            ScoreManager.SaveBestScore(301);
            Assert.Equal(301, ScoreManager.GetBestScore());
        }
    }
}
