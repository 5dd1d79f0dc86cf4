/*
 * Shows the end-of-level score screen. Awake caches the child text meshes and the stored best
 * score. SetInfo shows the base score, saves the total, then counts the bonus up over one second.
 * When the count ends, a total above the stored best is shown and saved. SetInfo relies on
 * references set in Awake.
 */
using UnityEngine;

public class VictoryLayerController : MonoBehaviour
{
	private TextMesh _scoreTextMesh;
	private TextMesh _bonusScoreTextMesh;
	private TextMesh _totalScoreTextMesh;
	private TextMesh _bestScoreTextMesh;
	private GameObject _bestScoreObject;
	private GameObject _bestScoreTitleObject;

	

	private int _baseScore;
	private int _bonusScore;
	private int _bestScore;

	void Awake()
	{
		_scoreTextMesh 		 = transform.FindChild("Score").GetComponent<TextMesh>();
		_bonusScoreTextMesh  = transform.FindChild("BonusScore").GetComponent<TextMesh>();
		_totalScoreTextMesh  = transform.FindChild("TotalScore").GetComponent<TextMesh>();
		_bestScoreObject     = transform.FindChild("BestScore").gameObject;
		_bestScoreTextMesh   = _bestScoreObject.GetComponent<TextMesh>();
		_bestScoreTitleObject= transform.FindChild("BestScoreTitle").gameObject;
		_bestScore = ScoreManager.GetBestScore();

		// A best score of zero hides both best-score objects, and CompleteAnimation turns them
		// back on.
		if (_bestScore == 0)
		{
			_bestScoreObject.SetActive(false);
			_bestScoreTitleObject.SetActive(false);
		}
		else
		{
			_bestScoreTextMesh.text = _bestScore.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}


	void Start ()
	{
	}

	public void SetInfo(int score, int bonusTime)
	{
		_baseScore = score;
		_scoreTextMesh.text = _baseScore.ToString(System.Globalization.CultureInfo.InvariantCulture);
		_totalScoreTextMesh.text = _baseScore.ToString(System.Globalization.CultureInfo.InvariantCulture);

		// Each bonus time unit is worth five points: score 120 with bonusTime 10 gives bonus 50,
		// total 170.
		_bonusScore = bonusTime * 5;

		// iTween calls UpdateScore and CompleteAnimation by name, so renaming either breaks the
		// count-up or best check.
		iTween.ValueTo(this.gameObject, iTween.Hash("from",0,"to", _bonusScore, "onupdate", "UpdateScore", "time", 1.0f, "oncomplete","CompleteAnimation"));

		ScoreManager.SaveScore(_baseScore + _bonusScore);
	}

	private void UpdateScore(float newScore)
	{
		_bonusScoreTextMesh.text = Mathf.FloorToInt(newScore).ToString(System.Globalization.CultureInfo.InvariantCulture);
		_totalScoreTextMesh.text = Mathf.FloorToInt(newScore+_baseScore).ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	private void CompleteAnimation()
	{
		int totalScore = _baseScore + _bonusScore;
		// A total equal to the best read in Awake is not a new best.
		if (_bestScore >= totalScore)
			return;

		_bestScoreObject.SetActive(true);
		_bestScoreTitleObject.SetActive(true);
		_bestScoreTextMesh.text = totalScore.ToString(System.Globalization.CultureInfo.InvariantCulture);
		ScoreManager.SaveBestScore(totalScore);

	}

}
