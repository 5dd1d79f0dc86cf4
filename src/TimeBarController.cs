using UnityEngine;

/// <summary>
/// Counts down, draws the remaining fraction through the foreground's _Cutoff, and ends the game at
/// zero.
/// </summary>
public class TimeBarController : MonoBehaviour
{
    #region Private fields

    // Giờ tối đa
    private float _maxTime = 5 * 60;

    // Decay time với level hiện tại
    private const int DecayTime = 15;

    // Thời gian còn lại
    private float _remainingTime;

    // Time có được chạy hay không
    private bool _timerCanRun;

    //Foreground sprite renderer
    private SpriteRenderer _foregroundRenderer;

    // PlaySceneController
    private PlaySceneController _playSceneController;
    #endregion

    #region Context methods
    void Awake()
    {
        // Điều chỉnh độ rộng timeBar cho phù hợp
        var screenWidth = ScreenUtility.GetWidth();
        // The bar spans 40% of screen width when the aspect is above 1.6, else 35%. E.g. width 16
        // and child width 4 give scale 1.6.
        var wantedWidth = Camera.main.aspect > 1.6f ? 0.4f : 0.35f;
        var localScale = screenWidth*wantedWidth/transform.GetChild(0).GetComponent<Renderer>().bounds.size.x;
        transform.localScale = new Vector3(localScale, transform.localScale.y, 1f);

        // Scale lại background, border
        var background = transform.GetChild(1);
        // Dividing by the parent's x scale keeps the background at its own width. The border
        // copies it.
        background.localScale = new Vector3(background.localScale.x/localScale, background.localScale.y, background.localScale.z);
        transform.GetChild(2).localScale = background.localScale;

        _foregroundRenderer = transform.GetChild(3).GetComponent<SpriteRenderer>();
    }

    // Use this for initialization
    void Start()
    {
        _playSceneController = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlaySceneController>();
    }

    // Update is called once per frame
    void Update() 
    {
        // Update time
        if (!_timerCanRun) return;
        // The bar is drawn before subtracting, so remaining time can dip below zero. At zero or
        // below, GameOver fires once and the timer stops.
        if (_remainingTime > 0)
        {
            UpdateTimeBar();
            _remainingTime -= Time.deltaTime;
        }
        else
        {
            _playSceneController.GameOver();
            _timerCanRun = false;
        }
    }

	#endregion 

	#region Private methods

	/// <summary>
    /// Update time bar
    /// </summary>
    private void UpdateTimeBar()
    {
        // Fraction of max time, e.g. 90 of 180 gives 0.5.
        var remainTimePercent = _remainingTime / _maxTime;
        _foregroundRenderer.material.SetFloat("_Cutoff", remainTimePercent);
    }

    #endregion

	#region Public methods
    /// <summary>
    /// Bắt đầu timer
    /// </summary>
    public void StartTimer()
    {
        _timerCanRun = true;
    }

    /// <summary>
    /// Stop timer
    /// </summary>
    public void StopTimer()
    {
        _timerCanRun = false;
    }

    /// <summary>
    /// Tiếp tục timer
    /// </summary>
    public void ResumeTimer()
    {
        _timerCanRun = true;
    }

    public void ResetTime()
    {
        // Call after SetMaxTime, or this resets to the old max (300 s at start).
        _remainingTime = _maxTime;
        UpdateTimeBar();
    }

    public void SetMaxTime(int totalOfPokemon)
    {
        // Scales 10 minutes per 144 tiles, e.g. 72 tiles give 300 s. Zero tiles give 0 and end at
        // once.
        _maxTime = 10f * 60f * totalOfPokemon / 144f;
        Debug.Log(string.Format("Set max time {0} with total of pokemon {1}",_maxTime, totalOfPokemon));
    }

    public int GetTime()
    {
        // Rounds up, so 0.2 s left still shows 1.
        return Mathf.CeilToInt(_remainingTime);
    }

    public int GetPlayTime()
    {
        // Elapsed seconds against the current max, rounded up.
        return Mathf.CeilToInt(_maxTime - _remainingTime);
    }

    public void SetTime(int time)
    {
        _remainingTime = time;
        UpdateTimeBar();
    }

    public Vector3 GetObjectSize()
    {
        return transform.GetChild(0).GetComponent<Renderer>().bounds.size;
    }

	#endregion
}
