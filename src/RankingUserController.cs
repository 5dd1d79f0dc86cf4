/*
 * Fills one leaderboard row. SetInfo colours the texts, writes rank, name and score, shows the
 * row, and starts a coroutine that downloads the Facebook profile picture into the avatar sprite.
 * Awake must run first, since it finds the text and sprite components by child index.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

public class RankingUserController : MonoBehaviour
{
    #region Private fields

    // Text hiển thị số thứ tự
    private TextMesh _rankingTextMesh;

    // Text hiển thị tên
    private TextMesh _usernameTextMesh;

    // Text hiển thị điểm
    private TextMesh _scoreTextMesh;

    // Ảnh avatar
    private SpriteRenderer _avatarSpriteRenderer;

    #endregion 

    #region Context methods

    void Awake()
    {
        // Child order is fixed: 0 is the rank text, 1 is the avatar holder whose first child has
        // the sprite, 2 is the name and 3 is the score. The rank child may lack a TextMesh, hence
        // the null checks.
        _rankingTextMesh = transform.GetChild(0).GetComponent<TextMesh>();
        _usernameTextMesh = transform.GetChild(2).GetComponent<TextMesh>();
        _scoreTextMesh = transform.GetChild(3).GetComponent<TextMesh>();
        _avatarSpriteRenderer = transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Gán thông tin cho object
    /// </summary>
    /// <param name="rank"> Thứ hạng</param>
    /// <param name="facebookID"> FacebookID</param>
    /// <param name="username"> Tên</param>
    /// <param name="score"> Điểm</param>
    /// <param name="isUser"> Là user hay không</param>
    public void SetInfo(int rank, string facebookID, string username, int score, bool isUser = false)
    {
        SetColorTextMesh(isUser);

        // Rank is zero-based, so rank 0 is shown as 1.
        if (_rankingTextMesh != null)
            _rankingTextMesh.text = (rank + 1).ToString(CultureInfo.InvariantCulture);
        _usernameTextMesh.text = Utility.TrimText(username, 20);
        _scoreTextMesh.text = score.ToString(CultureInfo.InvariantCulture);
        // The row is activated before StartCoroutine, because Unity cannot start a coroutine on an
        // inactive GameObject.
        gameObject.SetActive(true);
        var url = string.Format("https://graph.facebook.com/{0}/picture?heigth=98&width=98", facebookID);
        StartCoroutine(DownloadImage(url));
    }

    #endregion

    #region Private methods

    private void SetColorTextMesh(bool isUser)
    {
        if (isUser)
        {
            if (_rankingTextMesh != null)    
                _rankingTextMesh.color = Color.white;
            _usernameTextMesh.color = Color.white;
            _scoreTextMesh.color = Color.white;
        }
        else
        {
            // Other players' rows use an opaque yellow of 244, 232, 0 out of 255; the user's own
            // row is white.
            var color = new Color(244 / 255f, 232 / 255f, 0, 1);
            if (_rankingTextMesh != null)    
                _rankingTextMesh.color = color;
            _usernameTextMesh.color = color;
            _scoreTextMesh.color = color;
        }
    }


    private IEnumerator DownloadImage(string url)
    {
        WWW request = new WWW(url);
        yield return request;

        if (request.error == null)
        {
            var texture = request.texture;
            // The sprite uses at most a 98 by 98 region from the texture's lower-left corner, so a
            // 200 by 200 image is cropped rather than scaled.
            var width = Mathf.Min(98, texture.width);
            var height = Mathf.Min(98, texture.height);
            var sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            _avatarSpriteRenderer.sprite = sprite;
        }
        else
        {
            // On failure the avatar keeps whatever sprite it had.
            print("Download facebook image fail with url: " + url);
        }
    }
    #endregion

}
