/*
 * Holds the player's progress in a UnitData object and persists it to Data.db as encoded JSON. On
 * Awake the manager reads and decodes the file, starts fresh when that fails, upgrades older saves
 * step by step to m_Version, and writes the result back straight away. Gameplay code updates the
 * static m_UnitData through SaveStageData, SetStage and the UnitData helpers, and SaveData writes
 * it out; those updates do not reach the disk by themselves. The file holds an 8-byte byte-sum
 * checksum, 8 bytes of filler, then the UTF-16 JSON XORed with a key built from that checksum.
 */
using UnityEngine;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;

[System.Serializable]
public class UnitData
{
	public int m_Version;
	public int m_MaxStage;
    public int m_MaxScore;
    public int m_Gold;

    // Replace: the constructor's unit 1 is not kept in front of the saved list.
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<int> m_Unit;
    [JsonProperty]
    public int m_SelectUnit;
    public Dictionary<int, int> m_Stage = new Dictionary<int, int>();
    public long m_MainAdsShowResetTime;
    public int m_GoogleLogin;
	public bool isSoundOn;
	public int m_SaveStar;
    public int m_RankingStar;
    public bool isNoAds;

    /// <summary>
    /// Defaults for a new player: stage 1 unlocked with 0 stars, unit 1 owned and selected, and
    /// sound on.
    /// </summary>
    public UnitData()
	{
		m_Version = SaveDataManager.m_Version;
		m_MaxScore = 0;
		m_Gold = 0;

        m_MaxStage = 1;
        m_Unit = new List<int>();
        m_Unit.Add(1);
        m_SelectUnit = 1;
        m_MainAdsShowResetTime = System.DateTime.Now.Ticks;
        m_GoogleLogin = 0;
		isSoundOn = true;

		if (m_Stage != null)
			m_Stage = new Dictionary<int, int>();
		m_Stage.Add (1, 0);

        m_RankingStar = 0;
        isNoAds = false;
    }

    /// <summary>
    /// Adds the unit only if it is absent, so lists built through this method hold no duplicates.
    /// </summary>
    public void AddUnit( int unit)
    {
        for(int i = 0; i < m_Unit.Count; i++)
        {
            if (m_Unit[i] == unit)
                return;
        }

        m_Unit.Add(unit);
    }

    public bool IsMyUnit(int unit)
    {
        for (int i = 0; i < m_Unit.Count; i++)
        {
            if (m_Unit[i] == unit)
                return true;
        }

        return false;
    }

    public void AddGold(int gold)
    {
        m_Gold += gold;
    }

    /// <summary>
    /// Leaves gold unchanged and returns false when the cost would make it negative. With 5 gold, a
    /// cost of 8 returns false, and a cost of 5 succeeds and leaves 0.
    /// </summary>
    public bool UseGold(int gold)
    {
        if (m_Gold < gold )
            return false;

        m_Gold -= gold;

        return true;
    }
}


public class SaveDataManager : MonoBehaviour
{
    static SaveDataManager _Instance;
    public static UnitData m_UnitData;
    public static bool m_isFirstPlay;
    /// <summary>
    /// Current save format; saves with a lower m_Version are upgraded in Awake.
    /// </summary>
    public static int m_Version = 6;
    string filePath = string.Empty;

    void Awake()
    {
        _Instance = this;

        string globalPath = string.Empty;

        if( Application.platform == RuntimePlatform.WindowsEditor)
        {
            globalPath = Application.dataPath + "/Data.db";
        }
        else
        {
            globalPath = Application.persistentDataPath + "/Data.db";
        }

        string savejsonstring = LoadDataFile(globalPath);
        // A missing or short file and a checksum mismatch all come back empty, so a damaged save is
        // treated as a first play and replaced.
        if (savejsonstring.Equals(string.Empty))
        {
            m_isFirstPlay = true;
            m_UnitData = new UnitData();
        }
        else
        {
            m_isFirstPlay = false;
            m_UnitData = JsonConvert.DeserializeObject<UnitData>(savejsonstring);

            // The version checks cascade, so each block runs for every older version. Take a
            // version 3 save while m_Version is 6: unit 15 is added because 1 < 3 < 6. The ≤3
            // block then zeroes stars for keys 0 through m_MaxStage and sets gold to 0. The ≤4
            // block recomputes the star total, now 0, and the ≤5 block clears isNoAds.
            if (!m_isFirstPlay && 1 < m_UnitData.m_Version && m_UnitData.m_Version < m_Version)
            {
                m_UnitData.AddUnit(15);
            }

            if (m_UnitData.m_Version <= 1)
            {
                m_UnitData.m_SelectUnit = 1;
                m_UnitData.m_MainAdsShowResetTime = System.DateTime.Now.Ticks;
                m_UnitData.m_GoogleLogin = 0;
            }
            if (m_UnitData.m_Version <= 2)
            {
                m_UnitData.isSoundOn = true;
                if (m_UnitData.m_Stage != null)
                    m_UnitData.m_Stage = new Dictionary<int, int>();
                m_UnitData.m_Stage.Add(1, 0);
            }
            if (m_UnitData.m_Version <= 3)
            {
                m_UnitData.AddUnit(1);
                m_UnitData.m_SelectUnit = 1;

                for (int i = 0; i <= m_UnitData.m_MaxStage; i++)
                {
                    if (!m_UnitData.m_Stage.ContainsKey(i))
                        m_UnitData.m_Stage.Add(i, 0);
                    else
                        m_UnitData.m_Stage[i] = 0;
                }

                m_UnitData.m_Gold = 0;
            }

            if( m_UnitData.m_Version <= 4)
            {
                StarCountInit();
                m_UnitData.m_RankingStar = 0;
            }
            if( m_UnitData.m_Version <= 5)
            {
                m_UnitData.isNoAds = false;
            }

            m_UnitData.m_Version = m_Version;
        }

        // Selects the highest unlocked stage and saves immediately, so a fresh or upgraded save is
        // on disk after startup.
        Global.Instance.m_SelectStage = m_UnitData.m_MaxStage;
        SetStage(m_UnitData.m_MaxStage);

        SaveData();
    }

