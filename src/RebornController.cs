/// <summary>
/// Class xử lí số lượng lần hồi sinh trong map
/// </summary>

using System.Globalization;
using UnityEngine;

public class RebornController : MonoBehaviour
{

	#region Private fields
    // Text hiển thị số lần hồi sinh
    private TextMesh _text;

    // Số lần hồi sinh
    private int _rebornCount;
	#endregion 

	#region Public properties
	/// <summary>
	/// The setter also refreshes the text, so assign through the property, not the field.
	/// </summary>
	public int RebornCount 
	{
		get
		{
			return _rebornCount;
		}
		set
		{
			_rebornCount = value;
			_text.text = _rebornCount.ToString(CultureInfo.InvariantCulture);
		}
	}
	#endregion

	#region Context methods
	void Awake ()
    {
        _text = GetComponentInChildren<TextMesh>();
        // Each map starts with 10 revives. _text must be found first or the setter throws.
        RebornCount = 10;
	}

    void Start()
    {
        var pauseButton = GameObject.Find("PauseButton");
        // Đặt vị trí
        transform.position = new Vector3(-pauseButton.transform.position.x, pauseButton.transform.position.y, pauseButton.transform.position.z);
    }
	#endregion
}
