/// <summary>
/// Class quản lí các setting của game.
/// </summary>

using UnityEngine;

/// <summary>
/// Setting quản lí các setting trong game
/// </summary>
public static class SettingsManager
{
    #region Constants

    // Key cho tín hiệu có tăt background music hay không
    private const string BackgroundMusicKey = "BackgroundMusic";

    // Key cho tín hiệu có tăt sound effect hay không
    private const string SoundEffectKey = "SoundEffect";

    // Key cho tín hiệu có là lần đầu chơi game hay không
    private const string FirstGameKey = "FirstGame";

    // Key cho facebook
    private const string FacebookIDKey = "FacebookID";
    #endregion

    #region Public Fields

    /// <summary>
    /// Tín hiệu cho background music
    /// </summary>
    public static bool BackgroundMusicSetting = true;

    /// <summary>
    /// Tín hiệu cho sound effect
    /// </summary>
    public static bool SoundEffectSetting = true;

    /// <summary>
    /// Tín hiệu có phải lần đầu chơi game hay không
    /// </summary>
    public static bool IsFirstGame = true;

    /// <summary>
    /// Enable xác định có bật background music hay không
    /// </summary>
    public static bool EnableGameMusic = true;

    #endregion

    #region Public methods

    /// <summary>
    /// Hàm load setting
    /// </summary>
    public static void LoadSetting()
    {
        // Missing keys default to true, so a fresh install has music and effects on and counts as
        // a first game. The static fields keep their initial values until this runs.
        BackgroundMusicSetting = PlayerPrefsX.GetBool(BackgroundMusicKey, true);
        SoundEffectSetting = PlayerPrefsX.GetBool(SoundEffectKey, true);
        IsFirstGame = PlayerPrefsX.GetBool(FirstGameKey, true);
    }

    /// <summary>
    /// Hàm đổi setting trong playerPref
    /// </summary>
    public static void ChangeBackgroundMusicSetting()
    {
        // Each toggle saves at once, so the change persists even if the app is killed right after.
        BackgroundMusicSetting = !BackgroundMusicSetting;
        PlayerPrefsX.SetBool(BackgroundMusicKey, BackgroundMusicSetting);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Hàm đổi setting trong playerPref
    /// </summary>
    public static void ChangeSoundEffectSetting()
    {
        SoundEffectSetting = !SoundEffectSetting;
        PlayerPrefsX.SetBool(SoundEffectKey, SoundEffectSetting);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Hàm cập nhật biến điều kiện cho lần chơi đầu tiên
    /// </summary>
    public static void FirstGameDone()
    {
        // Only ever set to false. Nothing in this class sets it back.
        IsFirstGame = false;
        PlayerPrefsX.SetBool(FirstGameKey, IsFirstGame);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Lấy facebook ID trong player pref
    /// </summary>
    /// <returns></returns>
    public static string GetFacebookID()
    {
        // Returns an empty string when no ID has been saved.
        return PlayerPrefs.GetString(FacebookIDKey, string.Empty);
    }

    /// <summary>
    /// Lưu facebook ID vào player pref
    /// </summary>
    /// <param name="facebookID"></param>
    public static void SaveFacebookID(string facebookID)
    {
        PlayerPrefs.SetString(FacebookIDKey, facebookID);
        PlayerPrefs.Save();
    }
    #endregion

}
