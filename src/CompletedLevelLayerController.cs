/*
 * Fills in the level-complete panel and animates the time bonus into the total. SetInfo shows the
 * level and base score at once. iTween then calls UpdateScore each frame with a value rising from
 * 0 to the bonus over one second. When the animation ends, CompleteAnimation writes the final
 * total to the ScoreAreaController. Awake must cache the child text meshes before SetInfo is
 * called.
 */
using UnityEngine;

public class CompletedLevelLayerController : MonoBehaviour {

	private TextMesh _scoreTextMesh;

	private TextMesh _bonusScoreTextMesh;

	private TextMesh _totalScoreTextMesh;

	private TextMesh _levelTextMesh;

    private TextMesh _levelShadowTextMesh;

	private int _totalScore;

	private int _baseScore;

	// Use this for initialization
	void Awake () {
		_scoreTextMesh = transform.FindChild("Score").GetComponent<TextMesh>();
		_bonusScoreTextMesh = transform.FindChild("BonusScore").GetComponent<TextMesh>();
		_totalScoreTextMesh = transform.FindChild("TotalScore").GetComponent<TextMesh>();
		_levelTextMesh = transform.FindChild("Level").GetComponent<TextMesh>();
        _levelShadowTextMesh = transform.FindChild("Level").GetChild(0).GetComponent<TextMesh>();
	}

	// Use this for initialization
	void Start () {
	
	}

    public void SetInfo (int level, int score, int bonusTime)
	{
		_levelTextMesh.text = string.Format("Lv {0}", level);
        _levelShadowTextMesh.text = string.Format("Lv {0}", level);
		_scoreTextMesh.text = score.ToString(System.Globalization.CultureInfo.InvariantCulture);
		_totalScoreTextMesh.text = score.ToString(System.Globalization.CultureInfo.InvariantCulture);
		_baseScore = score;

		// Each second left is worth 5 points, so 12 seconds gives a bonus of 60.
		int bonusScore = bonusTime * 5;

		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", bonusScore, 
		                                       "onupdate", "UpdateScore", 
		                                       "time", 1f,
		                                       "oncomplete", "CompleteAnimation"));
		// Kept for CompleteAnimation; for example, a score of 300 with 12 seconds left gives 360.
		_totalScore = score + bonusScore;
	}

	void UpdateScore (float newScore) {
		_bonusScoreTextMesh.text = Mathf.FloorToInt(newScore).ToString(System.Globalization.CultureInfo.InvariantCulture);
		// The total is rebuilt from the saved base score each frame rather than added up, so the
		// last frame matches _totalScore.
		_totalScoreTextMesh.text = Mathf.FloorToInt(newScore + _baseScore).ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	void CompleteAnimation () {
        FindObjectOfType<ScoreAreaController>().Score = _totalScore;
	}
}
