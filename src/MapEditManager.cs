/*
 * Builds and edits a stage map laid out as rings of ten blocks stacked down a pillar, one ring per
 * line, spaced LINST_DIST apart. Init reads the StageData pattern table and the StageLevel group
 * table and fetches LoadMapData. Load then tears down the scene, builds every line through addList
 * and reports lines that look blank. addList takes a line's blocks from m_Loadmap.m_SaveBlockMap
 * when present; otherwise it generates them and stores them there. Load needs Init to run first,
 * because it calls m_Loadmap.ResetSaveMap before InitGame checks m_Loadmap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapEditManager : MonoBehaviour
{
    private LoadMapData m_Loadmap;
    [NonSerialized]
    public Dictionary<float, LineData> m_PillarList = new Dictionary<float, LineData>();
    /// <summary>
    /// Maps each instantiated block to the LineData of its line; ResetLine removes a line's blocks
    /// before rebuilding it.
    /// </summary>
    [NonSerialized]
    public Dictionary<GameObject, LineData> m_LineDataList = new Dictionary<GameObject, LineData>();
    private float LINST_DIST = 7.0f;

    public GameObject m_BlockRoot;
    public GameObject m_EditBlock;

    public Camera m_MainCamera;
    public Transform m_TransMainCamera;
    public Transform m_TransPillar;
    public Transform m_TransCamera;
    public Transform[] Cylinder;

    private int m_curLineIndex = 1;
    public UILabel m_curLine = null;


    /// <summary>
    /// Rows of the StageData table, ten block codes each. addList picks a row by its position, so
    /// the table needs at least 80 rows for groups 0 to 7.
    /// </summary>
    private List<int[]> m_Mapdata = new List<int[]>();
    /// <summary>
    /// One row per five stages from StageLevel, giving how many times each group goes into the draw
    /// bag.
    /// </summary>
    private List<int[]> m_MapLevelData = new List<int[]>();
    /// <summary>
    /// Draw bag of 1-based group numbers built by InitGame; m_MapGroupData is the working copy that
    /// GetGroupBlockData drains and refills from it.
    /// </summary>
    private List<int> m_MapGroupDataBase = new List<int>();
    private List<int> m_MapGroupData = new List<int>();
    
    private int m_LineCount = 0;
    private int ATTACK_COUNT = 2;
    private int ATTACK_COUNT_BASE = 2;
    private int m_StageLineCount = 0;   //현재 스테이지 줄수.
    /// <summary>
    /// Y position of the stage's final line; addList ignores anything lower and fills the line at
    /// exactly this position with code 100.
    /// </summary>
    private float m_LastLine = 0;
    private int m_MapDataSelct = 0;
    /// <summary>
    /// Y position of the last line appended in sequence, used by Update to extend the map while
    /// dragging.
    /// </summary>
    private float m_AddListPosY = 0f;
    private float m_touchPosY = 0f;
    private Vector3 m_baseCam = Vector3.zero;
    private Vector3 m_CamAngle = Vector3.zero;

    private int m_StageNo = -1;
    /// <summary>
    /// Block codes parsed by SetLineData, consumed and cleared by the next addList that reaches
    /// that branch.
    /// </summary>
    private List<int> m_SetBlockData = new List<int>();
    private int testStage = 0;

    /// <summary>
    /// Comma-terminated lists of 1-based line numbers, filled by CheckBlankLine and
    /// CheckBlankAndObstacleLine and returned joined by an underscore.
    /// </summary>
    private string m_strBlankLine = string.Empty;
    private string m_strBlankObstacleLine = string.Empty;
    private bool isTestSave = false;
    
    public void Init()
    { 
        LoadTable();
        m_Loadmap = GameObject.Find("LoadMapData").GetComponent<LoadMapData>();
        m_Loadmap.Init();

        Global.Instance.isMapSaveMode = true;

        m_PillarList.Clear();
        m_LineDataList.Clear();
    }

    /// <summary>
    /// Turns each StageData row into ten ints from columns n1 to n10, and each StageLevel row into
    /// MAP_GROUP_MAX ints from group1 onward. CSVReader has already typed the cells, so ToString
    /// then TryParse keeps integers and sets anything else, such as a float 2.5 or text, to 0. A
    /// missing column throws KeyNotFoundException. Rows are kept in file order because later code
    /// indexes them by position.
    /// </summary>
    private void LoadTable()
    {
        List<Dictionary<string, object>> data = CSVReader.Read("table/StageData");
        string str;
        for (int i = 0; i < data.Count; i++)
        {
            var dic = data[i];
            str = dic["index"].ToString();

            int[] iArr = new int[10];
            str = dic["n1"].ToString();
            if (int.TryParse(str, out iArr[0]) == false)
                iArr[0] = 0;
            str = dic["n2"].ToString();
            if (int.TryParse(str, out iArr[1]) == false)
                iArr[1] = 0;
            str = dic["n3"].ToString();
            if (int.TryParse(str, out iArr[2]) == false)
                iArr[2] = 0;
            str = dic["n4"].ToString();
            if (int.TryParse(str, out iArr[3]) == false)
                iArr[3] = 0;
            str = dic["n5"].ToString();
            if (int.TryParse(str, out iArr[4]) == false)
                iArr[4] = 0;

            str = dic["n6"].ToString();
            if (int.TryParse(str, out iArr[5]) == false)
                iArr[5] = 0;
            str = dic["n7"].ToString();
            if (int.TryParse(str, out iArr[6]) == false)
                iArr[6] = 0;
            str = dic["n8"].ToString();
            if (int.TryParse(str, out iArr[7]) == false)
                iArr[7] = 0;
            str = dic["n9"].ToString();
            if (int.TryParse(str, out iArr[8]) == false)
                iArr[8] = 0;
            str = dic["n10"].ToString();
            if (int.TryParse(str, out iArr[9]) == false)
                iArr[9] = 0;

            m_Mapdata.Add(iArr);
        }

        List<Dictionary<string, object>> data2 = CSVReader.Read("table/StageLevel");
        for (int i = 0; i < data2.Count; i++)
        {
            var dic = data2[i];
            str = dic["index"].ToString();

            int[] iArr = new int[Global.MAP_GROUP_MAX];
            for (int j = 1; j <= Global.MAP_GROUP_MAX; ++j)
            {
                var groupStr = string.Format("group{0}", j);
                str = dic[groupStr].ToString();
                if (int.TryParse(str, out iArr[j - 1]) == false)
                    iArr[j - 1] = 0;
            }
            m_MapLevelData.Add(iArr);
        }
    }

    private void SaveTest(int start, int end)
    {
        StartCoroutine(Test(start, end));
    }

    /// <summary>
    /// Loads and saves each stage from start to end inclusive, waiting 0.1 s between the load, the
    /// save and the next stage.
    /// </summary>
    IEnumerator Test(int start, int end)
    {
        testStage = start;
        while(testStage <= end)
        {
            Load(testStage);
            yield return new WaitForSeconds(0.1f);
            SaveFile();
            yield return new WaitForSeconds(0.1f);
            testStage++;
        }
    }

    /// <summary>
    /// Rebuilds the scene for a stage from scratch: it clears the save map, destroys the built
    /// lines, then reloads and rebuilds. It returns the two reports as "blank_obstacle", for
    /// example "5,12,_7,".
    /// </summary>
    public string Load(int stage)
    {
        Global.Instance.m_SelectStage = m_StageNo = stage;
        m_Loadmap.ResetSaveMap();
        Reset();
        InitGame();

        CheckBlankLine();
        return string.Format("{0}_{1}", m_strBlankLine, m_strBlankObstacleLine);
    }

    /// <summary>
    /// Lists line i+1 when some column has code 0 in all four lines i-3 to i; each line is listed
    /// once, at its first such column. For example, if column 5 is empty on indices 2 to 5, index 5
    /// adds "6,". Every index below m_StageLineCount must be in m_SaveBlockMap, or the lookup
    /// throws.
    /// </summary>
    private void CheckBlankLine()
    {
        m_strBlankLine = string.Empty;
        for (int i = 3; i < m_StageLineCount; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                bool checkValue = true;
                for (int k = 3; 0 <= k; --k)
                {
                    if (m_Loadmap.m_SaveBlockMap[i - k].nBlock[j] != 0)
                    {
                        checkValue = false;
                        break;
                    }
                }
                if (checkValue == true)
                {
                    m_strBlankLine += (i + 1).ToString();
                    m_strBlankLine += ",";
                    break;
                }
            }
        }
        
        CheckBlankAndObstacleLine();
    }

    /// <summary>
    /// Lists line i+1 when a column holds a code ending in 2, or a code of 31 or more other than
    /// 100, and the two lines above it (indices i-2 and i-1) are both empty in that column. For
    /// example, a 12 at index 4 with zeros at indices 2 and 3 in that column adds "5,".
    /// </summary>
    private void CheckBlankAndObstacleLine()
    {
        m_strBlankObstacleLine = string.Empty;
        for (int i = 2; i < m_StageLineCount; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                int modValue = m_Loadmap.m_SaveBlockMap[i].nBlock[j] % 10;
                if (m_Loadmap.m_SaveBlockMap[i].nBlock[j] == 100)
                    continue;

                if ((modValue == 2) || (31 <= m_Loadmap.m_SaveBlockMap[i].nBlock[j]))
                {
                    bool checkValue = true;
                    for (int k = 2; 1 <= k; --k)
                    {
                        if (m_Loadmap.m_SaveBlockMap[i - k].nBlock[j] != 0)
                        {
                            checkValue = false;
                            break;
                        }
                    }
                    if (checkValue == true)
                    {
                        m_strBlankObstacleLine += (i + 1).ToString();
                        m_strBlankObstacleLine += ",";
                        break;
                    }
                }
            }
        }
    }

    private void InitGame()
    {
        if(m_Loadmap == null)
        {
            Init();
        }
        m_Loadmap.LoadMap(Global.Instance.m_SelectStage);
        m_StageLineCount = Global.Instance.GetStageMaxLine(m_StageNo);

        m_MapGroupDataBase.Clear();
        m_MapGroupData.Clear();
        // Stages past Global.MAX_STAGE get no group bag, so addList falls back to its weighted
        // random choice.
        if (m_StageNo <= Global.MAX_STAGE)
        {
            // Five stages share a StageLevel row. Stage 7 gives 7/5 = 1, stage 10 gives 2 minus 1
            // = 1, and stage 5 gives 0, so stages 1-5 use row 0 and stages 6-10 use row 1.
            int levelIndex = m_StageNo / 5;
            if (m_StageNo % 5 == 0)
                levelIndex -= 1;    //5,10,15...의 경우 -1
            for (int i = 0; i < Global.MAP_GROUP_MAX; ++i)
            {
                var enumData = m_MapLevelData[levelIndex][i];
                if (enumData != 0)
                {
                    for (int j = 0; j < enumData; ++j)
                    {
                        m_MapGroupDataBase.Add(i + 1);
                    }
                }
            }
        }

        float bgBalance = UnityEngine.Random.Range(0, 360) / 360f;
        float boosterProb = UnityEngine.Random.Range(0.6f, 0.6f);

        m_TransMainCamera.localPosition = new Vector3(0, 9, 20);
        m_MainCamera.fieldOfView = 45;
        Cylinder[0].localPosition = new Vector3(0, 0, 0);
        Cylinder[1].localPosition = new Vector3(0, -20, 0);
        Cylinder[2].localPosition = new Vector3(0, 20, 0);

        // With 30 lines this is -210. The loop below then builds positions 0 down to -210, which
        // is 31 lines, the last being the all-100 end line.
        m_LastLine = -LINST_DIST * m_StageLineCount;

        ATTACK_COUNT = ATTACK_COUNT_BASE;

        m_LineCount = 0;
        addList(true, 0);
        for (int i = 1; i <= m_StageLineCount; i++)
        {
            addList(false, -LINST_DIST * i, -1);
        }

        m_TransCamera.localPosition = new Vector3(0, -0.9960773f, 0);
        m_curLineIndex = 1;
        m_curLine.text = m_curLineIndex.ToString();
        Time.timeScale = 1;

        m_TransPillar.localEulerAngles = Vector3.zero;
        m_baseCam = m_TransCamera.localPosition;
        m_CamAngle = m_TransPillar.localEulerAngles;
    }

    /// <summary>
    /// Draws one group from the bag without replacement, refilling from m_MapGroupDataBase when it
    /// runs empty, so each group comes up as often as its StageLevel count per full pass. It
    /// returns the group 0-based, for use as addList's iSelect, and is only called when the base
    /// bag is not empty.
    /// </summary>
    private int GetGroupBlockData()
    {
        int[] BlockFillData = new int[10]
        {
                1,1,1,
                1,1,1,
                1,1,1,1
        };

        if(m_MapGroupData.Count == 0)
        {
            m_MapGroupData = new List<int>(m_MapGroupDataBase);
        }

        int randIndex = UnityEngine.Random.Range(0, m_MapGroupData.Count);
        int result = m_MapGroupData[randIndex] - 1;
        m_MapGroupData.RemoveAt(randIndex);
        return result;
    }

    /// <summary>
    /// Builds the line at LinePos. It chooses a pattern group and row and fills ten block codes. It
    /// then swaps in saved codes if the save map has this line, or otherwise stores the new codes
    /// there. Finally it places an edit block for each non-zero slot.
    /// </summary>
    void addList(bool init, float LinePos, int group = -1)
    {
        // Lower positions are past the end of the stage, so Update's extension stops there.
        if (m_LastLine > LinePos)
        {
            return;
        }
        int[] BlockFillData = new int[10]
        {
                1,1,1,
                1,1,1,
                1,1,1,1
        };
        int iSelect = 0;
        m_MapDataSelct = 0;
        List<int> ablelist = new List<int>();

        // Without a group bag, the group weights out of 100 are 5, 5, 10, 20, 15, 15, 15 and 15
        // for groups 0 to 7. For example, rand 47 falls below 55 and picks group 4.
        if(m_MapGroupDataBase.Count == 0)
        {
            int rand = UnityEngine.Random.RandomRange(0, 100);

            if (rand < 5)
            {
                iSelect = 0;
            }
            else if (rand < 10)
            {
                iSelect = 1;
            }
            else if (rand < 20)
            {
                iSelect = 2;
            }
            else if (rand < 40)
            {
                iSelect = 3;
            }
            else if (rand < 55)
            {
                iSelect = 4;
            }
            else if (rand < 70)
            {
                iSelect = 5;
            }
            else if (rand < 85)
            {
                iSelect = 6;
            }
            else
            {
                iSelect = 7;
            }
        }
        else
        {
            // A non-negative group forces that group; ResetLine passes its caller's value and
            // SetLineData passes 0.
            iSelect = group < 0 ? GetGroupBlockData() : group;  //그룹데이터로 변경
        }

        // Group k picks a random pattern row from 10k to 10k+9, so group 3 uses rows 30-39; any
        // other value leaves row 0.
        if (iSelect == 0)
        { 
            m_MapDataSelct = UnityEngine.Random.RandomRange(0, 10);
        }
        else if (iSelect == 1)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(10, 20);
        }
        else if (iSelect == 2)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(20, 30);
        }
        else if (iSelect == 3)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(30, 40);
        }
        else if (iSelect == 4)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(40, 50);
        }
        else if (iSelect == 5)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(50, 60);
        }
        else if (iSelect == 6)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(60, 70);
        }
        else if (iSelect == 7)
        {
            m_MapDataSelct = UnityEngine.Random.RandomRange(70, 80);
        }

        int plus = 0;
        // The first line keeps slot 0 at 1 and sets other slots to 0 where the pattern row has 0,
        // leaving the rest at 1.
        if (init == true)
        {
            BlockFillData[0] = 1;

            for (int i = 1; i < 10; i++)
            {
                if (m_Mapdata[m_MapDataSelct][i] == 0)
                {
                    BlockFillData[i] = 0;
                }
            }
        }
        else if(m_LastLine == LinePos)   //마지막 라인일 경우
        {
            for (int i = 0; i < 10; i++)
            {
                BlockFillData[i] = 100;
            }
        }
        else if(0 < m_SetBlockData.Count)
        {
            for (int i = 0; i < m_SetBlockData.Count; ++i)
            {
                BlockFillData[i] = m_SetBlockData[i];
            }
            m_SetBlockData.Clear();
        }
        else
        {
            plus = m_LineCount % 7;
            for (int i = 0; i < 10; i++)
            {
                int idx = (i + plus) % 10; // +로 늘릴수있음
                BlockFillData[i] = m_Mapdata[m_MapDataSelct][idx];
            }
        }

        GameObject mLine = FN.CreateGameObject(m_BlockRoot.transform, ResourcesManager.Load("LineData"), new Vector3(0, LinePos, 0), new Vector3(0, 0, 0));
        Transform trans = mLine.transform;
        LineData data   = mLine.GetComponent<LineData>();
        data.Init();
        // Dictionary.Add throws on an existing position, so ResetLine removes the old entry before
        // calling here.
        m_PillarList.Add(LinePos, data);

        Color color = Color.white;
        Color warninColor = Color.white;
        // ResetLine sets ResetLineIdx to the line it rebuilds; otherwise this is the next line in
        // sequence.
        int mapListLine = Global.Instance.ResetLineIdx >= 0 ? Global.Instance.ResetLineIdx : m_LineCount;
        // Saved codes win over the generated ones; ResetLine deletes the saved entry first so a
        // rebuilt line takes new codes.
        if (m_Loadmap.m_SaveBlockMap.ContainsKey(mapListLine))
        {
            BlockFillData = m_Loadmap.m_SaveBlockMap[mapListLine].nBlock;
        }
        else
        {                //못불러왔을때 해당 라인을 변환한다.
            m_Loadmap.SaveMapData(mapListLine, BlockFillData);
        }

        for (int i = 0; i < 10; i++)
        {
            GameObject mBlock = null;
            int blocknum = BlockFillData[i];

            if (blocknum == 0)
            {
                continue;
            }

            GameObject fab = m_EditBlock;

            if (fab == null)
            {
                continue;
            }

            blocknum %= 10;

            // Slots are 36 degrees apart around the y axis, so ten slots make a full turn.
            mBlock = FN.CreateGameObject(trans, fab, Vector3.zero, new Vector3(0, (i * 36), 0));
            if(mBlock == null)
            {
                continue;
            }

            EditTileData objectData = mBlock.GetComponent<EditTileData>();
            // EditTileData writes its TileData back into the save map at this line and slot
            // whenever it changes, so it needs both before TileData is set.
            objectData.Init(mapListLine, i);
            objectData.TileData = (EditTileData.eT_BlockData)BlockFillData[i];
            
            if(m_LineDataList.ContainsKey(mBlock))
            {
                m_LineDataList[mBlock] = data;
            }
            else
            {
                m_LineDataList.Add(mBlock, data);
            }
        }

        // Only sequential appends advance the line counter and m_AddListPosY; a rebuild leaves
        // both alone and clears ResetLineIdx.
        if(0 > Global.Instance.ResetLineIdx)
        { 
            m_LineCount++;
            m_AddListPosY = LinePos;
        }
        Global.Instance.ResetLineIdx = -1;
    }

    /// <summary>
    /// Keeps the three cylinders on a 20-unit grid around the camera. At y = -47.3, floor gives
    /// -48, minus 10 is -58, and /20 truncates to -2, so move is -40. The cylinders then go to -40,
    /// -60 and -20.
    /// </summary>
    private void MoveCylinder()
    {
        int move = (int)Mathf.Floor(m_TransCamera.localPosition.y) - 10;

        move /= 20;
        move *= 20;
        Cylinder[0].localPosition = new Vector3(0, move, 0);
        Cylinder[1].localPosition = new Vector3(0, move - 20, 0);
        Cylinder[2].localPosition = new Vector3(0, move + 20, 0);
    }

    /// <summary>
    /// Clears the built lines and both lookup maps; the save map is left to the caller.
    /// </summary>
    private void Reset()
    { 
        foreach (KeyValuePair<float, LineData> kvp in m_PillarList)
        {
            LineData data = kvp.Value;
            data.ResetLine();
        }
        m_PillarList.Clear();
        m_LineDataList.Clear();
    }

    public void SaveFile()
    {
        m_Loadmap.SaveFile();
    }

    /// <summary>
    /// Resets the save map through AllResetSaveMap as well as the built lines; AllRandom follows it
    /// with Load.
    /// </summary>
    public void AllReset()
    {
        Global.Instance.isClearStage = false;
        m_Loadmap.AllResetSaveMap();
        Reset();
    }

    /// <summary>
    /// Returns the line's ten codes, each followed by a comma, such as "1,0,12,1,1,1,1,1,1,1,", or
    /// an empty string for an unknown line. SetLineData accepts this format.
    /// </summary>
    public string GetLineData(int line)
    {
        var retString = string.Empty;
        if(m_Loadmap.m_SaveBlockMap.ContainsKey(line))
        {
            for(int i = 0; i < 10; ++i)
            {
                retString += m_Loadmap.m_SaveBlockMap[line].nBlock[i].ToString();
                retString += ",";
            }
        }
        return retString;
    }

    /// <summary>
    /// Empty pieces are skipped, so the trailing comma is harmless; a piece that is not an integer
    /// makes int.Parse throw FormatException.
    /// </summary>
    public string SetLineData(string data, int line)
    {
        m_SetBlockData.Clear();
        var tempStr = data.Split(new string[] { "," }, StringSplitOptions.None);
        for (int i = 0; i < tempStr.Length; ++i)
        {
            if (tempStr[i] != string.Empty)
            {
                m_SetBlockData.Add(int.Parse(tempStr[i]));
            }
        }

        ResetLine(line, 0);
        return string.Format("{0}_{1}", m_strBlankLine, m_strBlankObstacleLine);
    }

    /// <summary>
    /// Out-of-range lines only refresh the reports. Otherwise the line's blocks leave
    /// m_LineDataList and the line is destroyed. Its saved codes are deleted so addList generates
    /// fresh ones, and ResetLineIdx tells addList which line number to store them under.
    /// </summary>
    public string ResetLine(int line, int group)
    {
        if (m_StageLineCount <= line || line < 0)
        {
            CheckBlankLine();
            return string.Format("{0}_{1}", m_strBlankLine, m_strBlankObstacleLine);
        }

        float linePos = -LINST_DIST * line;
        if (m_PillarList.ContainsKey(linePos))
        {
            // The map is keyed by the line's blocks, its children.
            for (int i = 0; i < m_PillarList[linePos].transform.childCount; i++)
                m_LineDataList.Remove(m_PillarList[linePos].transform.GetChild(i).gameObject);
            m_PillarList[linePos].ResetLine();
            m_PillarList.Remove(linePos);
            if (m_Loadmap.m_SaveBlockMap.ContainsKey(line))
            {
                m_Loadmap.m_SaveBlockMap.Remove(line);
            }
            Global.Instance.ResetLineIdx = line;
            var checkInit = line == 0;
            addList(checkInit, linePos, group);
        }

        CheckBlankLine();
        return string.Format("{0}_{1}", m_strBlankLine, m_strBlankObstacleLine);
    }

    public string Clear()
    {
        m_Loadmap.ResetSaveMap();
        return Load(m_StageNo);
    }

    public string AllRandom()
    {
        AllReset();
        return Load(m_StageNo);
    }

    /// <summary>
    /// A drag across the whole screen width turns the pillar 360 degrees, and half the width turns
    /// it 180.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        float rotSpeedW = delta.x / Screen.width * 360.0f;
        m_TransPillar.localEulerAngles += new Vector3(0.0f, -rotSpeedW, 0.0f);
    }

    void PrevLine()
    {
        m_curLineIndex -= 1;
        if(m_curLineIndex <= 0)
        {
            m_curLineIndex = 1;
        }
        m_curLine.text = m_curLineIndex.ToString();
        m_TransCamera.localPosition = new Vector3(0, -0.9960773f - (LINST_DIST * (m_curLineIndex -1)), 0);
    }

    /// <summary>
    /// Moves the camera one line down, stopping at m_StageLineCount.
    /// </summary>
    void NextLine()
    {
        m_curLineIndex += 1;
        if(m_StageLineCount < m_curLineIndex)
        {
            m_curLineIndex = m_StageLineCount;
        }
        m_curLine.text = m_curLineIndex.ToString();
        m_TransCamera.localPosition = new Vector3(0, -0.9960773f - (LINST_DIST * (m_curLineIndex - 1)), 0);
    }

    void SetCurLine() // 이동후 맞추기
    {
        float position = m_TransCamera.localPosition.y + 0.9960773f;
        position = -position;
        // Inverse of the PrevLine/NextLine formula. For y = -17.996, position is 17, 17/7
        // truncates to 2, giving line 3.
        m_curLineIndex = (int)(position / LINST_DIST) + 1;
        m_curLine.text = m_curLineIndex.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        // Escape toggles a batch run: the first press loads and saves stages 260 to
        // Global.MAX_STAGE, and the next press stops all coroutines.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(isTestSave)
            {
                StopAllCoroutines();
            }
            else
            {
                SaveTest(260, Global.MAX_STAGE);
            }

            isTestSave = !isTestSave;
        }

        // A vertical mouse drag scrolls the camera; m_touchPosY holds the previous frame's mouse
        // y, so each frame applies only the change.
        if (Input.GetMouseButtonDown(0))
        {
            m_touchPosY = Input.mousePosition.y;
        }
        else if (Input.GetMouseButton(0))
        {
            float moveDirY = Input.mousePosition.y;
            if (m_touchPosY == moveDirY)
            {
                return;
            }

            Vector3 pos = m_TransCamera.localPosition;
            //방향전환시 이전의 라인을 체크하는 문제점을 해결
            if (moveDirY < m_touchPosY)
            {
                // Dragging down while already at the top line does nothing.
                if (m_baseCam.y <= m_TransCamera.localPosition.y)
                {
                    return; //얼추 처리 
                }
            }
            else if (moveDirY > m_touchPosY)
            {
                // Dragging up stops below the final line. Within 14 lines (98 units) of the last
                // appended line, one more line is appended beneath it.
                if (m_LastLine > pos.y)
                {
                    return; //얼추 처리
                }
                float checkLinePosY = pos.y - m_AddListPosY;
                if (checkLinePosY < (LINST_DIST * 14))
                {
                    addList(false, (m_AddListPosY - LINST_DIST), -1);
                }
            }

            // Each 20 pixels of mouse travel moves the camera one unit: going from 300 to 340
            // gives (300 - 340) / 20 = -2, moving the camera down. The result is clamped to
            // m_baseCam.y.
            float moveValue = pos.y + ((m_touchPosY - moveDirY) / 20.0f);
            if (m_baseCam.y < moveValue)
            {
                moveValue = m_baseCam.y;
            }

            m_TransCamera.localPosition = new Vector3(pos.x, moveValue, pos.z);
            SetCurLine();
            MoveCylinder();
            m_touchPosY = moveDirY;
        }
    }
}
