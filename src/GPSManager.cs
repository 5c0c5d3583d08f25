/*
 * Connects the game to Google Play Games services through the plugin's static events: Start
 * subscribes the handlers, the public methods start connections, cloud saves and score
 * submissions, and the handlers react to the results. Cloud saves carry SaveDataManager.m_UnitData
 * as JSON in a snapshot whose title is m_SaveDataName, and loaded data replaces the local copy and
 * is written to file. Star scores are submitted one at a time. _isUpdateRanking guards each
 * submission, and nextStar holds the latest score that arrives in the meantime until the
 * leaderboard reload releases it. m_GoogleLogin in the unit data records the last connection
 * outcome and gates cloud saving.
 */
using System.Collections;
using UnityEngine;
using SA.Common.Pattern;
using System.Collections.Generic;

using Newtonsoft.Json;

public class GPSManager : MonoBehaviour {
	
	/// <summary>
	/// Set by Awake, so Instance() returns null until an instance has woken, and the last instance
	/// to wake replaces any earlier one.
	/// </summary>
	static public GPSManager _Instance = null;
	
	enum GPSEvent {
		eNone,
		eShowLeaderBoard
	}

	private const string LEADERBOARD_NAME_2 		= "leaderboard_star";
	private const string LEADERBOARD_ID_2 			= "YOUR_LEADERBOARD_ID";
	
	private string 	m_SaveDataName = "UserData";

	/// <summary>
	/// Remembers a request made while disconnected; ActionConnectionResultReceived reads it after a
	/// successful connection and resets it to eNone.
	/// </summary>
	private GPSEvent			m_EventType;
	
	private GPLeaderBoard loadedLeaderBoard;
	
	/// <summary>
	/// Update sets this and nothing here clears it, so leaderboards are loaded through Update at
	/// most once per instance.
	/// </summary>
	private bool mydataloding = false;
	/// <summary>
	/// True from a submission in UpdateStar until OnLeaderBoardsLoaded2 runs; while it is true, new
	/// star scores only overwrite nextStar.
	/// </summary>
	private bool _isUpdateRanking = false;
	
	/// <summary>
	/// Zero means nothing is pending, so a queued score of 0 cannot be told apart from no score.
	/// </summary>
	private int nextStage = 0;
	private int nextStar = 0;
	
	public GPSManager()
	{
	}
	
	public static GPSManager Instance ()
	{
		return _Instance; 
	}
	
	void Awake()
	{
		_Instance = this;
	}

	/// <summary>
	/// Subscribes the long-lived handlers; ActionGameSaveResult and OnLeaderBoardsLoaded2 are
	/// instead attached per request.
	/// </summary>
	void Start() 
	{
		GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;				// 연결
		GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;			// 연결 끊김
		
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest 	+= ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded 		+= ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionGameSaveRemoved 		+= ActionGameSaveRemoved;
		GooglePlaySavedGamesManager.ActionConflict 				+= ActionConflict;
		
		GooglePlayConnection.ActionConnectionResultReceived 	+= ActionConnectionResultReceived;
		GooglePlayManager.ActionScoreSubmited 					+= OnScoreSubmited;
		GooglePlayManager.ActionScoresListLoaded 				+= ActionScoreRequestReceived;
		GooglePlayManager.ActionSendGiftResultReceived 			+= OnGiftResult;
		GooglePlayManager.ActionPendingGameRequestsDetected 	+= OnPendingGiftsDetected;
		GooglePlayManager.ActionGameRequestsAccepted 			+= OnGameRequestAccepted;
		GooglePlayManager.ActionOAuthTokenLoaded 				+= ActionOAuthTokenLoaded;
		
		GooglePlayManager.ActionAvailableDeviceAccountsLoaded 	+= ActionAvailableDeviceAccountsLoaded;
	}
	
	public void Connect()
	{
		Debug.Log("Connect");

		// When already connected, no connect event will follow, so the flag is set here; otherwise
		// OnPlayerConnected sets it when the connection completes.
		if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
		{
			GooglePlayConnection.Instance.Connect ();
		}
		else
		{
            Global.Instance.GoogleConnect = true;
		}
	}
	
	public void Disconnect()
	{
		Debug.Log("Connect");
		if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
		{
			GooglePlayConnection.Instance.Disconnect ();
		}
	}
	
