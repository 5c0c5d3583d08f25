/*
 * Runs a game in which a unit falls down a rotating pillar of rings, each ring holding ten block
 * slots, until it reaches a finish ring. Awake reads ring layouts and per-level group counts from
 * CSV tables. Start shows a loading sequence, waits for login, then selects the saved unit, and
 * ChangeUnit restarts play through GameReStart and InitGame. InitGame sets the stage colours and
 * builds the first five rings with addList; Update then makes the camera follow the unit down,
 * appends rings ahead of it and hands passed rings to RemovePillar, which scores them and arms
 * attack mode. UnitBlockHit turns each block contact into a clear, an attack, a game over or a
 * combo reset, with rings shared through m_PillarList keyed by height and m_LineDataList keyed by
 * block object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class GameManger : MonoBehaviour
{
    public Camera m_MainCamera = null;
    public Transform m_TransMainCamera = null;
    public Transform m_TransUnitRoot = null;
    private Unit m_PlayUnit = null;
    private Transform m_TransUnit = null;
    public GameObject m_StageBtn;
    public GameObject m_ShopBtn;
    public GameObject m_UnitList;
    public GameObject m_NewUnit;

    public GameObject m_OptionBtn;
    public GameObject m_OptionPopup;
    public GameObject m_OptionPopupIOS;
    public GameObject m_IOSSountBtn;
    public bool m_isRewardAdsPlay = false;

    /// <summary>
    /// The singleton is assigned in Awake, so Instance() returns null to any caller that runs
    /// before this object's Awake.
    /// </summary>
    static GameManger _Instance = null;
    public static GameManger Instance()
    {
        return _Instance;
    }

    /// <summary>
    /// Vertical spacing between rings: ring n stands at y = -LINST_DIST * n, so with 7 ring 3 is at
    /// -21 and the finish ring sits at -7 times m_StageLineCount.
    /// </summary>
    float LINST_DIST = 7.0f;
    /// <summary>
    /// Attack mode is armed once the count of rings passed in a row exceeds this, so with 2 the
    /// third ring does it; it grows by one after each attack hit and falls back to
    /// ATTACK_COUNT_BASE on any ordinary hit.
    /// </summary>
    int ATTACK_COUNT = 2;
    int ATTACK_COUNT_BASE = 2;
    /// <summary>
    /// Upper limit for the camera while the preview drag branch of Update is active.
    /// </summary>
    Vector3 m_baseCam = Vector3.zero;
    Vector3 m_CamAngle = Vector3.zero;
    /// <summary>
    /// When true and a touch is down, Update lets the player scroll the camera instead of following
    /// the unit.
    /// </summary>
    bool m_isPriview = false;
    /// <summary>
    /// Finger height from the previous preview touch event, compared with the current one to get
    /// the drag direction and distance.
    /// </summary>
    float m_touchPosY = 0.0f;
    public AudioListener m_audio = null;

    /// <summary>
    /// Group numbers (1-based) for the current stage, each repeated as often as the level table
    /// lists; GetGroupBlockData draws from the working copy m_MapGroupData without replacement and
    /// refills it from this list once empty.
    /// </summary>
    List<int> m_MapGroupDataBase = new List<int>();
    List<int> m_MapGroupData = new List<int>();
    /// <summary>
    /// Set by an attack hit so the next ring removal in RemovePillar skips the ordinary LineClear
    /// effect.
    /// </summary>
    bool m_isAttackModeClear = false;
    public AudioSource m_deathSount;

    //// Developer ui
    public GameObject m_DeveloperInfo;
    public UILabel m_DeveloperCurStage;
    public GameObject m_DeveloperPage;
    //// Developer ui

    void Awake()
    {
        // Collections are created and the CSV tables read here, before Start and InitGame, which
        // index m_PillarList and m_Mapdata.
        _Instance = this;

        m_PillarList = new Dictionary<float, LineData>();

        m_Mapdata = new List<int[]>();
        m_MapLevelData = new List<int[]>();
        LoadTable();

        m_LoadUnitList.Clear();

        m_ShopBtn.SetActive(true);

        m_OptionBtn.SetActive(true);
        m_IOSSountBtn.SetActive(false);
        m_StageBtn.SetActive(true);

        m_DeveloperInfo.SetActive(false);
        m_DeveloperPage.SetActive(false);
    }

    /// <summary>
    /// Each StageData row becomes a ten-entry ring layout from columns n1 to n10, and each
    /// StageLevel row a count per group; a cell that is not an integer becomes 0. Rows stay in file
    /// order, as addList picks StageData row group*10 plus 0 to 9, so groups 0 to 7 need 80 rows,
    /// and InitGame picks a StageLevel row by stage.
    /// </summary>
    void LoadTable()
    {
        List<Dictionary<string, object>> data = CSVReader.Read("table/StageData");
        for (int i = 0; i < data.Count; i++)
        {
            Dictionary<string, object> d = data[i];

            string szValue = d["index"].ToString();

            int[] arDatad = new int[10];
            szValue = d["n1"].ToString();
            if (!int.TryParse(szValue, out arDatad[0])) arDatad[0] = 0;
            szValue = d["n2"].ToString();
            if (!int.TryParse(szValue, out arDatad[1])) arDatad[1] = 0;
            szValue = d["n3"].ToString();
            if (!int.TryParse(szValue, out arDatad[2])) arDatad[2] = 0;
            szValue = d["n4"].ToString();
            if (!int.TryParse(szValue, out arDatad[3])) arDatad[3] = 0;
            szValue = d["n5"].ToString();
            if (!int.TryParse(szValue, out arDatad[4])) arDatad[4] = 0;
            szValue = d["n6"].ToString();
            if (!int.TryParse(szValue, out arDatad[5])) arDatad[5] = 0;
            szValue = d["n7"].ToString();
            if (!int.TryParse(szValue, out arDatad[6])) arDatad[6] = 0;
            szValue = d["n8"].ToString();
            if (!int.TryParse(szValue, out arDatad[7])) arDatad[7] = 0;
            szValue = d["n9"].ToString();
            if (!int.TryParse(szValue, out arDatad[8])) arDatad[8] = 0;
            szValue = d["n10"].ToString();
            if (!int.TryParse(szValue, out arDatad[9])) arDatad[9] = 0;

            m_Mapdata.Add(arDatad);
        }

        List<Dictionary<string, object>> levelData = CSVReader.Read("table/StageLevel");
        for (int i = 0; i < levelData.Count; i++)
        {
            Dictionary<string, object> d = levelData[i];

            string szValue = d["index"].ToString();

            int[] arlevel = new int[Global.MAP_GROUP_MAX];

            for (int lv = 1; lv <= Global.MAP_GROUP_MAX; lv++)
            {
                string szKey = string.Format("group{0}", lv);
                szValue = d[szKey].ToString();
                // Entry lv - 1 holds the count for group lv, so entry 0 is group1.
                int index = lv - 1;
                if (!int.TryParse(szValue, out arlevel[index])) arlevel[index] = 0;

            }

            m_MapLevelData.Add(arlevel);
        }
    }

    /// <summary>
    /// The saved mute setting is applied before loading begins.
    /// </summary>
    void Start()
    {
        SoundChange();
        StartCoroutine("StartLoading");
    }

    IEnumerator StartLoading()
    {
        // The loading text grows from LOADING. to LOADING... over three steps of 0.3 s.
        OptionScene.Instance().StartLoading(true);

        string strText = "LOADING";
        for (int i = 0; i < 3; i++)
        {
            strText += ".";
            OptionScene.Instance().StartLoadingText(strText);
            yield return new WaitForSeconds(0.3f);
        }

        // 초기로딩설정
        {
            // Every unit prefab in DataManager.g_UnitData is instantiated once and destroyed at
            // once, so each prefab has been loaded before a unit is chosen and no instance stays
            // in the scene.
            foreach (var item in DataManager.g_UnitData)
            {
                STRUCT_UNITDATA data = item.Value;

                GameObject obj = ResourcesManager.Load(string.Format("unit/{0}", data.obj));
                GameObject gameobj = FN.CreateGameObject(null, obj, new Vector3(0.0f, 0.0f, 0.0f), Vector3.zero);
                GameObject.Destroy(gameobj);
            }
        }

        yield return new WaitForSeconds(1.0f);

        bool isLogin = false;

        // The callback only flips a local flag; the loop below polls it once per frame, so the
        // game waits as long as the login takes.
        OptionScene.Instance().AutoLogin(() =>
        {
            isLogin = true;
        });

        while (isLogin == false)
        {
            yield return null;
        }

        OptionScene.Instance().StartLoading(false);

        // The stored counter grows by 1 or 2 per launch, since Random.Range with int bounds
        // excludes the upper one. When the total lands on a multiple of 3 it is reset and
        // ShowAndHideList(true) runs instead of GameStartInit; e.g. 0 to 2 starts the game, then 2
        // to 3 shows the list.
        int playcount = PlayerPrefs.GetInt("GamePlay");
        playcount += UnityEngine.Random.Range(1,3);
        PlayerPrefs.SetInt("GamePlay", playcount);
        if (playcount % 3 == 0)
        {
            PlayerPrefs.SetInt("GamePlay", 0);
            ObmenexGames.Instance().ShowAndHideList(true);
        }
        else
        {
            GameStartInit();
        }
    }

    /// <summary>
    /// Loads the saved unit; every path through SetInitUser ends in ChangeUnit, which already
    /// restarts the game, so the stage clamp below runs after that restart and updates the saved
    /// stage and the stage list.
    /// </summary>
    public void GameStartInit()
    {
        int unitindex = SaveDataManager.m_UnitData.m_SelectUnit;

        STRUCT_UNITDATA data = new STRUCT_UNITDATA();
        DataManager.Inst().GetUnitData(unitindex, ref data);

        SetInitUser(unitindex, data.obj);

        if (Global.MAX_STAGE < Global.Instance.m_SelectStage)
        {
            Global.Instance.m_SelectStage = Global.MAX_STAGE;
            SaveDataManager.Instance().SetStage(Global.Instance.m_SelectStage);
            StageStartManager.Instance().ShowStageitem();
            SaveDataManager.Instance().SaveData();
        }
    }

    /// <summary>
    /// Score that fills the progress bar: lines * stage * ClearReward[2, 0], set by InitGame when
    /// the stage changes.
    /// </summary>
    int m_StateBestScore = 0;

    /// <summary>
    /// Every score change passes through here so stars and bar stay in step with m_GameScore;
    /// AddPoint(0) only refreshes them.
    /// </summary>
    void AddPoint(int point)
    {
        m_GameScore += point;
        SetStar(GetStarCount());
        SetStarPointBar();
    }

    void SetStarPointBar()
    {
        // Fill ratio of score to m_StateBestScore, capped at 1; e.g. with a best score of 600, 300
        // points fill half the bar and 900 fill it fully.
        float y = (float)m_GameScore / m_StateBestScore;
        if (y > 1.0f)
            y = 1.0f;
        m_GamePlayPointBar.value = y;
    }

    /// <summary>
    /// Thresholds scale with lines * stage. Row 2 of ClearReward is tried first, then 1, then 0;
    /// the first row whose factor times that product the score reaches gives the star count in its
    /// second column, else 0. E.g. 20 lines on stage 3 make 60, so a factor of 5 needs 300 points.
    /// </summary>
    int GetStarCount()
    {
        int line = (m_StageLineCount * m_StageNo);
        for (int i = 2; i >= 0; i--)
        {
            if (line * Global.Instance.ClearReward[i, 0] <= m_GameScore)
                return (int)Global.Instance.ClearReward[i, 1];
        }
        return 0;
    }

    /// <summary>
    /// During play (result false) stars at or above count are hidden and scaled to zero, and a star
    /// that becomes due is shown and its tween restarted only if it was hidden, so lit stars do not
    /// replay. On the result screen every star's tween is reset on each call before the first count
    /// stars are shown.
    /// </summary>
    public void SetStar(int count, bool result = false)
    {
        for (int i = 0; i < 3; i++)
        {
            if(result == false)
            {
                if (count <= i)
                {
                    m_tsStarObject[i].gameObject.transform.localScale = Vector3.zero;
                    m_tsStarObject[i].gameObject.SetActive(false);
                }
                else if (i < count)
                {
                    if (!m_tsStarObject[i].gameObject.activeSelf)
                    {
                        m_tsStarObject[i].gameObject.SetActive(true);
                        m_tsStarObject[i].ResetEvent();
                    }
                }
            }
            else
            {
                m_taresultStarObject[i].ResetEvent();
                if (count <= i)
                {
                    m_taresultStarObject[i].gameObject.SetActive(false);
                }
                else if (i < count)
                {
                    if (!m_taresultStarObject[i].gameObject.activeSelf)
                    {
                        m_taresultStarObject[i].gameObject.SetActive(true);
                    }
                }
            }

        }
    }


    // 버튼
    int m_AdsCount = 0;
    public void GameNextStart()
    {
        // Checked before the restart, which moves a cleared stage on to the next one.
        if (Global.Instance.m_SelectStage == Global.MAX_STAGE)
        {
            // Without this InitGame would step the selected stage past MAX_STAGE; the last stage
            // is played again instead.
            Global.Instance.isClearStage = false;
            StageStartManager.Instance().ShowStageitem();
        }
        GameReStart();
    }

    /// <summary>
    /// Counts restarts while ads are enabled; once more than two are counted and an interstitial is
    /// ready, the call shows the ad, zeroes the count and returns without rebuilding anything. E.g.
    /// counts 1, 2 and 3 rebuild, and the fourth call shows the ad.
    /// </summary>
    public void GameReStart()
    {
        if (Global.Instance.NoAds == false &&
            GoogleMobileAd.IsInterstitialReady == true &&
            m_AdsCount > 2)
        {
            GoogleMobileAd.ShowInterstitialAd();
            m_AdsCount = 0;
            return;
        }

        // Every ring is reset and both lookup maps emptied before InitGame builds the stage again
        // from ring 0.
        foreach (KeyValuePair<float, LineData> data in m_PillarList)
        {
            data.Value.ResetLine();
        }
        m_PillarList.Clear();
        m_LineDataList.Clear();

        InitGame();

        if(Global.Instance.NoAds == false)
        {
            m_AdsCount++;
        }
    }

    /// <summary>
    /// Time at which the continue prompt expires; Update hides it then and drives m_RelayColl's
    /// fill from 1 down to 0 over m_RelayTimeCool seconds.
    /// </summary>
    float m_RelayTime = 0f;
    float m_RelayTimeCool = 5f;
    public GameObject m_RelayCheck;
    public UISprite m_RelayColl;
    int m_GameRelayCount = 0;
    /// <summary>
    /// Starts a rewarded video when one is ready and hides the continue prompt in either case;
    /// RelayPlay is the public entry that resumes the run.
    /// </summary>
    public void GameRelay()
    {
        if (GoogleMobileAd.IsRewardedVideoReady == true)
        {            
            AdMobManager.ShowRewardedVideoAd();
        }

        m_RelayCheck.SetActive(false);
    }

    void GameClear()
    {
        // The m_GamePlay guard makes a clear count once even if the finish ring is hit again.
        if (!m_GamePlay) return;

        // DateTime ticks are 100 ns, so dividing by 10,000,000 gives seconds; the long division
        // drops the fraction before the result becomes a float.
        float time = (System.DateTime.Now.Ticks - Global.Instance.StageStartTime) / 10000000L;
        UserLogDataManager.Instance().SaveClearLog(Global.Instance.m_SelectStage, time, m_GameScore);

        m_StageClearLabel.text = string.Format("Level {0} Clear", m_StageNo);

        m_GamePlay = false;
        m_GameClear.SetActive(true);
        SetStar(GetStarCount(), true);

        SaveDataManager.Instance().SaveStageData(m_StageNo, GetStarCount());


        if (m_GameScore > SaveDataManager.m_UnitData.m_MaxScore)
            SaveDataManager.m_UnitData.m_MaxScore = m_GameScore;

        // isClearStage makes the next InitGame advance m_SelectStage by one; the next stage is
        // also unlocked in the save data unless this was MAX_STAGE.
        Global.Instance.isClearStage = true;

        if (Global.Instance.m_SelectStage < Global.MAX_STAGE)
        {
            SaveDataManager.Instance().SetStage(Global.Instance.m_SelectStage + 1);
        }

        SaveDataManager.Instance().SaveData();

        // One analytics event per stage number, e.g. GameClear_4, carrying stage, hit height,
        // score and stars.
        string eventname = string.Format("GameClear_{0}", m_StageNo);
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("stage", m_StageNo);
        param.Add("line", (int)m_BitBlockHeight);
        param.Add("point", m_GameScore);
        param.Add("nstar", GetStarCount());
        Analytics.CustomEvent(eventname, param);

    }

    /// <summary>
    /// Stops play and the unit at once, then shows the game-over panel after 0.4 s.
    /// </summary>
    IEnumerator GameOver()
    {
        UserLogDataManager.Instance().SaveFailLog(Global.Instance.m_SelectStage);

        m_GamePlay = false;

        m_PlayUnit.UnitStop();

        yield return new WaitForSeconds(0.4f);

        // 게임 오버 페이지
        m_GameOver.SetActive(true);
        m_RelayCheck.SetActive(false);

        // Both heights are negative, so the ratio is the share of the fall done: dying at -70 on a
        // stage whose finish ring is at -140 shows 50%. The value is capped at 99 so a failed run
        // never reads 100%.
        int pro = (int)((m_BitBlockHeight / m_LastLine) * 100.0f);
        if (pro >= 100)
        {
            pro = 99;
        }
        m_CompletedLabel.text = string.Format("{0}% COMPLETED", pro);

        // The continue prompt only appears when a rewarded video is ready, with a countdown of
        // m_RelayTimeCool seconds that Update runs down.
        if (GoogleMobileAd.IsRewardedVideoReady == true)
        {
            m_RelayCheck.SetActive(true);
            m_RelayTime = Time.time + m_RelayTimeCool;
        }

        string eventname = string.Format("GameOver_{0}", m_StageNo);
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("stage", m_StageNo);
        param.Add("line", (int)m_BitBlockHeight);
        param.Add("point", m_GameScore);
        param.Add("nstar", GetStarCount());
        Analytics.CustomEvent(eventname, param);
    }


    public UILabel m_CompletedLabel;

    public UILabel m_PlayStage;
    public GameObject m_CurStage;
    public UILabel m_CurStageLabel;
    public Transform m_TransAddPoint;
    public GameObject m_AddPointObj;

    public UILabel m_StageClearLabel;
    /// <summary>
    /// Star icons for play and for the clear screen; SetStar indexes 0 to 2 in each.
    /// </summary>
    public SfxTweenReset[] m_tsStarObject;
    public SfxTweenReset[] m_taresultStarObject;
    public UISlider m_GamePlayPointBar;

    /// <summary>
    /// Three background segments 20 units tall; MoveCylinder keeps one at the camera's snapped
    /// height and one above and below it.
    /// </summary>
    public Transform[] Cylinder;
    public GameObject m_SkyBoxObj;
    public GameObject m_CylinderObj;
    public GameObject m_GameOver;
    public GameObject m_GameClear;

    /// <summary>
    /// Snaps the camera height, less 10, to a multiple of 20 with integer division, which truncates
    /// toward zero. E.g. camera y -45.3 gives floor -46, minus 10 is -56, divided by 20 is -2, so
    /// segments sit at -40, -60 and -20.
    /// </summary>
    private void MoveCylinder()
    {
        // base
        int cy = (int)(Mathf.Floor(m_TransCamera.localPosition.y) - 10.0f);
        cy = cy / 20;
        cy = cy * 20;
        Cylinder[0].localPosition = new Vector3(0.0f, cy, 0.0f);
        Cylinder[1].localPosition = new Vector3(0.0f, cy - 20f, 0.0f);
        Cylinder[2].localPosition = new Vector3(0.0f, cy + 20f, 0.0f);
    }

    /// <summary>
    /// Time scale 0 halts time-based play while the popup is open; CloseOption and
    /// GameLoadDataComplete set it back to 1.
    /// </summary>
    public void OpenOption()
    {
        Time.timeScale = 0f;
        m_OptionPopup.SetActive(true);
        OptionScene.Instance().UpdateButtonText();

        OptionScene.Instance().UpdateAdsButton();
    }
    public void CloseOption()
    {
        // While options are still loading the popup cannot be closed, so play stays paused.
        if (Global.Instance.OptionLoading)
            return;

        m_OptionPopup.SetActive(false);
        Time.timeScale = 1f;
    }

    public void SoundChange()
    {
        // The saved sound flag sets the global listener volume to 1 or 0.
        AudioListener.volume = SaveDataManager.m_UnitData.isSoundOn ? 1 : 0;
    }

    /// <summary>
    /// Closes the popup, unpauses and rebuilds the stage through GameReStart, which may show an
    /// interstitial instead.
    /// </summary>
    public void GameLoadDataComplete()
    {
        m_OptionPopup.SetActive(false);
        Time.timeScale = 1f;
        GameReStart();
    }

    /// <summary>
    /// Stops the current unit before the list opens; Escape in Update restarts the game before
    /// closing the list.
    /// </summary>
    public void GoUnitList()
    {
        StageStartManager.Instance().CloseStageList();
        m_PlayUnit.UnitStop();
        m_NewUnit.SetActive(false);
        m_UnitList.SetActive(true);

    }
    public void CloseUnitList()
    {       
        m_NewUnit.SetActive(false);       
        m_UnitList.SetActive(false);
    }

    public void GoNewUnitScene()
    {
        m_NewUnit.SetActive(true);
        m_UnitList.SetActive(false);
    }

    /// <summary>
    /// One Unit instance per unit index, created on first use and from then on only shown or
    /// hidden.
    /// </summary>
    Dictionary<int, Unit> m_LoadUnitList = new Dictionary<int, Unit>();
    /// <summary>
    /// A cached unit is reused through ChangeUnit; otherwise its prefab unit/{obj} is loaded and
    /// instantiated. If that prefab is missing the selection falls back to unit 1, taken from the
    /// cache or loaded from its own data. Each cached unit other than the chosen index is then
    /// hidden.
    /// </summary>
    public void SetInitUser(int unitidx, string unitObj)
    {
        string szDir = "unit/{0}";

        GameObject unitObject = null;
        if(m_LoadUnitList.ContainsKey(unitidx) == true)
        {
            ChangeUnit(unitidx);
        }
        else
        {
            unitObject = ResourcesManager.Load(string.Format(szDir, unitObj));
            if (unitObject == null)
            {
                SaveDataManager.m_UnitData.m_SelectUnit = 1;

                int selectunit = 1;
                unitidx = 1;
                if (m_LoadUnitList.ContainsKey(selectunit) == true)
                {
                    ChangeUnit(unitidx);
                }
                else
                {
                    STRUCT_UNITDATA data = new STRUCT_UNITDATA();
                    DataManager.Inst().GetUnitData(selectunit, ref data);

                    unitObject = ResourcesManager.Load(string.Format(szDir, data.obj));
                    SetLoadUnit(unitidx, unitObject);
                }
            }
            else
            {
                SetLoadUnit(unitidx, unitObject);
            }
        }

        foreach (KeyValuePair<int, Unit> item in m_LoadUnitList)
        {
            if (item.Key != unitidx)
            {
                item.Value.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Instantiates the prefab under m_TransUnitRoot and caches its Unit; callers check the cache
    /// first because Dictionary.Add throws on a repeated index.
    /// </summary>
    void SetLoadUnit(int unitidx, GameObject obj)
    {
        GameObject gameobj = FN.CreateGameObject(null, obj, Vector3.zero, Vector3.zero);
        Unit unit = gameobj.GetComponent<Unit>();
        unit.m_Trans.SetParent(m_TransUnitRoot);
        m_LoadUnitList.Add(unitidx, unit);

        ChangeUnit(unitidx);
    }

    /// <summary>
    /// Saves the choice, points m_PlayUnit and m_TransUnit (which Update follows) at this unit,
    /// hides the rest and copies its hit and death effect names into Global, then restarts, so a
    /// unit change rebuilds the stage unless GameReStart shows an ad instead.
    /// </summary>
    void ChangeUnit(int unitidx)
    {
        SaveDataManager.m_UnitData.m_SelectUnit = unitidx;
        SaveDataManager.Instance().SaveData();

        m_PlayUnit = m_LoadUnitList[unitidx];
        m_PlayUnit.gameObject.SetActive(true);

        m_TransUnit = m_PlayUnit.m_Trans;
        foreach (KeyValuePair<int, Unit> item in m_LoadUnitList)
        {
            if (item.Key != unitidx)
            {
                item.Value.gameObject.SetActive(false);
            }
        }

        STRUCT_UNITDATA data = new STRUCT_UNITDATA();
        DataManager.Inst().GetUnitData(unitidx, ref data);

        Global.Instance.UnitHitObjName = data.hitObj;
        Global.Instance.UnitDeathObjName = data.deathObj;

        m_PlayUnit.SetTimeScale(2.0f);
        GameReStart();
    }

    /// <summary>
    /// m_isRewardAdsPlay is raised before the video starts and only when one is ready; nothing here
    /// lowers it.
    /// </summary>
    public void ShowRewardMovie()
    {
        if (GoogleMobileAd.IsRewardedVideoReady == true)
        {
            m_isRewardAdsPlay = true;
            AdMobManager.ShowRewardedVideoAd();
        }
    }

    /// <summary>
    /// Shows both developer panels; CloseDeveloper hides only the page, leaving the info panel
    /// visible.
    /// </summary>
    void ShowDeveloper()
    {
        m_DeveloperInfo.SetActive(true);
        m_DeveloperPage.SetActive(true);
        DeveloperPage.Instance().OpenPage();
    }
    public void CloseDeveloper()
    {
        m_DeveloperPage.SetActive(false);
    }

    /// <summary>
    /// Stores the stage through SaveDataManager and rebuilds; the rebuild is skipped if GameReStart
    /// shows an ad.
    /// </summary>
    public void ChangeStage(int stage)
    {
        SaveDataManager.Instance().SetStage(stage);
        GameReStart();
    }

    /// <summary>
    /// E.g. m_RemovePosY -21 gives 3, since ring 3 at -21 is not yet passed (RemovePillar only
    /// removes rings strictly above), while -22 gives ceil(3.14) = 4. The index is also mirrored to
    /// the developer label.
    /// </summary>
    void SetCurLine()
    {
        // The first ring not yet passed: ring n stands at -LINST_DIST * n and is passed once the
        // unit is below it.
        Global.Instance.CurStepIndex = (int)Mathf.Ceil(-m_RemovePosY / LINST_DIST);
        m_DeveloperCurStage.text = Global.Instance.CurStepIndex.ToString();
    }

    /// <summary>
    /// Rebuilds ring number line: drops its blocks from m_LineDataList, resets and removes the
    /// ring, forgets its saved layout and sets ResetLineIdx so addList records it under line
    /// without advancing m_LineCount or m_AddListPosY. Ring 0 comes back as a start ring. If no
    /// ring stands at that height nothing happens, and group only applies when the stage has a
    /// group pool.
    /// </summary>
    public void ResetLine(int line, int group)
    {
        float zline = -LINST_DIST * line;
        if (m_PillarList.ContainsKey(zline))
        {
            // The map is keyed by the ring's blocks, its children.
            for (int i = 0; i < m_PillarList[zline].transform.childCount; i++)
                m_LineDataList.Remove(m_PillarList[zline].transform.GetChild(i).gameObject);

            m_PillarList[zline].ResetLine();
            m_PillarList.Remove(zline);

            if (LoadMapData.Instance().m_SaveBlockMap.ContainsKey(line))
                LoadMapData.Instance().m_SaveBlockMap.Remove(line);

            Global.Instance.ResetLineIdx = line;

            bool init = line == 0;
            addList(init, zline, group);

        }
    }

    /// <summary>
    /// Escape only works before the first tap or drag and closes the topmost open panel in this
    /// order: stage list, options, new unit scene (by building the next unit), unit list
    /// (restarting first).
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && m_GameReady)
        { 
            if (StageStartManager.Instance().m_StageItemPage.activeSelf == true)
                StageStartManager.Instance().CloseStageList();
            else if(m_OptionPopup.activeSelf == true)
            {
                CloseOption();
            }
            else if (m_NewUnit.activeSelf == true)
            {
                NewUnitScene.Inst().BuildNextUnit();
            }
            else if (m_UnitList.activeSelf == true)
            {
                GameReStart();
                CloseUnitList();
            }
        }

        // Preview mode: a vertical drag scrolls the camera by 1 unit per 20 pixels; moving the
        // finger down raises it, but not above m_baseCam.y, and moving it up lowers it, but not
        // once it is below the finish ring, adding rings ahead as in play.
        if (Input.touchCount > 0 && m_isPriview == true)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                m_touchPosY = Input.GetTouch(0).position.y;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                float currentY = Input.GetTouch(0).position.y;
                if (m_touchPosY == currentY)
                    return;

                Vector3 pos = m_TransCamera.localPosition;
                if (currentY < m_touchPosY)
                {
                    if (m_baseCam.y <= m_TransCamera.localPosition.y)
                        return;
                }
                else if (currentY > m_touchPosY)
                {
                    //  최고점보다 위로는 이동 불가
                    if (m_LastLine > pos.y)
                        return;

                    float add = pos.y - m_AddListPosY;
                    if (add < (LINST_DIST * 14))
                    {
                        addList(false, (m_AddListPosY - LINST_DIST));
                    }
                }

                // If the camera is already above m_baseCam.y the new height is pulled back to it.
                float height = pos.y + ((m_touchPosY - currentY) / 20.0f);
                if (m_baseCam.y < pos.y)
                {
                    height = m_baseCam.y;
                }

                m_TransCamera.localPosition = new Vector3(pos.x, height, pos.z);
                MoveCylinder();

                m_touchPosY = currentY;
            }
        }
        else
        {
            // Fill goes from 1 to 0 over m_RelayTimeCool seconds and the prompt hides once the
            // time runs out.
            if (m_RelayCheck.activeSelf == true)
            {
                float time = m_RelayTime - Time.time;
                if (time < 0)
                {
                    m_RelayCheck.SetActive(false);
                }
                m_RelayColl.fillAmount = time / m_RelayTimeCool;
            }

            // Nothing is followed until ChangeUnit has set m_TransUnit.
            if (m_TransUnit == null)
                return;

            // The camera only moves down, following the unit whenever it drops below the camera's
            // height.
            if (m_TransUnit.localPosition.y < m_TransCamera.localPosition.y)
            {
                Vector3 pos = m_TransCamera.localPosition;
                pos.y = m_TransUnit.localPosition.y;
                m_TransCamera.localPosition = pos;

                // While the unit is within 14 ring spacings (98 units) of the lowest ring built,
                // one ring per frame is appended 7 below it. Past the finish ring addList builds
                // nothing, so m_AddListPosY stops moving.
                float add = m_TransUnit.localPosition.y - m_AddListPosY;
                if (add < (LINST_DIST * 14))
                {
                    addList(false, (m_AddListPosY - LINST_DIST));
                }

                MoveCylinder();

                // Rings above the camera's new height are removed and scored.
                RemovePillar(pos.y);

                // Share of a span covered since the last block hit: ATTACK_COUNT rings plus 2 *
                // ATTACK_COUNT, 18 with the base of 2. A 9-unit fall gives 0.5, clamped to 0..1,
                // and the hue drops from 0.5 to 0.25.
                float zero = (ATTACK_COUNT * (LINST_DIST)) + (ATTACK_COUNT / 0.5f);
                float current = m_BitBlockHeight - pos.y;
                zero = current / zero;

                if (zero < 0.0f) zero = 0.0f;
                if (zero > 1.0f) zero = 1.0f;

                float backH = 0.5f - (zero / 2.0f);
                Vector3 rgb = FN.HSLToRGB(new Vector3(backH, 0.7450980f, 0.6f));
            }
        }
    }

    int m_GameoverCount = 0;
    float m_GameStartTime = 0.0f;
    /// <summary>
    /// Ready message shown by InitGame and hidden by the first tap or drag.
    /// </summary>
    public GameObject m_MsgGameReady;
    public GameObject m_GamePlayScene;

    /// <summary>
    /// Ignored when not playing; the first tap after InitGame leaves the ready state, records the
    /// start time and swaps the ready message and menu buttons for the play scene.
    /// </summary>
    void OnClick()
    {
        if (!m_GamePlay)
            return;

        if (m_GameReady)
        {
            m_GameReady = false;
            m_GameStartTime = Time.time;

            m_MsgGameReady.SetActive(false);
            m_GamePlayScene.SetActive(true);

            m_CurStage.SetActive(false);

            m_StageBtn.SetActive(false);

            m_OptionBtn.SetActive(false);
            m_IOSSountBtn.SetActive(false);
            m_ShopBtn.SetActive(false);
        }
    }

    /// <summary>
    /// A drag also leaves the ready state, as a tap does, and turns the pillar.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (!m_GamePlay) return;

        if (m_GameReady)
        {
            m_GameReady = false;
            m_GameStartTime = Time.time;

            m_MsgGameReady.SetActive(false);
            m_GamePlayScene.SetActive(true);

            m_CurStage.SetActive(false);

            m_StageBtn.SetActive(false);

            m_IOSSountBtn.SetActive(false);
            m_OptionBtn.SetActive(false);
            m_ShopBtn.SetActive(false);
        }

        // A drag across the full screen width turns the pillar 360°; e.g. 108 pixels on a
        // 1080-pixel screen turn it 36°, one block slot, and dragging right gives a negative
        // angle.
        float dir = (delta.x / Screen.width) * 360.0f;
        m_TransPillar.localEulerAngles += new Vector3(0.0f, -dir, 0.0f);
    }

    /// <summary>
    /// Continues after game over from where the unit stopped: restarts the unit, clears every ring
    /// and builds four new ones from the nearest ring height.
    /// </summary>
    public void RelayPlay()
    {
        m_PlayUnit.ReStart(m_ColorUnit, m_ColorAttack);
        m_GamePlay = true;
        m_GameOver.SetActive(false);

        foreach (KeyValuePair<float, LineData> data in m_PillarList)
        {
            data.Value.ResetLine();
        }
        m_PillarList.Clear();
        m_LineDataList.Clear();

        // Floor, then integer division by 7 truncating toward zero; for a negative y this is the
        // ring height at or above the unit. E.g. y -45.3 gives -46, then -6, so rings are built at
        // -42 (as a start ring), -49, -56 and -63, skipping any below the finish ring.
        int p = (int)Mathf.Floor(m_TransUnit.localPosition.y);
        p = p / (int)LINST_DIST;
        float pp = p * LINST_DIST;
        addList(true, pp);
        addList(false, (pp - LINST_DIST));
        addList(false, (pp - (LINST_DIST * 2)));
        addList(false, (pp - (LINST_DIST * 3)));
        m_TransPillar.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Rings in the current stage, from Global.GetStageMaxLine; the finish ring is ring number
    /// m_StageLineCount.
    /// </summary>
    public int m_StageLineCount = 5;

    /// <summary>
    /// Stage whose data is loaded; -1 makes the first InitGame load one.
    /// </summary>
    int m_StageNo = -1;
    /// <summary>
    /// Needs a loaded unit, as it restarts m_PlayUnit and moves m_TransUnit. Stage data, best
    /// score, group pool and colours are rebuilt only when the selected stage differs from
    /// m_StageNo; everything from m_GameReady on resets on each call.
    /// </summary>
    public void InitGame()
    {
        Global.Instance.StageStartTime = System.DateTime.Now.Ticks;

        // A clear recorded by GameClear moves the selection to the next stage here.
        if (Global.Instance.isClearStage == true)
        {
            Global.Instance.m_SelectStage++;
            Global.Instance.isClearStage = false;
        }

        if (m_StageNo != Global.Instance.m_SelectStage)
        {
            // Stage data
            LoadMapData.Instance().LoadMap(Global.Instance.m_SelectStage);
            m_StageNo = Global.Instance.m_SelectStage;
            m_PlayStage.text = m_StageNo.ToString();
            m_StageLineCount = Global.Instance.GetStageMaxLine(m_StageNo);
            m_StateBestScore = (int)(m_StageLineCount * m_StageNo * Global.Instance.ClearReward[2, 0]);
            m_MapGroupDataBase.Clear();
            m_MapGroupData.Clear();
            if (m_StageNo <= Global.MAX_STAGE)
            {
                // Five stages per level row: stages 1 to 5 use row 0 and 6 to 10 row 1, since a
                // multiple of 5 subtracts one (5/5 - 1 = 0, 10/5 - 1 = 1).
                int sel = (m_StageNo / 5) + ((m_StageNo % 5) == 0 ? -1 : 0);
                // Group i + 1 is added as many times as the row lists; e.g. counts 2, 0, 1 give
                // the pool {1, 1, 3}. Above MAX_STAGE the pool stays empty and addList draws
                // groups by fixed weights.
                for (int i = 0; i < Global.MAP_GROUP_MAX; i++)
                {
                    int count = m_MapLevelData[sel][i];

                    if (count != 0)
                    {
                        for (int j = 0; j < count; j++)
                        {
                            m_MapGroupDataBase.Add(i + 1);
                        }
                    }
                }
            }

            float hue = 0f;
            Vector3 rgb = Vector3.zero;

            // 라인 색상 설정
            hue = (UnityEngine.Random.Range(0, 360) / 360.0f);
            // Mine colour: random hue at saturation 0.6 and lightness 0.4, with a less saturated
            // inner shade.
            float fangle = UnityEngine.Random.Range(0.6f, 0.6f);
            rgb = FN.HSLToRGB(new Vector3(hue, fangle, 0.4f));
            m_ColorMine = new Color(rgb.x, rgb.y, rgb.z);
            rgb = FN.HSLToRGB(new Vector3(hue, fangle - 0.2f, 0.4f));
            m_ColorInMine = new Color(rgb.x, rgb.y, rgb.z);

            // 공격모드로 팔때 라인 색상 설정
            hue = 0.05f;
            // The attack colour stays near hue 0, with random saturation between 0.35 and 0.4.
            fangle = UnityEngine.Random.Range(0.35f, 0.4f);
            hue = UnityEngine.Random.Range(0.05f, 0.15f);
            if (hue > 1.0f)
                hue = hue - 1.0f;
            rgb = FN.HSLToRGB(new Vector3(UnityEngine.Random.Range(0.0f, 0.02f), fangle, 0.5f));
            m_ColorAttack = new Color(rgb.x, rgb.y, rgb.z);

            // 배경 색
            fangle = UnityEngine.Random.Range(0.3f, 0.4f);
            // Block colours share one random hue at low saturation, the inner shade a little
            // stronger; the finish colours below shift that hue by 0.05 to 0.1, wrapping past 1.
            hue = (UnityEngine.Random.Range(0, 360) / 360.0f);
            if (hue > 1.0f)
                hue = hue - 1.0f;
            rgb = FN.HSLToRGB(new Vector3(hue, 0.1f, 0.45f));
            m_ColorBlock = new Color(rgb.x, rgb.y, rgb.z);
            rgb = FN.HSLToRGB(new Vector3(hue, 0.2f, 0.45f));
            m_ColorInBlock = new Color(rgb.x, rgb.y, rgb.z);

            // 유닛 색
            m_ColorUnit = new Color(230.0f / 255.0f, 190.0f / 255.0f, 161.0f / 255.0f);

            // 결승점 색
            fangle = UnityEngine.Random.Range(0.35f, 0.45f);
            hue = hue + UnityEngine.Random.Range(0.05f, 0.1f);
            if (hue > 1.0f)
                hue = hue - 1.0f;
            rgb = FN.HSLToRGB(new Vector3(hue, fangle, 0.5f));
            m_ColorClear = new Color(rgb.x, rgb.y, rgb.z);
            rgb = FN.HSLToRGB(new Vector3(hue, 0.1f, 0.5f));
            m_ColorInClear = new Color(rgb.x, rgb.y, rgb.z);

            // 실린더 배경
            rgb = FN.HSLToRGB(new Vector3(UnityEngine.Random.Range(0.0f, 0.99f), 0.15f, 0.5f));
            Color backcolor = new Color(rgb.x, rgb.y, rgb.z);
            rgb = FN.HSLToRGB(new Vector3(UnityEngine.Random.Range(0.0f, 0.99f), 0.15f, 0.5f));
            backcolor = new Color(rgb.x, rgb.y, rgb.z);

            // sharedMaterials are the material assets themselves, so the colour reaches every
            // object that uses them, not only the cylinder.
            MeshRenderer[] renders = m_CylinderObj.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renders.Length; i++)
            {
                Material[] mats = new Material[renders[i].sharedMaterials.Length];
                for (int m = 0; m < renders[i].sharedMaterials.Length; m++)
                {
                    renders[i].sharedMaterials[m].SetColor("_Color", backcolor);
                }
            }
        }

        m_GameReady = true;
        m_GameStartTime = 0.0f;

        m_MsgGameReady.SetActive(true);
        m_GamePlayScene.SetActive(false);

        m_TransMainCamera.localPosition = new Vector3(0.0f, 6.5f, 19f);
        m_MainCamera.fieldOfView = 60f;

        m_ShopBtn.SetActive(true);

        m_StageBtn.SetActive(true);
        m_OptionBtn.SetActive(true);
        m_IOSSountBtn.SetActive(false);

        m_GameRelayCount = 0;
        
        m_CurStage.SetActive(true);
        // The format adds thousands separators, e.g. STAGE 1,234.
        m_CurStageLabel.text = string.Format("STAGE {0:#,##0}", Global.Instance.m_SelectStage);

        m_LineDataList.Clear();
        m_PlayUnit.ReStart(m_ColorUnit, m_ColorAttack);

        Cylinder[0].localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        Cylinder[1].localPosition = new Vector3(0.0f, -20f, 0.0f);
        Cylinder[2].localPosition = new Vector3(0.0f, 20f, 0.0f);

        m_RemoveLineCount = 0;
        m_ArrivalListPosY = 0.0f;
        m_AddListPosY = 0.0f;
        m_RemovePosY = 0.0f;
        SetCurLine();

        // Finish ring height; e.g. 20 lines put it at -140.
        m_LastLine = -LINST_DIST * m_StageLineCount;

        ATTACK_COUNT = ATTACK_COUNT_BASE;

        // m_LineCount must be 0 before the first ring so ring indices match the hand-made map keys
        // in addList; ring 0 is a start ring, with four below it.
        m_LineCount = 0;
        addList(true, 0.0f);
        addList(false, -LINST_DIST);
        addList(false, (-LINST_DIST * 2));
        addList(false, (-LINST_DIST * 3));
        addList(false, (-LINST_DIST * 4));

        m_GamePlay = true;

        // The unit starts 2.5 above ring 0.
        m_TransUnit.localPosition = new Vector3(0.0f, 2.5f, 4.0f);
        m_TransCamera.localPosition = new Vector3(0.0f, -0.9960773f, 0.0f);

        Time.timeScale = 1f;
        m_GameOver.SetActive(false);
        m_GameClear.SetActive(false);
        m_TransPillar.localEulerAngles = Vector3.zero;

        m_PlayUnit.m_rigidbody.velocity = Vector3.zero;

        m_GameScore = 0;
        // Zero points only refreshes stars and bar for the new stage.
        AddPoint(0);
    }

    /// <summary>
    /// Exactly one of the two buttons ends up active: the sound button when ads are off, the option
    /// button otherwise.
    /// </summary>
    public void UpdateIOSOptionButton()
    {
        m_IOSSountBtn.SetActive(false);
        m_OptionBtn.SetActive(false);

        if (Global.Instance.NoAds == true)
        {
            m_IOSSountBtn.SetActive(true);
        }
        else
        {
            m_OptionBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Ring colours chosen per stage in InitGame; each In colour is passed with its outer colour to
    /// LineData.AddMat.
    /// </summary>
    Color m_ColorMine;
    Color m_ColorInMine;
    Color m_ColorAttack;
    Color m_ColorBlock;
    Color m_ColorInBlock;
    Color m_ColorUnit;
    Color m_ColorClear;
    Color m_ColorInClear;

    int m_GameScore = 0;
    
    /// <summary>
    /// Truncated height of the latest block hit, used for the progress percentage and analytics.
    /// </summary>
    float m_BitBlockHeight;
    /// <summary>
    /// Lowest truncated height seen by RemovePillar; it only decreases until InitGame sets it back
    /// to 0.
    /// </summary>
    float m_RemovePosY = 0.0f;
    /// <summary>
    /// Removes every ring strictly above the truncated height posy, and only when posy is a new
    /// low. Each removed ring adds to the run counter and scores counter * stage, so on stage 2
    /// three rings in a row give 2, 4 and 6 points. Once the counter passes ATTACK_COUNT the unit
    /// enters attack mode.
    /// </summary>
    void RemovePillar(float posy)
    {
        posy = (int)posy;

        if (posy >= m_RemovePosY)
            return;

        m_RemovePosY = posy;

        List<float> removelist = new List<float>();
        foreach (KeyValuePair<float, LineData> data in m_PillarList)
        {
            if (posy < data.Key)
            {
                removelist.Add(data.Key);
            }
        }

        bool effect = false;
        for (int i = 0; i < removelist.Count; i++)
        {
            LineData linedata = m_PillarList[removelist[i]];
            linedata.RemoveEvent();
            m_PillarList.Remove(removelist[i]);
            m_RemoveLineCount++;
            effect = true;
            AddPoint(m_RemoveLineCount * m_StageNo);
            SetCurLine();
        }

        if (m_RemoveLineCount > ATTACK_COUNT)
        {
            m_PlayUnit.AttackMode(true);
        }

        // 기본공격 성공할때
        if (effect)
        {
            // An ordinary clear spawns the LineClear effect at posy; after an attack hit the flag
            // suppresses it once.
            if (m_isAttackModeClear == false)
            {
                // 기본공격 성공효과
                GameObject lineclaer = ResourcesManager.Load("LineClear");
                GameObject obj = FN.CreateGameObject(null, lineclaer, new Vector3(0.0f, posy, 0f), Vector3.zero);
            }

            m_isAttackModeClear = false;
        }
    }

    void DownEffect()
    {
    }

    /// <summary>
    /// Rings passed since the last block hit; every hit resets it.
    /// </summary>
    int m_RemoveLineCount = 0;
    float m_ArrivalListPosY = 0.0f;
    /// <summary>
    /// Keeps the lowest truncated height reported; higher values are ignored.
    /// </summary>
    public void LineArrival(float posy)
    {
        posy = (int)posy;
        if (posy >= m_ArrivalListPosY)
            return;

        m_ArrivalListPosY = posy;
    }

    /// <summary>
    /// A block named finish clears the stage. Otherwise the ring is found by height when the
    /// truncated y equals a ring key, or else through the block's parent in m_LineDataList.
    /// </summary>
    public void UnitBlockHit(GameObject blockobj, Vector3 pos)
    {
        float line = (int)pos.y;
        m_BitBlockHeight = line;

        if (blockobj.name.Equals("finish"))
        {
            GameClear();
            return;
        }

        LineData linedata = null;

        if (m_PillarList.ContainsKey(line))
        {
            linedata = m_PillarList[line];
        }
        else
        {
            // The hit object's parent matches a block instance registered by addList when the hit
            // object is its direct child.
            var linePillar = blockobj.transform.parent.gameObject;
            if(m_LineDataList.ContainsKey(linePillar))
            {
                linedata = m_LineDataList[linePillar];
            }
        }

        if (linedata != null)
        {
            linedata.AddUnitHitSfx(pos, blockobj, m_ColorUnit);

            // 공격모드일때 효과
            if (m_RemoveLineCount > ATTACK_COUNT)
            {
                // In attack mode the ring takes the attack and scores counter * stage, the counter
                // resets and ATTACK_COUNT rises by one, so the next attack needs one more ring;
                // returning skips the mine check.
                m_isAttackModeClear = true;

                // 부스터모드 성공효과
                GameObject attackclaer = ResourcesManager.Load("AttackClear");
                GameObject obj = FN.CreateGameObject(null, attackclaer, new Vector3(0.0f, pos.y, 0f), Vector3.zero);

                linedata.AttackEvent(m_ColorAttack);

                AddPoint(m_RemoveLineCount * m_StageNo);

                m_RemoveLineCount = 0;
                ATTACK_COUNT++;
                m_PlayUnit.AttackMode(false);

                return;
            }
        }

        // 게임오버 - 지뢰는 파괴가 안되니 무조건 게임오버
        if (blockobj.name.Equals("mine"))
        {
            // Outside attack mode, hitting a mine ends the run.
            m_deathSount.Play();
            if (linedata != null)
                linedata.DeathSfx(pos, blockobj);
            StartCoroutine(GameOver());
        }

        // 한줄씩 갈때
        ATTACK_COUNT = ATTACK_COUNT_BASE;
        // Any hit that is not an attack clears the run and returns the attack threshold to its
        // base.
        m_RemoveLineCount = 0;
    }

    /// <summary>
    /// Draws a random entry without replacement from m_MapGroupData, refilled from
    /// m_MapGroupDataBase when empty, and returns it 0-based; e.g. pool {1, 1, 3} yields 0, 0 and 2
    /// in some order before refilling. Needs a non-empty base pool, which addList checks.
    /// </summary>
    int GetGroupBlockData()
    {
        int[] baseblock = new int[10] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };

        if (m_MapGroupData.Count == 0)
        {
            m_MapGroupData = new List<int>(m_MapGroupDataBase);
        }

        int randIndex = UnityEngine.Random.Range(0, m_MapGroupData.Count);
        int retIdx = m_MapGroupData[randIndex] - 1;
        m_MapGroupData.RemoveAt(randIndex);

        return retIdx;
    }

    /// <summary>
    /// Index of the next ring to build in this stage.
    /// </summary>
    int m_LineCount = 0;
    /// <summary>
    /// Height of the lowest ring appended during play; Update appends below it.
    /// </summary>
    float m_AddListPosY = 0.0f;
    public bool m_GamePlay = false;

    /// <summary>
    /// Height of the finish ring; addList builds nothing below it.
    /// </summary>
    float m_LastLine = 0;

    List<int[]> m_Mapdata;
    List<int[]> m_MapLevelData;
    /// <summary>
    /// StageData row chosen by the latest addList call.
    /// </summary>
    int m_MapDataSelct;
    
    /// <summary>
    /// Rings keyed by height: 0, -7, -14 and so on.
    /// </summary>
    public Dictionary<float, LineData> m_PillarList;
    /// <summary>
    /// Each block instance mapped to its ring, for contacts whose height is not a ring key.
    /// </summary>
    public Dictionary<GameObject, LineData> m_LineDataList = new Dictionary<GameObject, LineData>();


    /// <summary>
    /// Parent of all rings; drags rotate it about Y.
    /// </summary>
    public Transform m_TransPillar;
    public Transform m_TransCamera;
    
    /// <summary>
    /// True from InitGame until the first tap or drag.
    /// </summary>
    bool m_GameReady = true;


    /// <summary>
    /// Builds one ring at height LinePos; heights below the finish ring are ignored.
    /// </summary>
    void addList(bool init, float LinePos, int group = -1)
    {
        if (m_LastLine > LinePos)
            return;

        int[] data = new int[10] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };

        int basegroup = 0;
        int pro = ((m_LineCount * 100) / m_StageLineCount);
        m_MapDataSelct = 0;

        // Without a group pool the group is drawn by weight: 5% each for 0 and 1, 10% for 2, 20%
        // for 3 and 15% each for 4 to 7.
        if (m_MapGroupDataBase.Count == 0)
        {
            int percent = UnityEngine.Random.RandomRange(0, 100);
            if (percent < 5)
                basegroup = 0;
            else if (percent < 10)
                basegroup = 1;
            else if (percent < 20)
                basegroup = 2;
            else if (percent < 40)
                basegroup = 3;
            else if (percent < 55)
                basegroup = 4;
            else if (percent < 70)
                basegroup = 5;
            else if (percent < 85)
                basegroup = 6;
            else
                basegroup = 7;
        }
        else
        {
            // A caller's group, as ResetLine passes, replaces the draw; it is only read when a
            // pool exists.
            if (group < 0)
            {
                basegroup = GetGroupBlockData();
            }
            else
            {
                basegroup = group;
            }
        }

        // Group g picks a random StageData row from g*10 to g*10+9, as RandomRange excludes its
        // upper bound; any other group keeps row 0.
        if (basegroup == 0)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(0, 10);
        }
        else if (basegroup == 1)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(10, 20);
        }
        else if (basegroup == 2)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(20, 30);
        }
        else if (basegroup == 3)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(30, 40);
        }
        else if (basegroup == 4)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(40, 50);
        }
        else if (basegroup == 5)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(50, 60);
        }
        else if (basegroup == 6)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(60, 70);
        }
        else if (basegroup == 7)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(70, 80);
        }

        int offset = 0;

        // A start ring keeps slot 0 solid and opens only slots the table row sets to 0, using
        // block 1 everywhere else.
        if (init == true)
        {
            data[0] = 1;
            for (int i = 1; i < 10; i++)
            {
                if (m_Mapdata[m_MapDataSelct][i] == 0)
                    data[i] = 0;
            }
        }
        else if(m_LastLine == LinePos)
        {
            // The finish ring fills all ten slots with block 100.
            for (int i = 0; i < 10; i++)
            {
                data[i] = 100;
            }
        }
        else
        {
            // Other rings copy the row rotated by m_LineCount % 7: slot i takes column (i +
            // offset) % 10, so ring 9 has offset 2 and its slot 0 takes column 2.
            offset = m_LineCount % 7;

            for (int i = 0; i < 10; i++)
            {
                int idx = (i + offset) % 10;
                data[i] = m_Mapdata[m_MapDataSelct][idx];
            }
        }

        GameObject obj = FN.CreateGameObject(m_TransPillar, ResourcesManager.Load("LineData"), new Vector3(0.0f, LinePos, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
        Transform trans = obj.transform;

        LineData linedata = obj.GetComponent<LineData>();
        linedata.Init();

        // A ring already stored at this height is dropped from the map before the new one is
        // added.
        if (m_PillarList.ContainsKey(LinePos))
        {
            m_PillarList.Remove(LinePos);
        }
        m_PillarList.Add(LinePos, linedata);

        Color c = Color.white;
        Color cc = Color.white;

        // A hand-made ring from the stage map overrides the random layout. On the last line it is
        // only used if it is itself a finish ring (first block 100). A reset keeps its own ring, as
        // ResetLine has removed the line from the working copy.
        if (Global.Instance.ResetLineIdx < 0 && LoadMapData.Instance().m_BlockMap.ContainsKey(m_LineCount))
        {
            if(m_StageLineCount != m_LineCount || (m_StageLineCount == m_LineCount && LoadMapData.Instance().m_BlockMap[m_LineCount].nBlock[0] == 100))
                data = LoadMapData.Instance().m_BlockMap[m_LineCount].nBlock;
        }
        // In map save mode the ring is recorded under its line, as the map editor does.
        LoadMapData.Instance().SaveMapData(Global.Instance.ResetLineIdx >= 0 ? Global.Instance.ResetLineIdx : m_LineCount, data);

        // Ten slots 36° apart go round the ring; a 0 leaves a gap and a value with no
        // Block_{value} prefab is skipped.
        for (int i = 0; i < 10; i++)
        {
            GameObject gameobj = null;

            int idx = data[i];
            if (idx == 0)
                continue;

            GameObject BlockObj = ResourcesManager.Load(string.Format("Block_{0}", idx));
            if (BlockObj == null)
                continue;

            idx = idx % 10;

            gameobj = FN.CreateGameObject(trans, BlockObj, Vector3.zero, new Vector3(0, i*36f, 0.0f));
            if (gameobj == null)
                continue;

            if (m_LineDataList.ContainsKey(gameobj))
            {
                m_LineDataList[gameobj] = linedata;
            }
            else
            {
                m_LineDataList.Add(gameobj, linedata);
            }

            // The colour pair is chosen per renderer by its name: mine, finish, or plain block.
            MeshRenderer[] renders = gameobj.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer render in renders)
            {
                if (render.name.Equals("mine"))
                {
                    c = m_ColorMine;
                    cc = m_ColorInMine;
                }

                else if (render.name.Equals("finish"))
                {
                    c = m_ColorClear;
                    cc = m_ColorInClear;
                }
                else
                {
                    c = m_ColorBlock;
                    cc = m_ColorInBlock;
                }

                Material[] mats = new Material[render.sharedMaterials.Length];
                for (int m = 0; m < render.sharedMaterials.Length; m++)
                {
                    // Each material is copied, so colour changes made through the ring do not
                    // reach the shared asset.
                    mats[m] = new Material(render.sharedMaterials[m]);
                    linedata.AddMat(mats[m], c, cc);
                }
                render.materials = mats;
            }
        }

        // Only regular builds advance the ring index and lowest height; ResetLineIdx is cleared
        // either way, so a reset affects a single call.
        if (Global.Instance.ResetLineIdx < 0)
        {
            m_LineCount++;
            m_AddListPosY = LinePos;
        }
        Global.Instance.ResetLineIdx = -1;
    }
}
