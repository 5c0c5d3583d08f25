// Stand-in for the Google Play games services plug-in: sign-in always succeeds, leaderboards keep the
// best score in memory, and saved games are files in a folder under persistentDataPath that stands
// for the cloud. Every callback comes on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_CONNECTED, STATE_DISCONNECTED, STATE_CONNECTING }

public enum GP_ConnectionResultCode { SUCCESS, SIGN_IN_FAILED }

public enum GPBoardTimeSpan { TODAY, WEEK, ALL_TIME }

public enum GPCollectionType { GLOBAL, FRIENDS }

public class GooglePlayResult { }

public class GP_LeaderboardResult : GooglePlayResult { }

public class GooglePlayGiftRequestResult : GooglePlayResult { }

public class GPGameRequest { }

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;

    public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayConnection
{
    public static Action ActionPlayerConnected, ActionPlayerDisconnected;
    public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public static GooglePlayConnection Instance { get; } = new GooglePlayConnection();

    public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

    public void Connect() { Connect("player@example.com"); }

    public void Connect(string accountName)
    {
        Host.Later(() =>
        {
            State = GPConnectionState.STATE_CONNECTED;
            Console.WriteLine("Google Play signed in: " + accountName);
            ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult());
            ActionPlayerConnected?.Invoke();
        });
    }

    public void Disconnect()
    {
        Host.Later(() =>
        {
            State = GPConnectionState.STATE_DISCONNECTED;
            Console.WriteLine("Google Play signed out");
            ActionPlayerDisconnected?.Invoke();
        });
    }
}

public class GPScore
{
    public int Rank;
    public string PlayerId;
    public long LongScore;
}

public class GPLeaderBoard
{
    readonly long m_Score;

    internal GPLeaderBoard(long score) { m_Score = score; }

    /// <summary>
    /// The time span and collection are ignored, and the list always holds one rank-one entry with
    /// the best score kept here, where the real service returns the board's entries for that span
    /// and collection.
    /// </summary>
    public List<GPScore> GetScoresList(GPBoardTimeSpan span, GPCollectionType collection)
    {
        return new List<GPScore> { new GPScore { Rank = 1, PlayerId = "player", LongScore = m_Score } };
    }
}

public class GooglePlayManager
{
    public static Action<GP_LeaderboardResult> ActionScoreSubmited;
    public static Action<GooglePlayResult> ActionScoresListLoaded, ActionLeaderboardsLoaded;
    public static Action<GooglePlayGiftRequestResult> ActionSendGiftResultReceived;
    public static Action<List<GPGameRequest>> ActionPendingGameRequestsDetected, ActionGameRequestsAccepted;
    public static Action<string> ActionOAuthTokenLoaded;
    public static Action<List<string>> ActionAvailableDeviceAccountsLoaded;

    public static GooglePlayManager Instance { get; } = new GooglePlayManager();

    readonly Dictionary<string, long> m_Best = new Dictionary<string, long>();

    public List<string> deviceGoogleAccountList = new List<string> { "player@example.com" };

    public void SubmitScore(string leaderboardName, long score) { SubmitScoreById(leaderboardName, score); }

    public void SubmitScoreById(string leaderboardId, long score)
    {
        if (!m_Best.ContainsKey(leaderboardId) || m_Best[leaderboardId] < score)
            m_Best[leaderboardId] = score;
        Console.WriteLine("Google Play score submitted: " + leaderboardId + " " + score);
        Host.Later(() => ActionScoreSubmited?.Invoke(new GP_LeaderboardResult()));
    }

    /// <summary>
    /// Nothing is fetched from a server: both callbacks fire with an empty result on the next
    /// frame.
    /// </summary>
    public void LoadLeaderBoards()
    {
        Host.Later(() =>
        {
            ActionLeaderboardsLoaded?.Invoke(new GooglePlayResult());
            ActionScoresListLoaded?.Invoke(new GooglePlayResult());
        });
    }