	// 새롭게 게임저장 상태가 Requested 되어 있을때 발생
	void ActionNewGameSaveRequest()
	{
		SA_StatusBar.text = "New  Game Save Requested, Creating new save..";
			
		Debug.Log ("New  Game Save Requested, Creating new save..");
		AndroidMessage.Create("Result", "New Game Save Request");
	}
	
	/// <summary>
	/// 로그인 성공후 구글의 파일을 읽어옴.
	/// </summary>
	public void LoadSavedGames () 
	{
		Debug.Log("데이터 불러오는중....2");
		// The loaded snapshot arrives in ActionGameSaveLoaded.
		GooglePlaySavedGamesManager.Instance.LoadSpanshotByName (m_SaveDataName);
	}
	
	void OnConnectionResult(GooglePlayConnectionResult result) 
	{
		Debug.Log(result.code.ToString());
	}
	
	void OnPlayerConnected() 
	{
        Global.Instance.GoogleConnect = true;
    }

	/// <summary>
	/// 데이타 서버 저장
	/// </summary>
	public void GoogleSaveMyData()
	{
		// Cloud saving is skipped unless the last connection result recorded a login (1).
		if( SaveDataManager.m_UnitData.m_GoogleLogin == 0 )
		{
			return;
		}

        string strSaveData = JsonConvert.SerializeObject(SaveDataManager.m_UnitData);

        // The coroutine waits for the end of the frame before reading pixels, so the save request
        // goes out later in the frame, not during this call.
        StartCoroutine (MakeScreenshotAndSaveGameData (strSaveData));
	}
	
	/// <summary>
	/// Applies the save data loaded from the cloud.
	/// </summary>
	/// <param name='strSaveData'>
	/// str save data.
	/// </param>
	public void GoogleLoadData (string strSaveData)
	{
        // Null or empty data leaves the local save untouched, but the completion flag below is
        // still set in both branches.
        if (strSaveData == null || strSaveData.Equals(string.Empty) == true)
        {
        }
        else
        {
		    SaveDataManager.m_UnitData = JsonConvert.DeserializeObject<UnitData>(strSaveData);

		    // Writes the cloud copy to the local file first, then recomputes the star count from
		    // it.
		    SaveDataManager.SaveDataFile(SaveDataManager.m_UnitData);

            SaveDataManager.Instance().StarCountInit ();
        }

        Global.Instance.GoogleGameLoadComplete = true;
    }
	
	private void ActionGameSaveLoaded(GP_SpanshotLoadResult result) 
	{
		
		Debug.Log("ActionGameSaveLoaded: " + result.Message);

		if (result.IsSucceeded) {
			Debug.Log("Title: " + result.Snapshot.meta.Title);
			Debug.Log("stringData: " + result.Snapshot.stringData);

            // Snapshots with any other title are ignored.
            if (result.Snapshot.meta.Title.Equals(m_SaveDataName) == true)
            {
                GoogleLoadData(result.Snapshot.stringData);
            }
        }
        else
        {
            Global.Instance.GoogleGameLoadComplete = true;
        }
	}
	
	private void ActionConflict(GP_SnapshotConflict result)
	{
		Debug.Log("Conflict Detected: ");
		GP_Snapshot LocalSnapshot = result.Snapshot;
        GP_Snapshot ServerSnapshot = result.ConflictingSnapshot;

		GP_Snapshot resolvedSanpshot = LocalSnapshot;
        // The newer timestamp wins and a tie keeps the local snapshot; for example, local 100
        // against server 150 resolves to the server copy.
        if(LocalSnapshot.meta.LastModifiedTimestamp < ServerSnapshot.meta.LastModifiedTimestamp)  // 로컬얻음 상태를 비교한다.
        {
            // 최근 데이터를 얻음
            resolvedSanpshot = ServerSnapshot;
        }
		
		result.Resolve(resolvedSanpshot);
	}
	
	private void	ActionGameSaveResult(GP_SpanshotLoadResult result)
	{
		// Detaches itself because each save request attaches it again, so each attached handler
		// handles one result.
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
	
		if(result.IsSucceeded) {
			// 저장후 저장이 완료했을때 
			Debug.Log("Games Saved: " + result.Snapshot.meta.Title + " _"+ result.Snapshot.stringData);
		} else {
			Debug.Log("Games Saved: Failed");
			AndroidMessage.Create("Game Save Result", SA_StatusBar.text);
		} 
		
		Global.Instance.GoogleGameSaveComplete = true;
	}