    public static SaveDataManager Instance()
    {
        return _Instance;
    }

    /// <summary>
    /// Recomputes the total from the stage dictionary; SaveStageData keeps the same total up to
    /// date incrementally.
    /// </summary>
    public void StarCountInit()
    {
        m_UnitData.m_SaveStar = 0;

        foreach(KeyValuePair<int, int> pair in m_UnitData.m_Stage)
        {
            m_UnitData.m_SaveStar += pair.Value;
        }
    }

    /// <summary>
    /// Raises m_MaxStage to stage when stage is higher. It also takes the given value when the
    /// stored maximum exceeds Global.MAX_STAGE. Either change is reported to GPSManager.
    /// </summary>
    public void SetStage(int stage)
	{
		if (m_UnitData.m_MaxStage < stage || Global.MAX_STAGE < m_UnitData.m_MaxStage)
        {
			m_UnitData.m_MaxStage = stage;
            GPSManager.Instance().UpdateStage(m_UnitData.m_MaxStage);
        }
	}

    /// <summary>
    /// On the first result for a stage not yet in the dictionary, all its stars become gold and
    /// stage+1 is added with 0 stars; this needs stage+1 to be absent, since Dictionary.Add throws
    /// on a duplicate key. For a known stage only an improvement pays: stored 1 and new 3 gives 2
    /// gold and adds 2 to the star total. Clearing the current maximum stage below Global.MAX_STAGE
    /// unlocks the next one. Nothing is written to disk here.
    /// </summary>
    public void SaveStageData(int _stage, int _star)
    {
		int nStar = 0;
		if( !m_UnitData.m_Stage.ContainsKey( _stage ) )
		{
			m_UnitData.m_Stage.Add (_stage, _star);
			m_UnitData.AddGold (_star);

			m_UnitData.m_Stage.Add (_stage + 1, 0);
			nStar = _star;
		}
		else
		{
			if (m_UnitData.m_Stage [_stage] < _star)
            {
                int iStar = _star - m_UnitData.m_Stage[_stage];
				m_UnitData.AddGold(iStar);
				nStar = iStar;

				m_UnitData.m_Stage [_stage] = _star;
			}


			if( _stage == m_UnitData.m_MaxStage)
			{
				if( _stage < Global.MAX_STAGE )
				{
					m_UnitData.m_MaxStage = _stage + 1;
					m_UnitData.m_Stage.Add( m_UnitData.m_MaxStage, 0 );
				}
            }
		}

		if (nStar != 0)
		{
			m_UnitData.m_SaveStar += nStar;
            GPSManager.Instance().UpdateStar(m_UnitData.m_SaveStar);
        }
	}


    /// <summary>
    /// Returns -1 for a stage with no entry, which StageItem shows as locked.
    /// </summary>
    public int GetStageStar(int _stage)
    {
		if (!m_UnitData.m_Stage.ContainsKey (_stage))
			return -1;

        return m_UnitData.m_Stage[ _stage];
    }

    public void SaveData()
    {
        SaveDataFile(m_UnitData);
    }



    #region Save,Load
    /// <summary>
    /// Writes plain UTF-16 JSON with no header or checksum; BinaryDeserialize reads this form back,
    /// while LoadDataFile expects SaveFile's format.
    /// </summary>
    public void BinarySerialize(UnitData data, string filePath)
    {
        FileStream fileStream = new FileStream(filePath, FileMode.Create);    // 이 방식은 기존 파일이 있다면 덮어 씌우는 방식
        StreamWriter writer = new StreamWriter(fileStream, Encoding.Unicode);

        writer.Write(JsonConvert.SerializeObject(data));
        writer.Close();
        fileStream.Close();
    }

