using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Class quản lí điểm.
/// </summary>
public class ScoreManager
{
    #region Constants
    // Tên file txt lưu điểm hiện tại
    private const string CurrentScoreFilename = "CurrentScore2.txt";

    // Tên file txt lưu điểm cao nhất
    private const string BestScoreFileName = "BestScore.txt";
    #endregion

    #region Public methods
    /// <summary>
    /// Save điểm vào file current score
    /// </summary>
    /// <param name="score"></param>
    public static void SaveScore(int score)
    {
        // The old file is deleted and then rewritten. A failed write is swallowed, leaving no
        // file, which later reads as 0.
        var path = PathUtility.Combine(Application.persistentDataPath, CurrentScoreFilename);
        Debug.Log(string.Format("Save score {0} to path {1}", score, path));
        if (File.Exists(path))
            File.Delete(path);
        FileUtility.WriteAllText(path, score.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Save vào file highest score
    /// </summary>
    /// <param name="score"></param>
    public static void SaveBestScore(int score)
    {
        var highScore = GetBestScore();

        // Only a strictly higher score replaces the best. Equal or lower scores are ignored.
        if (highScore >= score)
            return;

        var path = PathUtility.Combine(Application.persistentDataPath, BestScoreFileName);
        Debug.Log(string.Format("Save best score {0} to path {1}", score, path));
        if (File.Exists(path))
            File.Delete(path);

        FileUtility.WriteAllText(path, score.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Lấy điểm có trong file
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    private static int GetScore(string filename)
    {
        var filePath = PathUtility.Combine(Application.persistentDataPath, filename);
        // A missing file and unparsable text both read as 0, so 0 can't tell "no score" from a
        // real zero.
        if (File.Exists(filePath))
        {
            var score = FileUtility.ReadAllText(filePath);
            int value;
            if (int.TryParse(score, out value))
                return value;
            else
                return 0;
            
        }
        return 0;
    }

    /// <summary>
    /// Lấy score hiện tại
    /// </summary>
    /// <returns></returns>
    public static int GetCurrentScore()
    {
        return GetScore(CurrentScoreFilename);
    }

    /// <summary>
    /// Lấy điểm cao nhất
    /// </summary>
    /// <returns></returns>
    public static int GetBestScore()
    {
        return GetScore(BestScoreFileName);
    }
    #endregion
}