	private IEnumerator MakeScreenshotAndSaveGameData (string strSaveData) 
	{
		// ReadPixels reads the current render target, so it has to run after the frame has been
		// drawn.
		yield return new WaitForEndOfFrame();
		
		int width = 32;
		int height = 32;
		
		Texture2D Screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
		// Copies only a 32x32 block at the screen origin to serve as the snapshot image.
		Screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		Screenshot.Apply();
		
		long TotalPlayedTime = 20000;
		
		string currentSaveName = m_SaveDataName;
		string description = "SaveDate : " +  System.DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");
		
		// 저장후 데이터가 저장된 결과 값 받아오기
		GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot (currentSaveName, description, Screenshot, strSaveData, TotalPlayedTime);

		// 스크린 샷 해체
		Destroy (Screenshot);
	}

	public void OnShowLeaderBoard()
	{
        if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
		{
			GooglePlayConnection.Instance.Connect ();
			// Recorded so that ActionConnectionResultReceived calls back into this method once the
			// connection succeeds.
			m_EventType = GPSEvent.eShowLeaderBoard;

			Debug.Log("ShowLeaderBoard Connect");
		}
		else
		{
			GooglePlayManager.Instance.ShowLeaderBoardById (LEADERBOARD_ID_2);
			
			Debug.Log("ShowLeaderBoardById");
		}
    }
	
	void Update()
	{
		// Polls every frame until the first connected frame, then requests the leaderboards once.
		if(mydataloding == false){
			if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
			{
				GooglePlayManager.Instance.LoadLeaderBoards ();
				
				mydataloding = true;
			}
		}
	}
	
	public void UpdateStage(int score)
	{

    }
	
	public void UpdateStar(int score)
	{
		if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
		{
			return;
		}

        // Trace: UpdateStar(10) submits and sets the flag. UpdateStar(12) and then UpdateStar(15)
        // arrive before the reload, which leaves nextStar at 15. OnLeaderBoardsLoaded2 then
        // submits 15, and 12 is never sent.
        if (_isUpdateRanking == true)
        {
            nextStar = score;
            return;
        }

        _isUpdateRanking = true;
		
		// Attached before submitting. OnScoreSubmited removes and re-adds it, so it stays
		// subscribed only once.
		GooglePlayManager.ActionLeaderboardsLoaded +=OnLeaderBoardsLoaded2;
		GooglePlayManager.Instance.SubmitScore (LEADERBOARD_NAME_2, score);
		
		GooglePlayManager.Instance.SubmitScoreById (LEADERBOARD_ID_2, score);
		
		// Records the submitted score so ActionConnectionResultReceived can tell whether
		// m_SaveStar still needs sending.
		SaveDataManager.m_UnitData.m_RankingStar = score;
    }
    
	void OnLeaderBoardsLoaded2(GooglePlayResult result)
	{
		// Detaches before any resubmission below, which attaches it again.
		GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded2;
        _isUpdateRanking = false;

        if (nextStage != 0)
        {
            UpdateStage(nextStage);
        }
        else if( nextStar != 0)
        {
            int star = nextStar;
            // Cleared before the call because UpdateStar, with the flag now false, submits this
            // score at once and may queue a newer one into nextStar.
            nextStar = 0;
            UpdateStar(star);
        }

        // Persists the m_RankingStar value that UpdateStar set.
        SaveDataManager.SaveDataFile(SaveDataManager.m_UnitData);
	}
	
	void OnPlayerDisconnected() 
	{
        Global.Instance.GoogleConnect = true;
        // Records the logout and saves it, which makes GoogleSaveMyData stop saving to the cloud.
        if (SaveDataManager.m_UnitData.m_GoogleLogin == 1)
        {
            SaveDataManager.m_UnitData.m_GoogleLogin = 0;
            SaveDataManager.Instance().SaveData();
        }
    }
	
	IEnumerator UpdateConnectStage(int _Stage)
	{
		// The submission waits one second after the connection result.
		yield return new WaitForSeconds(1f);
		
		UpdateStage(_Stage);
	}
	
	IEnumerator UpdateConnectStar(int _Star)
	{
		yield return new WaitForSeconds(1f);
		
		UpdateStar(_Star);
	}
	
