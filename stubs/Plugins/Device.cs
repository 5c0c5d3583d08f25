// Stand-in for the Game Center and native Android utility plug-ins (SA.Common): Game Center signs in
// at Init and keeps reported scores in memory; the device reports the packages that the host lists as
// installed. Every callback comes on a later frame.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using UnityEngine;

namespace SA.Common.Models
{
    public class Result
    {
        public bool IsSucceeded { get; }

        public Result(bool succeeded) { IsSucceeded = succeeded; }
    }
}

namespace SA.Common.Pattern
{
    public static class Singleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }
}

public enum GK_CollectionType { GLOBAL, FRIENDS }

public class GK_Player { }

public class GK_Leaderboard
{
    internal long m_Score;
}

public static class GameCenterManager
{
    public static Action<Result> OnScoreSubmitted;

    static readonly Dictionary<string, GK_Leaderboard> s_Boards = new Dictionary<string, GK_Leaderboard>();

    public static GK_Player Player { get; private set; }

    public static void Init()
    {
        Host.Later(() =>
        {
            Player = new GK_Player();
            Console.WriteLine("Game Center signed in");
        });
    }

    public static GK_Leaderboard GetLeaderboard(string id)
    {
        if (!s_Boards.ContainsKey(id))
            s_Boards[id] = new GK_Leaderboard();
        return s_Boards[id];
    }

    public static void ShowLeaderboard(string id) { Console.WriteLine("Game Center leaderboard " + id + ": " + GetLeaderboard(id).m_Score); }

    public static void ReportScore(long score, string id, long context)
    {
        GetLeaderboard(id).m_Score = score;
        Console.WriteLine("Game Center score reported: " + id + " " + score);
        Host.Later(() => OnScoreSubmitted?.Invoke(new Result(true)));
    }
}

public class AN_PackageCheckResult : Result
{
    internal AN_PackageCheckResult(bool installed) : base(installed) { }
}

public class AndroidNativeUtility
{
    public static Action<AN_PackageCheckResult> OnPackageCheckResult;

    /// <summary>The packages installed on the device: the host's list.</summary>
    public static readonly HashSet<string> InstalledPackages = new HashSet<string>();

    public void CheckIsPackageInstalled(string packageName)
    {
        bool installed = InstalledPackages.Contains(packageName);
        Host.Later(() => OnPackageCheckResult?.Invoke(new AN_PackageCheckResult(installed)));
    }
}
