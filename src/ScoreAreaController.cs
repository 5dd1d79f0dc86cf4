/// <summary>
/// Class xử lí score area
/// </summary>

using System.Globalization;
using UnityEngine;

/// <summary>
/// Shows the score and animates increases. Awake must run before Score is set, since the setter
/// writes to the text found there.
/// </summary>
public class ScoreAreaController : MonoBehaviour
{

	#region Private fields

    // Animator
    private Animator _animator;

    // Điểm
    private int _score;

    //TextMesh hiện thị điểm
    private TextMesh _scoreTextMesh;

	#endregion 

	#region Public properties

	public int Score
    {
        get
        {
            return _score;
        }
        set
        {
            _score = value;
            // The text shows the new value at once; ScoreUp then overwrites it with a counting
            // tween.
            UpdateScore(value);
        }
    }
	#endregion

	#region Context methods
	void Awake ()
    {
        // Lấy component
        _animator = GetComponent<Animator>();
        _scoreTextMesh = transform.FindChild("ScoreText").GetComponent<TextMesh>();
	    
	}

    void Start()
    {
        var size = transform.GetChild(0).GetComponent<Renderer>().bounds.size;
        TimeBarController timeBar = FindObjectOfType<TimeBarController>();
        // Places the area right of centre by half the time bar width plus 1.25 times its own first
        // child's width. A 4-unit bar and a 0.8-unit child give x = 2 + 1 = 3.
        var xPosition = timeBar.GetObjectSize().x/2f + size.x*5/4f;
        transform.position = new Vector3(xPosition,transform.position.y, transform.position.z);
	}

	#endregion

	#region Public methods

	/// <summary>
    /// Tăng điểm
    /// </summary>
    /// <param name="deltaScore"></param>
    public void ScoreUp(int deltaScore)
    {
        int startScore = Score;
        Score += deltaScore;

        // iTween calls UpdateScore by name at each step, passing floats from the old score to the
        // new one over 40/60 of a second, so the text counts up.
        iTween.ValueTo(gameObject, iTween.Hash("from", startScore, "to", Score, "onupdate", "UpdateScore", "time", 40f / 60f));

        _animator.Play("ScoreUp");
    }

    /// <summary>
    /// Update điểm
    /// </summary>
    /// <param name="newScore"></param>
    private void UpdateScore(float newScore)
    {
        _scoreTextMesh.text = Mathf.FloorToInt(newScore).ToString(CultureInfo.InvariantCulture);
    }

    public void ResetScore()
    {
        // Writes the field instead of using the setter, so UpdateScore does not run; the text
        // changes only if Awake has found it.
        _score = 0;
        if (_scoreTextMesh != null)
            _scoreTextMesh.text = "0";
    }
	#endregion
}