	void ActionConnectionResultReceived(GooglePlayConnectionResult result) 
	{
        if (result.IsSuccess) 
		{
			if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) 
			{
				// Resends the saved stars when the leaderboard holds fewer; for example, ranking 5
				// and saved 8 submits 8 after the one-second delay.
				if (SaveDataManager.m_UnitData.m_RankingStar < SaveDataManager.m_UnitData.m_SaveStar)
				{
                    StartCoroutine(UpdateConnectStar(SaveDataManager.m_UnitData.m_SaveStar));
                }

				// A leaderboard asked for while disconnected is shown now.
				if (m_EventType == GPSEvent.eShowLeaderBoard)
				{
					// Reset before the call so that a later connection result does not reopen the
					// leaderboard.
					m_EventType = GPSEvent.eNone;
					OnShowLeaderBoard();
				}
            }
			
			// The save is written only when the flag actually changes, here and in the failure
			// branch.
			if(SaveDataManager.m_UnitData.m_GoogleLogin == 0)
			{
				SaveDataManager.m_UnitData.m_GoogleLogin  = 1;
                SaveDataManager.Instance().SaveData();
            }
			
        } 
		else 
		{
			if(SaveDataManager.m_UnitData.m_GoogleLogin == 1)
			{
				SaveDataManager.m_UnitData.m_GoogleLogin = 0;
                SaveDataManager.Instance().SaveData();
            }

            Debug.Log("Cnnection failed with code: " + result.code.ToString());
		}
	}
	
	void OnScoreSubmited(GP_LeaderboardResult result)
	{
		// Each submit reports here, so the reload handler is kept subscribed once.
		GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded2;
		GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded2;
		GooglePlayManager.Instance.LoadLeaderBoards ();
	}
	
	/// <summary>
	/// Actions the score request received.
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	void ActionScoreRequestReceived (GooglePlayResult obj) 
	{
		SA_StatusBar.text = "Scores Load Finished";
        // Only the board with LEADERBOARD_ID_2 is read; the obj result is not inspected.
        loadedLeaderBoard = GooglePlayManager.Instance.GetLeaderBoard(LEADERBOARD_ID_2);
		
		if(loadedLeaderBoard == null) 
		{
			Debug.Log("No Leaderboard found");
			return;
		}
		
		List<GPScore> s = loadedLeaderBoard.GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
		foreach(GPScore  scoree in s) 
		{
			Debug.Log("OnScoreUpdated " + scoree.Rank +  " " + scoree.PlayerId + " " + scoree.LongScore);
		}
	}
	
	void OnGiftResult(GooglePlayGiftRequestResult result) 
	{
	}
	
	void OnPendingGiftsDetected(List<GPGameRequest> gifts) 
	{
		AndroidDialog dialog = AndroidDialog.Create("Pending Gifts Detected", "You got few gifts from your friends, do you whant to take a look?");
		dialog.ActionComplete += OnPromtGiftDialogClose;
	}
	
	void OnPromtGiftDialogClose(AndroidDialogResult res) 
	{
		// Only a YES answer opens the plugin's dialog for accepting requests.
		if(res != AndroidDialogResult.YES) {
			return;
		}
		
		GooglePlayManager.Instance.ShowRequestsAccepDialog();
	}
	
	void OnGameRequestAccepted(List<GPGameRequest> gifts) 
	{
	}
	
	void ActionOAuthTokenLoaded(string token) 
	{
	}
	
	void ActionAvailableDeviceAccountsLoaded(List<string> accounts) 
	{
		string msg = "Device contains following google accounts:\n";
		// The list comes from GooglePlayManager rather than from the accounts argument.
		foreach(string s in GooglePlayManager.Instance.deviceGoogleAccountList) 
		{
			msg += s + "\n";
		}
		
		AndroidDialog dialog = AndroidDialog.Create("Accounts Loaded", msg, "Sign With Fitst one", "Do Nothing");
		dialog.ActionComplete += SighDialogComplete;
	}
	
	void SighDialogComplete(AndroidDialogResult res) 
	{
		if(res == AndroidDialogResult.YES) 
		{
			// Signs in with the first listed account.
			GooglePlayConnection.Instance.Connect (GooglePlayManager.Instance.deviceGoogleAccountList[0]);
		}
	}
	
	/// <summary>
	/// 저장파일을 지를때 발생 되는 곳
	/// </summary>
	/// <param name='result'>
	/// Result.
	/// </param>
	void ActionGameSaveRemoved(GP_DeleteSnapshotResult result) 
	{
		// Only logs the outcome; nothing else reacts to a removed snapshot.
		if(result.IsSucceeded) 
		{
			Debug.Log("Games Removed");
		} 
		else 
		{
			Debug.Log("Games Removed: Failed");
		}
	}

}
