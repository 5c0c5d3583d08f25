/*
 * Handles the Game Center leaderboard. Showing it starts Game Center initialization when no player
 * is set; otherwise it opens the leaderboard. UpdateStar stores the score, reports it, and writes
 * the save file only after the report succeeds.
 */
using UnityEngine;
using SA.Common.Models;

public class IGCManager : MonoBehaviour
{
	public static IGCManager _Instance = null;

	GK_Leaderboard loadedLeaderboard;
	string leaderboardId = "jump_ranking";
	GK_CollectionType displayCollection = GK_CollectionType.FRIENDS;

	public static IGCManager Instance()
	{
		return _Instance;
	}

	void Awake()
	{
		gameObject.SetActive(false);
	}


	void Start()
	{

	}

	private void OnScoresListLoaded(Result res)
	{
		if (res.IsSucceeded)
		{
			loadedLeaderboard = GameCenterManager.GetLeaderboard(leaderboardId);
		}
		else
		{
		}
	}


	private void OnAuthFinished(Result res)
	{
		if (res.IsSucceeded)
		{
		}
		else
		{
		}
	}

	public void OnShowLeaderBoard()
	{

		if (GameCenterManager.Player == null)
		{
			GameCenterManager.Init();
		}
		else
		{
			GameCenterManager.ShowLeaderboard(leaderboardId);
		}
	}
    public void UpdateStar(int _point)
    {
        SaveDataManager.m_UnitData.m_RankingStar = _point;
        // The handler is attached just before reporting and removed first thing in
        // OnScoreSubmitted, so handlers do not accumulate across reports.
        GameCenterManager.OnScoreSubmitted += OnScoreSubmitted;
        GameCenterManager.ReportScore(_point, leaderboardId, 0);
    }
	private void OnScoreSubmitted(Result result)
	{
		GameCenterManager.OnScoreSubmitted -= OnScoreSubmitted;

		if (result.IsSucceeded)
        {
            // The file written here includes the ranking star that UpdateStar stored before
            // reporting.
            SaveDataManager.SaveDataFile(SaveDataManager.m_UnitData);
			Debug.Log("Score Submitted");
        }
		else
			Debug.Log("Score Submit Failed");
	}
}
