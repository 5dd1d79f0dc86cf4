/*
 * Checks the home scene: its labels and logo, where Play now leads with and without a saved game,
 * the rate and practice buttons, and the music and sound settings. The settings must survive a
 * restart and take effect in the play scene. Each test drives one Session through text commands
 * and asserts on scene objects, static settings, files and the log.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests
{
    [Fact]
    public void Home_labels_and_logo_come_from_the_language_data()
    {
        using (var game = new Session())
        {
            // Each button's label is the TextMesh on its first child.
            Assert.Equal("Play now", game.Find("PlayNowButton").transform.GetChild(0).GetComponent<TextMesh>().text);
            Assert.Equal("Practice", game.Find("PracticeButton").transform.GetChild(0).GetComponent<TextMesh>().text);
            Assert.Equal("Logo", game.Find("Logo").GetComponent<SpriteRenderer>().sprite.texture.name);
        }
    }

    [Fact]
    public void Play_now_opens_the_play_scene_or_asks_about_the_save()
    {
        using (var game = new Session())
        {
            game.Run("click PlayNowButton");
            Assert.Equal("PlayScene", Application.loadedLevelName);
            Assert.True(game.Shows("StartLayer"));

            // Clearing a pair and then pausing leaves a save file, and that file is what makes
            // Play now ask about it below.
            game.Run("click DismissButton", "click NormalButton");
            game.Run(game.LinkablePair());
            game.Run("wait 0.5", "click PauseButton");
            game.Restart("HomeScene");
            game.Run("click PlayNowButton");
            Assert.True(game.Shows("LoadSavedPopup"));
            Assert.Equal("You have a saved game. Do you\nwant to continue playing it?", game.Text("Text"));

            // Yes keeps the save and opens the start layer that offers Continue.
            game.Run("click YesButton");
            Assert.True(game.Shows("StartLayerWithContinue"));

            game.Restart("HomeScene");
            // No deletes the save, so the plain start layer follows.
            game.Run("click PlayNowButton", "click NoButton");
            Assert.False(File.Exists(game.SavePath));
            Assert.True(game.Shows("StartLayer"));

            game.Restart("HomeScene");
            game.Run("click RateButton");
            // The rate button only leaves a log line from the native bridge.
            Assert.Contains("[android] ratingGame()", game.Log.ToString());
            // With the save gone, Practice goes straight to the play scene.
            game.Run("click PracticeButton");
            Assert.Equal("PlayScene", Application.loadedLevelName);
        }
    }

    [Fact]
    public void Settings_toggles_flip_and_persist_across_runs()
    {
        using (var game = new Session())
        {
            game.Run("click SettingButton", "click MusicToggle", "click SoundToggle", "wait 0.2");
            // A knob x of -0.39, read after the short wait, is the off position.
            Assert.Equal(-0.39f, game.Find("MusicToggle").transform.GetChild(0).localPosition.x, 3);
            Assert.False(SettingsManager.BackgroundMusicSetting);

            // A new run reads the settings file back.
            Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
            // Touching the prefs under an empty temporary path and then restoring the real path is
            // what stands for the new run here.
            PlayerPrefs.HasKey("BackgroundMusic");
            Application.persistentDataPath = game.Data;
            game.Restart("HomeScene");
            game.Run("click SettingButton");
            Assert.False(SettingsManager.BackgroundMusicSetting);
            Assert.False(SettingsManager.SoundEffectSetting);
            Assert.Equal(-0.39f, game.Find("SoundToggle").transform.GetChild(0).localPosition.x, 3);

            game.Run("click CloseButton", "click PracticeButton", "click DismissButton", "click NormalButton");
            var music = game.Find("PlayScene").GetComponent<AudioSource>();
            // Music is off, so the play scene's AudioSource stays silent until the pause menu's
            // toggle turns it on.
            Assert.False(music.isPlaying);
            game.Run("click PauseButton", "click SettingButton", "click MusicToggle");
            Assert.True(music.isPlaying);

            game.Run("click CloseButton", "click SoundEffectButton");
            // The in-game sound button flips the sound setting back on and swaps its sprite to
            // SoundOn.
            Assert.True(SettingsManager.SoundEffectSetting);
            Assert.Equal("SoundOn", game.Find("SoundEffectButton").GetComponent<SpriteRenderer>().sprite.name);

            // PlayScene opens with the music setting applied.
            game.Restart("PlayScene");
            music = game.Find("PlayScene").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            // Turning music off from the pause menu stops the same source.
            game.Run("click NormalButton", "click PauseButton", "click SettingButton", "click MusicToggle");
            Assert.False(music.isPlaying);
        }
    }
}
