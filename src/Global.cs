/*
 * Holds settings and flags shared by the whole game in one instance read through Instance. It
 * carries stage and reward constants, flags that the Google login and save coroutines poll, and
 * the rule for how many lines each stage has.
 */
using UnityEngine;

public class Global
{
	/// <summary>
	/// The single Global lives in this nested class's static field and is only reached through
	/// Instance.
	/// </summary>
	private class Inst
	{
		static public readonly Global value = new Global();
	}

	static public Global Instance
	{
		get
		{
			return Inst.value;
		}
	}

	public class OBMENEX_GAMES_DATA
	{
		public int idx;
		public string name;
		public string iconName;
		public string andUrl;
		public string iosUrl;
	}

	public const int MAX_STAGE = 400;
	public bool NoAds;
	public const int REWARD_ADS_CANDY = 5;
	/// <summary>
	/// Minutes until the rewarded ad can be watched again.
	/// </summary>
	public const float REWARD_ADS_RESET_TIME = 5f;	// 5분

	// google
	public bool GoogleConnect;
	public bool GoogleGameSaveComplete;
	public bool GoogleGameLoadComplete;
	public bool OptionLoading;

	public long StageStartTime;

	// dev
	public int CurStepIndex;
	public bool isMapSaveMode;
	public bool isClearStage;

	public int devStartIndex;
	public int devEndIndex;

	public int m_SelectStage = 1;

	public int ResetLineIdx = -1;

	public const int MAP_GROUP_MAX = 8;

	// Ios는 첫 로딩에서 불러오기 체크
	public int FirstLoginIosInitCount = 2;

	public const int MAX_UNIT = 16;

	public string MapSaveFileName = "JumpMap_";

	public int[] CASH_ITEM_REWARD = new int[] { 100, 400, 700, 1500 };
	public float[,] ClearReward = new float[,] {
		{ 1f, 1f },
		{ 1.5f, 2f },
		{ 2f, 3f }
	};

	public string UnitHitObjName = "BlockHitSfx1";
	public string UnitDeathObjName = "Deathsfx1";

	public class LINE_BLOCK
	{
		public int[] nBlock;
	}

	const int STAGE_CHANGE_LINE_COUNT = 20;
	// 스테이지별 라인 갯수
	public int GetStageMaxLine(int stage)
	{
		// Integer division adds one line per 20 stages to a base of 15: stage 19 gives 15, stage
		// 20 gives 16 and stage 400 gives 35.
		return 15 + (stage / STAGE_CHANGE_LINE_COUNT);
	}
}
