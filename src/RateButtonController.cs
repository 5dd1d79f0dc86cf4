/// <summary>
/// Clicking runs the base button handling and then calls ratingGame on the Android activity.
/// </summary>
public class RateButtonController : BaseButtonController
{
    #region Override methods

    protected override void OnButtonClicked()
    {
        base.OnButtonClicked();

        StaticInterop.RatingGame();
    }

    #endregion
}
