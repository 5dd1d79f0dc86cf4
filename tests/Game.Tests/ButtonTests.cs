/*
 * Drives the game through a Session of text commands ("click", "wait", tile taps) and checks the
 * hint countdown, the exit prompt behind Back, the one-time first-game help and the mode toggle by
 * what the scene shows, saves and logs.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ButtonTests
{
    [Fact]
    public void A_hint_can_be_asked_for_again_after_the_countdown()
    {
        using (var game = new Session())
        {
            game.NewNormalGame();
            game.Run("click HelpButton");
            game.Run(game.Highlighted());
            // Eleven seconds outlast the hint countdown, which reads 10 right after a hint.
            game.Run("wait 11", "click HelpButton");
            Assert.Equal(2, game.Highlighted().Length);
        }
    }

    [Fact]
    public void Back_asks_before_leaving_the_game()
    {
        using (var game = new Session())
        {
            game.NewNormalGame();
            game.Run(game.LinkablePair());
            game.Run("wait 0.5", "click PauseButton", "click BackButton");
            Assert.True(game.Shows("ConfirmExitPopup"));
            Assert.Equal("Do you want to save your game\nand quit?", game.Text("Text"));
            game.Run("click NoButton");
            Assert.False(game.Shows("ConfirmExitPopup"));
            // No keeps the game as it was: 112 normal tiles minus the cleared pair.
            Assert.Equal(110, game.Tiles.Count);
            Assert.False(Engine.QuitRequested);

            // Deleting the save first makes the next check prove that Yes writes it.
            File.Delete(game.SavePath);
            game.Run("click PauseButton", "click BackButton", "click YesButton");
            Assert.True(File.Exists(game.SavePath));
            Assert.Equal("HomeScene", Application.loadedLevelName);
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void The_first_game_shows_its_help_once()
    {
        using (var game = new Session())
        {
            game.Run("click PlayNowButton");
            Assert.True(game.Shows("FirstStartLayer"));
            Assert.True(game.Shows("StartLayer"));
            Assert.All(game.Text("Help").Split('\n'), line => Assert.InRange(line.Length, 1, 20));
            game.Run("click DismissButton");
            Assert.False(game.Shows("FirstStartLayer"));
            Assert.True(game.Shows("StartLayer"));

            // These are the same new-run steps as in HomeTests: prefs are touched under an empty
            // temporary path, the real path is restored, and then the scene restarts.
            Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
            PlayerPrefs.HasKey("FirstGame");
            Application.persistentDataPath = game.Data;
            game.Restart("PlayScene");
            Assert.False(game.Shows("FirstStartLayer"));
        }
    }

    [Fact]
    public void The_game_mode_toggle_chooses_hard_on_the_right_and_normal_on_the_left()
    {
        using (var game = new Session())
        {
            game.NewNormalGame();
            game.Run("click PauseButton", "click SettingButton", "click ToggleButton", "wait 0.2");
            Assert.Equal(11, game.Map.GetLength(0));
            // Hard mode has 11 rows and puts the knob at x 0.38, checked to three decimal places.
            Assert.Equal(0.38f, game.Find("ToggleButton").transform.GetChild(0).localPosition.x, 3);
            game.Run("click ToggleButton");
            Assert.Equal(9, game.Map.GetLength(0));
            // Toggling back regenerates a full normal board.
            Assert.Equal(112, game.Tiles.Count);
        }
    }
}