    public UnitData BinaryDeserialize(string filePath)
    {
        using FileStream fileStream = new FileStream(filePath, FileMode.Open);
        StreamReader reader = new StreamReader(fileStream, Encoding.Unicode);

        UnitData loadedData = JsonConvert.DeserializeObject<UnitData>(reader.ReadToEnd());
        reader.Close();
        fileStream.Close();

        return loadedData;
    }

    /// <summary>
    /// Returns an empty string for a missing file, a file shorter than the 16-byte header, or a
    /// checksum mismatch. Decoding mirrors SaveFile: each byte is XORed with the UTF-16 bytes of
    /// the checksum's decimal text, and the decoded bytes are summed and compared with the stored
    /// checksum.
    /// </summary>
    public string LoadDataFile(string finePath)
    {
        FileInfo fileinfo = new FileInfo(finePath);
        if (!fileinfo.Exists || fileinfo.Length < 16)
            return string.Empty;

        using FileStream datafile = new FileStream(finePath, FileMode.Open, FileAccess.Read);
        if (datafile == null)
            return string.Empty;

        BinaryReader br = new BinaryReader(datafile);

        long checkednum = br.ReadInt64();

        // The two 4-byte filler values written by SaveFile are read only to skip past them.
        long randomnumtemp = br.ReadInt32();
        randomnumtemp = br.ReadInt32();

        byte[] datastring = new byte[fileinfo.Length - 16];

        br.Read(datastring, 0, (int)fileinfo.Length - 16);

        br.Close();
        datafile.Close();

        // 복호화
        byte[] keyvalue = System.Text.Encoding.Unicode.GetBytes(checkednum.ToString());
        int j = 0;
        long checksummetemp = 0;

        // 파일 복호화
        for (int i = 0; i < datastring.Length; ++i)
        {
            int temp = datastring[i];
            j = keyvalue[(i % keyvalue.Length)];
            temp = temp ^ j;
            datastring[i] = (byte)temp;
            checksummetemp += datastring[i];
        }

        // 체크섬비교
        if( checksummetemp != checkednum)
        {
            return string.Empty;
        }

        // 복호화된 메모리파일을 string으로 변환
        string strJson = System.Text.Encoding.Unicode.GetString(datastring);

        return strJson;
    }

    // 메모리 파일을 파일에 기록하는 함수
    public static string SaveFile(string strSaveDataPath, object tableData)
    {
        // string형태로 변경
        string strJson = JsonConvert.SerializeObject(tableData);

        // 유니코드로 메모리에 변환
        byte[] jsonString = System.Text.Encoding.Unicode.GetBytes(strJson);

        // 체크섬 확인용
        long checksum = 0;

        // The sum is taken over the UTF-16 bytes, not the characters. For example, "AB" encodes as
        // 41 00 42 00 and sums to 131.
        for (int i = 0; i < jsonString.Length; i++)
        {
            checksum += jsonString[i];
        }

        // 메모리 암호화처리
        byte[] key = System.Text.Encoding.Unicode.GetBytes(checksum.ToString());
        int j = (int)checksum;
        // Key example: a checksum of 131 gives the text "131", whose UTF-16 bytes form a 6-byte
        // key, so byte i is XORed with key[i % 6].
        for (int i = 0; i < jsonString.Length; ++i)
        {
            int temp = jsonString[i];
            j = key[(i % key.Length)];
            temp = temp ^ j;
            jsonString[i] = (byte)temp;
        }

        // 바이너리형태로 파일에 기록
        BinaryWriter bw;
        using FileStream fs = new FileStream(strSaveDataPath, FileMode.Create);
        bw = new BinaryWriter(fs);

        bw.Write(checksum);                     // 8byte 저장

        // UnityEngine.Random.RandomRange returns an int from 100000 up to, but not including,
        // 10000000. These values carry no data and are skipped on load.
        int RandomDataNum = Random.RandomRange(100000, 10000000);
        bw.Write(RandomDataNum);                // 4byte  랜덤데이터

        RandomDataNum = Random.RandomRange(100000, 10000000);
        bw.Write(RandomDataNum);                // 4byte 랜덤데이터

        bw.Write(jsonString, 0, jsonString.Length);

        bw.Close();
        fs.Close();

        return strJson;
    }

    // 파일로 저장
    public static string SaveDataFile(object tableData)
    {
        string globalPath = string.Empty;

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            globalPath = Application.dataPath + "/Data.db";
        }
        else
        {
            globalPath = Application.persistentDataPath + "/Data.db";
        }

        // Creates the parent folder if needed; SaveFile then replaces the whole file.
        DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(globalPath));
        di.Create();

        return SaveFile(globalPath, tableData);
    }
    #endregion
}
