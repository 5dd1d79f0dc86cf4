/*
 * Caches the score and level text meshes of the game-over panel in Awake. SetInfo then writes the
 * final score and the level, and copies the level text into the Level node's first child as a
 * shadow.
 */
using UnityEngine;

public class GameOverLayerController : MonoBehaviour {

	private TextMesh _scoreTextMesh;

	private TextMesh _lvlTextMesh;

    private TextMesh _lvlShadowTextMesh;

	// Use this for initialization
	void Awake () {
		_scoreTextMesh = transform.FindChild("Score").GetComponent<TextMesh>();
		_lvlTextMesh = transform.FindChild("Level").GetComponent<TextMesh>();
        _lvlShadowTextMesh = transform.FindChild("Level").GetChild(0).GetComponent<TextMesh>();
	}
	
	// Use this for initialization
	void Start () {
	
	}

    public void SetInfo (int score, int lvl)
	{
		_scoreTextMesh.text = score.ToString(System.Globalization.CultureInfo.InvariantCulture);
		_lvlTextMesh.text = string.Format("Lv {0}", lvl);
        _lvlShadowTextMesh.text = string.Format("Lv {0}", lvl);
	}
}