    public GPLeaderBoard GetLeaderBoard(string leaderboardId)
    {
        return m_Best.TryGetValue(leaderboardId, out long score) ? new GPLeaderBoard(score) : null;
    }

    public void ShowLeaderBoardById(string leaderboardId)
    {
        Console.WriteLine("Google Play leaderboard " + leaderboardId + ": " + (m_Best.TryGetValue(leaderboardId, out long s) ? s : 0));
    }

    public void ShowRequestsAccepDialog() { Console.WriteLine("Google Play requests dialog"); }
}

public class GP_SnapshotMeta
{
    public string Title;
    public string Description;
    public long LastModifiedTimestamp;
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta = new GP_SnapshotMeta();
    public string stringData;
}

public class GP_SpanshotLoadResult
{
    public GP_Snapshot Snapshot { get; }
    public string Message { get; }

    public bool IsSucceeded { get { return Snapshot != null; } }

    internal GP_SpanshotLoadResult(GP_Snapshot snapshot, string message)
    {
        Snapshot = snapshot;
        Message = message;
    }
}

public class GP_DeleteSnapshotResult
{
    public bool IsSucceeded;
}

public class GP_SnapshotConflict
{
    public GP_Snapshot Snapshot { get; }
    public GP_Snapshot ConflictingSnapshot { get; }

    public GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
    {
        Snapshot = snapshot;
        ConflictingSnapshot = conflictingSnapshot;
    }

    public void Resolve(GP_Snapshot snapshot) { GooglePlaySavedGamesManager.Keep(snapshot); }
}

public class GooglePlaySavedGamesManager
{
    public static Action ActionNewGameSaveRequest;
    public static Action<GP_SpanshotLoadResult> ActionGameSaveLoaded, ActionGameSaveResult;
    public static Action<GP_DeleteSnapshotResult> ActionGameSaveRemoved;
    public static Action<GP_SnapshotConflict> ActionConflict;

    public static GooglePlaySavedGamesManager Instance { get; } = new GooglePlaySavedGamesManager();

    static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true };

    static string PathOf(string name) { return Path.Combine(Application.persistentDataPath, "Cloud", name + ".json"); }

    internal static void Keep(GP_Snapshot snapshot)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(PathOf(snapshot.meta.Title)));
        File.WriteAllText(PathOf(snapshot.meta.Title), JsonSerializer.Serialize(snapshot, s_Json));
    }

    /// <summary>
    /// The cover image and played time are ignored. Only the title, the description, the data and a
    /// timestamp in Unix milliseconds are written to the file.
    /// </summary>
    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string data, long playedTime)
    {
        GP_Snapshot snapshot = new GP_Snapshot { stringData = data };
        snapshot.meta.Title = name;
        snapshot.meta.Description = description;
        snapshot.meta.LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        Keep(snapshot);
        Console.WriteLine("Google Play game saved: " + name);
        Host.Later(() => ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(snapshot, "Saved")));
    }

    public void LoadSpanshotByName(string name)
    {
        GP_Snapshot snapshot = File.Exists(PathOf(name)) ? JsonSerializer.Deserialize<GP_Snapshot>(File.ReadAllText(PathOf(name)), s_Json) : null;
        Host.Later(() => ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult(snapshot, snapshot == null ? "Snapshot not found" : "Loaded")));
    }
}

/// <summary>The status line of the plug-in's demo screen.</summary>
public static class SA_StatusBar
{
    public static string text = "";
}

public enum AndroidDialogResult { YES, NO, CLOSED }

public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Console.WriteLine("Message " + title + ": " + message);
        return new AndroidMessage();
    }
}

public class AndroidDialog
{
    // No one answers a dialog here, so it never completes.
    public Action<AndroidDialogResult> ActionComplete;

    public static AndroidDialog Create(string title, string message) { return Create(title, message, "Yes", "No"); }

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        Console.WriteLine("Dialog " + title + ": " + message + " [" + yes + "/" + no + "]");
        return new AndroidDialog();
    }
}
