/*
 * Keeps a stage's block layout in two dictionaries keyed by line: m_BlockMap holds the last loaded
 * or saved layout, and m_SaveBlockMap is the working copy that edits go into. Loading fills
 * m_BlockMap from JSON, and ResetSaveMap then copies it into the working copy. SaveMapData
 * replaces single lines in the working copy and marks it changed. SaveFile copies the working copy
 * back into m_BlockMap and writes it as UTF-16 JSON. isChangeFile tracks unsaved edits and gates
 * SaveFile when a developer page is attached, and that page's save button is refreshed after
 * loads, edits and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

public class LoadMapData : MonoBehaviour
{
    // ◎ File Save, Load

    public bool isFileExists = false;
    public bool isChangeFile = false;

    /// <summary>
    /// Stage number used to build the map file name; only LoadMap(int) sets it, and SaveFile reuses
    /// it.
    /// </summary>
    private int m_nCurStage;

    #region 싱글톤 처리
    private static LoadMapData _Instance = null;
    public static LoadMapData Instance() { return _Instance; }


    void Awake()
    {
        // Points the static accessor at the most recently awakened component; Init calls Awake
        // again to reassign it.
        _Instance = this;
    }
    #endregion

    public DeveloperPage m_devPage;

    public Dictionary<int, Global.LINE_BLOCK> m_BlockMap = new Dictionary<int, Global.LINE_BLOCK>();

    public Dictionary<int, Global.LINE_BLOCK> m_SaveBlockMap = new Dictionary<int, Global.LINE_BLOCK>();


    public void Init()
    {
        Awake();
    }

    /// <summary>
    /// Loads from an explicit path. m_nCurStage is left unchanged, so a later SaveFile writes to
    /// the numbered stage file of the last LoadMap(int) call, not to filePath. If the JSON gives
    /// null, the previous m_BlockMap is kept, because this overload does not clear it first.
    /// </summary>
    public void LoadMap(string filePath)
    {
        FileInfo datainfo = new FileInfo(filePath);
        if (!datainfo.Exists)
            return;

        // 파일 읽기
        FileStream datafile = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        if (datafile == null)
        {
            return;
        }

        string datastring;
        // The file is read as UTF-16, the same encoding SaveFile writes.
        StreamReader sr = new StreamReader(datafile, Encoding.Unicode);
        datastring = sr.ReadToEnd();

        sr.Close();
        datafile.Close();

        Dictionary<int, Global.LINE_BLOCK> iData = JsonConvert.DeserializeObject<Dictionary<int, Global.LINE_BLOCK>>(datastring);
        if (iData != null)
            m_BlockMap = iData;

        ResetSaveMap();

        isFileExists = true;

        // 파일 읽기 끝

        Debug.Log("파일읽기 성공");

    }

    /// <summary>
    /// Clears both maps and the exists flag first, so a stage with no data leaves empty maps and
    /// isFileExists false. Example: with MapSaveFileName "stage" and stage 3, it looks for
    /// Map/stage3.txt under the Assets folder in the Windows editor, or under the persistent data
    /// folder on other platforms.
    /// </summary>
    public void LoadMap(int stage)
    {
        isFileExists = false;

        m_BlockMap.Clear();

        m_SaveBlockMap.Clear();

        m_nCurStage = stage;

        // 파일 읽기
        string nFileName = string.Format("/Map/{0}{1}.txt", Global.Instance.MapSaveFileName, m_nCurStage);

        string strPath = string.Empty;

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            strPath = Application.dataPath + nFileName;
        }
        else
        {
            strPath = Application.persistentDataPath + nFileName;
        }

        string datastring = string.Empty;

        FileInfo datainfo = new FileInfo(strPath);
        if (!datainfo.Exists)
        {

            // Falls back to a bundled resource. Resources.Load takes the path without the leading
            // slash or the .txt extension, and the resource bytes are decoded as ASCII rather than
            // UTF-16.
            nFileName = string.Format("Map/{0}{1}", Global.Instance.MapSaveFileName, m_nCurStage);

            TextAsset TextMap = (TextAsset)Resources.Load(nFileName, typeof(TextAsset));
            if (TextMap == null)
            {
                return;
            }

            datastring = Encoding.ASCII.GetString(TextMap.bytes);

        }
        else
        {

            // 파일 읽기
            FileStream datafile = new FileStream(strPath, FileMode.Open, FileAccess.Read);
            if (datafile == null)
            {
                return;
            }

            StreamReader sr = new StreamReader(datafile, Encoding.Unicode);
            datastring = sr.ReadToEnd();

            sr.Close();
            datafile.Close();
        }

        Dictionary<int, Global.LINE_BLOCK> iData = JsonConvert.DeserializeObject<Dictionary<int, Global.LINE_BLOCK>>(datastring);
        if (iData != null)
            m_BlockMap = iData;

        ResetSaveMap();

        isFileExists = true;

        // 파일 읽기 끝

        Debug.Log("파일읽기 성공");

    }

    /// <summary>
    /// 로드시 리셋
    /// </summary>
    public void ResetSaveMap()
    {
        // Makes the working copy a new dictionary holding the loaded entries, so adding or
        // removing lines in it leaves m_BlockMap unchanged. The change flag drops because the two
        // now match.
        isChangeFile = false;
        m_SaveBlockMap.Clear();
        m_SaveBlockMap = new Dictionary<int, Global.LINE_BLOCK>(m_BlockMap);


        if (m_devPage != null)
        {
            DeveloperPage.Instance().SetSaveFileBtnStage();
        }
    }


    /// <summary>
    /// 파일초기화
    /// </summary>
    public void AllResetSaveMap()
    {
        // The flag is raised before the empty check so that SaveFile's guard lets the write
        // through. When the working copy is already empty, the method returns with the flag set
        // and nothing written.
        isChangeFile = true;

        isFileExists = false;

        if (m_SaveBlockMap.Count == 0)
            return;

        m_BlockMap.Clear();
        m_SaveBlockMap.Clear();

        // 파일 저장
        SaveFile();


        if (m_devPage != null)
        {
            DeveloperPage.Instance().SetSaveFileBtnStage();
           
        }
    }

    /// <summary>
    /// Ignored unless Global's map save mode is on. Any existing entry for the line is replaced, so
    /// two calls for the same line keep only the last array.
    /// </summary>
    public void SaveMapData(int line, int[] map)
    {
        if (!Global.Instance.isMapSaveMode)
            return;

        // Only the first edit after a load or save flips the flag and refreshes the button.
        if (!isChangeFile)
        {
            isChangeFile = true;

            if (m_devPage != null)
            {
                DeveloperPage.Instance().SetSaveFileBtnStage();
            }
        }

        if (m_SaveBlockMap.ContainsKey(line))
        {
            m_SaveBlockMap.Remove(line);
        }

        Global.LINE_BLOCK iBlock = new Global.LINE_BLOCK();
        iBlock.nBlock = map;

        m_SaveBlockMap.Add(line, iBlock);
    }
    /// <summary>
    /// 파일 저장
    /// </summary>
    public void SaveFile()
    {
        // With a developer page attached, nothing is written unless there are unsaved edits;
        // without one, every call writes.
        if (m_devPage != null && isChangeFile == false )
        {
            return;
        }

        isChangeFile = false;

        // An empty working copy leaves isFileExists as it was, which AllResetSaveMap has already
        // set to false.
        if (m_SaveBlockMap.Count != 0)
        {
            isFileExists = true;
        }

        if (m_devPage != null)
        {
            DeveloperPage.Instance().SetSaveFileBtnStage();
        }


        m_BlockMap.Clear();
        // m_BlockMap becomes a copy of the working copy before the write, so afterwards both
        // describe the saved file.
        m_BlockMap = new Dictionary<int, Global.LINE_BLOCK>(m_SaveBlockMap);


        // 파일 생성
        string strJson = JsonConvert.SerializeObject(m_SaveBlockMap);

        string strDataFilePath;

        string nFileName = string.Format("/Map/{0}{1}.txt", Global.Instance.MapSaveFileName, m_nCurStage);

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            strDataFilePath = Application.dataPath + nFileName;

        }
        else
        {
            strDataFilePath = Application.persistentDataPath + nFileName;
        }

        DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(strDataFilePath));
        // Creates the Map folder if it is missing; FileMode.Create then overwrites any existing
        // file.
        di.Create();

        FileStream fs = new FileStream(strDataFilePath, FileMode.Create, FileAccess.ReadWrite);
        StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Unicode);

        // 이곳에 파일 스트림으로 기록을 해줍니다.
        sw.WriteLine(strJson);
        sw.Close();
        fs.Close();

    }

	// Update is called once per frame
	void Update () {
	
	}

}
