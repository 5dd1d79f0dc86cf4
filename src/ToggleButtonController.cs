using UnityEngine;

public class ToggleButtonController : MonoBehaviour
{
    #region Private fields

    /// <summary>
    /// Local knob positions: left is off, right is on.
    /// </summary>
    protected static readonly Vector3 LeftPosition = new Vector3(-0.39f, -0.011f, -0.1f);
    protected static readonly Vector3 RightPosition = new Vector3(0.38f, -0.011f, -0.1f);

    protected Transform Foreground;

    #endregion

    #region Public properties
    // Button đang ON hay OFF
    protected bool State { get; set; }

   

    #endregion

    #region Context methods

    void Awake()
    {
        // The first child must be the knob.
        Foreground = transform.GetChild(0);
    }

    /// <summary>
    /// Xử lí sự kiện nhấn button
    /// </summary>
    void OnMouseUpAsButton()
    {
        // Xác định vị trí cần di chuyển
        var newPosition = State ? LeftPosition : RightPosition;
        // The knob moves in local space over 0.1 s. State flips before OnButtonClicked, so
        // overrides see the new state.
        iTween.MoveTo(Foreground.gameObject, iTween.Hash("position", newPosition, "time", 0.1f, "islocal", true));
        State = !State;
        OnButtonClicked();
    }   
    #endregion

    #region Protected methods

    protected virtual void OnButtonClicked()
    {
        
    }
    #endregion
}
