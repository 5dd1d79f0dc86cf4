/*
 * Fetches and shows a weekly leaderboard through JSON POST requests. Start caches ten ranking
 * rows. It then either asks native code for a Facebook ID, whose answer comes back through
 * ReturnFacebookIDFromNative or ReturnUserInfoFromNative, or goes straight to
 * PostScoreAndGetUserRanking. That path posts the current score when it is positive, then requests
 * the ranking, whose coroutine fills the rows and hides the loading indicator. Each request is
 * built by BuildRequest and awaited in a coroutine, so StopAllCoroutines on close drops any
 * pending reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class LeaderboardSceneController : MonoBehaviour {

    /// <summary>
    /// Sent as appid in every request this class builds.
    /// </summary>
    private const string LeaderboardID = "YOUR_LEADERBOARD_APP_ID";

    /// <summary>
    /// Sent as boardname in the ranking, top-five and score requests, but not in the sign-in
    /// request.
    /// </summary>
    private const string LeaderboardName = "TopWeekly2";

    // Base address of the leaderboard server; the four calls below are made under it.
    public string ServerAddress = "http://leaderboard.example:8888/leader_board_record-1.0/v0.3/";

	private GameObject _breakLineGameObject;

	private GameObject _loadingIndicatorGameObject;

	/// <summary>
	/// The root hidden by LeaderboardButtonController; SetPreviousLayer must run before
	/// ShowPreviousLayer uses it.
	/// </summary>
	private GameObject _previousLayer;

	/// <summary>
	/// Ten rows in display order, with User1 at index 0 through User10 at index 9.
	/// </summary>
	private List<RankingUserController> _listUserController = new List<RankingUserController>();

	void Start () {
		GetUserControllers();
		string facebookID = SettingsManager.GetFacebookID();
		// With no saved ID nothing is fetched here; loading continues only when
		// ReturnFacebookIDFromNative or ReturnUserInfoFromNative is called.
		if (string.IsNullOrEmpty(facebookID)) {
			StaticInterop.GetFacebookID();
		}
		else {
			PostScoreAndGetUserRanking(facebookID);
		}
	}

	void Update () {
		// Escape does the same as the close button: stops requests, destroys the popup and
		// restores the previous layer.
		if (Input.GetKey(KeyCode.Escape)) {
			StopAllCoroutines();
			Destroy(transform.root.gameObject);
			ShowPreviousLayer();
		}
	}

	public void SetPreviousLayer (GameObject go) {
		_previousLayer = go;
	}

	public void ShowPreviousLayer () {
		_previousLayer.SetActive(true);
	}

	void GetUserControllers () {
		// Rows are found by name under the root, so the prefab must contain User1 to User10,
		// BreakLine and LoadingIndicator; all rows and the break line start hidden.
		_listUserController.Add(transform.root.FindChild("User1").GetComponent<RankingUserController>());
		_listUserController.Add(transform.root.FindChild("User2").GetComponent<RankingUserController>());
		_listUserController.Add(transform.root.FindChild("User3").GetComponent<RankingUserController>());
		_listUserController.Add(transform.root.FindChild("User4").GetComponent<RankingUserController>());
		_listUserController.Add(transform.root.FindChild("User5").GetComponent<RankingUserController>());
		_listUserController.Add(transform.root.FindChild("User6").GetComponent<RankingUserController>());
		_listUserController.Add(transform.root.FindChild("User7").GetComponent<RankingUserController>());
		_listUserController.Add(transform.root.FindChild("User8").GetComponent<RankingUserController>());
		_listUserController.Add(transform.root.FindChild("User9").GetComponent<RankingUserController>());
		_listUserController.Add(transform.root.FindChild("User10").GetComponent<RankingUserController>());
		foreach (RankingUserController controller in _listUserController) {
			controller.gameObject.SetActive(false);
		}
		_breakLineGameObject = transform.root.FindChild("BreakLine").gameObject;
		_breakLineGameObject.SetActive(false);
		_loadingIndicatorGameObject = transform.root.FindChild("LoadingIndicator").gameObject;
	}

	void GetUserRanking (string facebookID) {
        // Without a connection the spinner is hidden and the rows stay empty.
        if (!StaticInterop.CheckInternetConnection())
        {
            _loadingIndicatorGameObject.SetActive(false);
            return;
        }
		JSONClass postObject = new JSONClass();
        postObject.Add("appid", new JSONData(LeaderboardID));
        postObject.Add("boardname", new JSONData(LeaderboardName));
		postObject.Add("did", new JSONData(SystemInfo.deviceUniqueIdentifier));
		postObject.Add("order", new JSONData("descending"));
		postObject.Add("fid", new JSONData(facebookID));
		// maxtop and radius shape the users and neighbours arrays read in WaitForGetUserRanking.
		postObject["maxtop"].AsInt = 9;
		postObject["radius"].AsInt = 2;
		postObject["os"] = new JSONData("android");
        
        print("get user ranking request: " + postObject.ToString());
		WWW www = BuildRequest(
			ServerAddress + "score/topscore/v2", 
			postObject.ToString());
		StartCoroutine(WaitForGetUserRanking(www));
	}
	
	/// <summary>
	/// Passing post bytes makes WWW send a POST; the body is the JSON text in UTF-8 with a JSON
	/// content type.
	/// </summary>
	WWW BuildRequest (string url, string jsonString)
	{
		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		return new WWW(url, encoding.GetBytes(jsonString), headers);
	}
	
	IEnumerator WaitForGetUserRanking (WWW request) {
		// Yielding a WWW resumes the coroutine once the download ends, with or without an error.
		yield return request;
        if (request.error == null) {
			print("get user ranking content: " + request.text);
			JSONNode data = JSON.Parse(request.text);
			
			try {
				int rank = -1;
				JSONNode myData = data["me"];
				print(myData);
				// A me node that serializes as the quoted string null counts as unranked; rank
				// then stays -1 and marks no row as the caller.
				if (myData.ToString() != "\"null\"") {
					rank = data["me"]["rank"].AsInt;
				}
				JSONArray topUsers = data["users"].AsArray;
				// The first five rows always come from users, whatever the caller's rank.
				for (int i = 0; i < 5; ++i) {
					JSONNode user = topUsers[i];
					_listUserController[i].SetInfo(user["rank"].AsInt, 
						user["fid"], 
						user["name"], 
						user["score"].AsInt, 
						user["rank"].AsInt == rank);
				}
				// A rank below 8, including -1 for unranked, keeps the break line hidden; rows 6
				// to 10 move up and continue the users array. A higher rank, such as 20, shows the
				// break line and fills rows from index 5 with the neighbours array in order.
				if (rank < 8) {
					MoveUpUsersPosition();
					for (int i = 5; i < topUsers.Count; ++i) {
						JSONNode user = topUsers[i];
						_listUserController[i].SetInfo(user["rank"].AsInt, 
							user["fid"], 
							user["name"], 
							user["score"].AsInt, 
							user["rank"].AsInt == rank);
					}
				}
				else {
					_breakLineGameObject.SetActive(true);
					JSONArray neighbours = data["neighbours"].AsArray;
					int count = 5;
					foreach (JSONClass user in neighbours) {
						_listUserController[count].SetInfo(user["rank"].AsInt, 
							user["fid"], 
							user["name"], 
							user["score"].AsInt, 
							user["rank"].AsInt == rank);
						count++;
					}
				}
			} catch {}
		}
		else {
			print("get user ranking error: " + request.error);
		}
		// Reached after success, a request error or a swallowed exception alike.
		_loadingIndicatorGameObject.SetActive(false);
	}

	/// <summary>
	/// Requests positions 0 to 4 with no caller ID; the reply fills rows from index 0 with no row
	/// marked as the caller.
	/// </summary>
	void GetTopFive () {
        if (!StaticInterop.CheckInternetConnection())
        {
            return;
        }
        JSONClass postObject = new JSONClass();
        postObject.Add("appid", new JSONData(LeaderboardID));
        postObject.Add("boardname", new JSONData(LeaderboardName));
		postObject.Add("did", new JSONData(SystemInfo.deviceUniqueIdentifier));
		postObject.Add("order", new JSONData("descending"));
		postObject.Add("fid", new JSONData("-1"));
		postObject["start"].AsInt = 0;
		postObject["end"].AsInt = 4;
		postObject["os"] = new JSONData("android");

        print("get top five request: " + postObject.ToString());
		WWW www = BuildRequest(
			ServerAddress + "score/topscore", 
			postObject.ToString());
		StartCoroutine(WaitForGetTopFive(www));
	}
	
	IEnumerator WaitForGetTopFive (WWW request) {
		yield return request;
		if (request.error == null) {
			print("get top five : " + request.text);
			JSONNode data = JSON.Parse(request.text);
			try {
				JSONArray topUsers = data["users"].AsArray;
				int count = 0;
				foreach (JSONClass user in topUsers) {
					_listUserController[count].SetInfo(user["rank"].AsInt, 
					                            user["fid"], 
					                            user["name"], 
					                            user["score"].AsInt, 
					                            false);
					count++;
				}
			} catch {}
		}
		else {
			print("get top five error: " + request.error);
		}
	}

	void PostScore (int score, string facebookID)
	{
        if (!StaticInterop.CheckInternetConnection())
        {
            _loadingIndicatorGameObject.SetActive(false);
            return;
        }
		JSONClass postObject = new JSONClass();
        postObject.Add("appid", new JSONData(LeaderboardID));
        postObject.Add("boardname", new JSONData(LeaderboardName));
        postObject.Add("did", new JSONData(SystemInfo.deviceUniqueIdentifier));
		postObject.Add("order", new JSONData("descending"));
		postObject.Add("fid", new JSONData(facebookID));
		// The product, 604,800,000, still fits in an int.
		postObject["expired"].AsInt = 1000 * 60 * 60 * 24 * 7;//1000miliseconds * 60s * 60m * 24h * 7d = one week
		postObject["score"].AsInt = score;
		postObject["os"] = new JSONData("android");

        print("post score object: " + postObject.ToString());
		WWW www = BuildRequest(
			ServerAddress + "score", 
			postObject.ToString());
		// The ID is carried into the coroutine so the ranking lookup can follow the post.
		StartCoroutine(WaitForPostScore(www, facebookID));
	}
	
	IEnumerator WaitForPostScore (WWW request, string facebookID) {
		yield return request;
		if (request.error == null) {
			print("post score successfully : " + request.text);
		}
		else {
			print("post score error: " + request.error);
		}
		// The ranking is fetched whether or not the post succeeded.
		GetUserRanking(facebookID);
	}

	/// <summary>
	/// Nests the raw native user JSON under fb_basic_info; its id field becomes the ID for the
	/// follow-up calls.
	/// </summary>
	void PostUserInfo (JSONNode data)
	{
        if (!StaticInterop.CheckInternetConnection())
        {
            _loadingIndicatorGameObject.SetActive(false);
            return;
        }
        JSONClass postObject = new JSONClass();
		postObject.Add("appid", new JSONData(LeaderboardID));
        postObject.Add("did", new JSONData(SystemInfo.deviceUniqueIdentifier));
		postObject.Add("fb_basic_info", data);
		postObject["os"] = new JSONData("android");

        print("post user info object: " + postObject.ToString());
		WWW www = BuildRequest(
			ServerAddress + "account/facebook/signin", 
			postObject.ToString());
		StartCoroutine(WaitForPostUserInfo(www, data["id"]));
	}
	
	IEnumerator WaitForPostUserInfo (WWW request, string facebookID) {
		yield return request;
		// After a successful sign-in the score is posted before the ranking lookup; after a
		// failure only the ranking is fetched.
		if (request.error == null) {
			print("post user info successfully : " + request.text);
			PostScoreAndGetUserRanking(facebookID);
		}
		else {
			print("post user info error: " + request.error);
			GetUserRanking(facebookID);
		}
	}

	void PostScoreAndGetUserRanking (string facebookID) {
		// An empty ID skips posting and asks for the ranking as fid -1.
		if (string.IsNullOrEmpty(facebookID)) {
			GetUserRanking("-1");
			return;
		}
        int score = ScoreManager.GetCurrentScore();
		// Only a positive score is posted; for example, a score of 0 goes straight to
		// GetUserRanking.
		if (score > 0) {
			PostScore(score, facebookID);
		} else {
			GetUserRanking(facebookID);
		}
	}

	void MoveUpUsersPosition () {
		// Rows at indices 5 to 9 each move up 0.66 units; this is called only on the branch where
		// the break line stays hidden.
		for (int i = 5; i < 10; ++i) {
			RankingUserController userController = _listUserController[i];
			userController.transform.position = new Vector3(userController.transform.position.x,
			                                                userController.transform.position.y + 0.66f,
			                                                userController.transform.position.z);
		}
	}

	public void ReturnFacebookIDFromNative (string facebookID) {
		print("ReturnFacebookIDFromNative: " + facebookID);
		// An empty ID falls back to an anonymous ranking; otherwise the ID is saved and the
		// score-and-ranking path runs.
		if (string.IsNullOrEmpty(facebookID)) {
			GetUserRanking("-1");
			return;
		}
		SettingsManager.SaveFacebookID(facebookID);
		PostScoreAndGetUserRanking(facebookID);
	}

	public void ReturnUserInfoFromNative (string userInfo) {
		print("PostUserInfo: " + userInfo);
		if (string.IsNullOrEmpty(userInfo)) {
			GetUserRanking("-1");
			return;
		}
		// Parses the native user JSON and saves its id, then signs in through PostUserInfo, which
		// goes on to post the score and request the ranking.
		JSONNode jsonObject = JSON.Parse(userInfo);
		SettingsManager.SaveFacebookID(jsonObject["id"]);
		PostUserInfo(jsonObject);
	}
}
