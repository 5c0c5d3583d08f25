/*
 * Keeps per-stage play statistics in LogData.db. Each stage id maps to counts of clears, fails and
 * fails before the first clear, plus up to ten clear records of time and score. Every SaveClearLog
 * or SaveFailLog call updates the dictionary and rewrites the whole file. The file holds an Int64
 * byte sum of the UTF-16 JSON, two random Int32 values, and the JSON bytes XORed with the UTF-16
 * bytes of that sum's decimal text. LoadDataFile, run from Awake, reverses this and keeps the data
 * only if the sum matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

public class LogData
{
    /// <summary>
    /// Counts fails recorded while the stage had no clear record.
    /// </summary>
    public int firstClearBeforeFailCount;
    public int allFailCount;
    public int allClearCount;

    public List<ClearData> cleardata = new List<ClearData>();
}

public class ClearData
{
    public float clearTime;
    public int clearScore;
}

public class UserLogDataManager : MonoBehaviour
{
    static UserLogDataManager _Instance = null;
    Dictionary<int, LogData> m_logdata = new Dictionary<int, LogData>();

    string m_strFileName = "/LogData.db";

    public static UserLogDataManager Instance()
    {
        return _Instance;
    }

    void Awake()
    {
        _Instance = this;
        LoadDataFile();
    }

    public void SaveClearLog(int stage, float time, int score)
    {
        LogData newLog;
        if (m_logdata.ContainsKey(stage))
        {
            newLog = m_logdata[stage];
            newLog.allClearCount++;

            // Only the first ten clears are kept as records, while allClearCount counts all of
            // them.
            if (newLog.cleardata.Count < 10)
            {
                ClearData clear = new ClearData();
                clear.clearTime = time;
                clear.clearScore = score;
                newLog.cleardata.Add(clear);
            }
        }
        else
        {
            newLog = new LogData();
            newLog.allClearCount++;
            ClearData clear = new ClearData();
            clear.clearTime = time ;
            clear.clearScore = score;
            newLog.cleardata.Add(clear);
            m_logdata.Add(stage,newLog);            
        }
        
        // 파일에 저장.
        SaveDataFile();
    }
    
    public void SaveFailLog(int stage)
    {
        //같은 스테이지로 계속 fail 하면 첫번째 클리어 에러 무조건증가.
        LogData newLog;
        if (m_logdata.ContainsKey(stage))
        {
            newLog = m_logdata[stage];
            newLog.allFailCount++;

            // Once any clear is recorded, later fails stop adding to this count.
            if (newLog.cleardata.Count == 0)
            {
                newLog.firstClearBeforeFailCount++;
            }
        }
        else
        {
            newLog = new LogData();
            // A first fail creates the entry with both fail counts at 1.
            newLog.allFailCount = 1;
            if (newLog.cleardata.Count == 0)
            {
                newLog.firstClearBeforeFailCount = 1;
            }

            m_logdata.Add(stage,newLog);
        }

        // 파일에 저장.
        SaveDataFile();
    }
    
    /// <summary>
    /// Replaces the in-memory log with the file contents. A missing or short file or a failed
    /// checksum leaves the log empty.
    /// </summary>
    public void LoadDataFile()
    {
        m_logdata.Clear();
        m_strFileName = "/LogData.db";

        string path = string.Empty;
        // In the Windows editor the file sits in the project's data folder; elsewhere it sits in
        // the persistent data folder.
        if(Application.platform == RuntimePlatform.WindowsEditor) 
        {
            path = Application.dataPath+m_strFileName;
        }
        else
        {
            path = Application.persistentDataPath+m_strFileName;
        }

        FileInfo info = new FileInfo(path);
        // The header is 16 bytes: 8 for the sum and 4 for each of the two padding values.
        if (!info.Exists || info.Length < sizeof(Int64)+sizeof(Int32)+sizeof(Int32))
        {
            return;
        }

        using FileStream fs = new FileStream(path,FileMode.Open,FileAccess.Read);
        if(fs == null)
            return;

        string szJson;
        BinaryReader reader=new BinaryReader(fs);
        Int64 checkRead = reader.ReadInt64();
        Int32 pakeSize = reader.ReadInt32();
        // The second read overwrites the first; both values are only skipped.
        pakeSize = reader.ReadInt32();
        byte[] B=new byte[info.Length-sizeof(Int64)-sizeof(Int32)-sizeof(Int32)];
        reader.Read(B, 0, (int)info.Length-sizeof(Int64)-sizeof(Int32)-sizeof(Int32));
        reader.Close();
        fs.Close();
        
        // Example: a stored sum of 1234 gives the key text 1234, whose UTF-16 form is 8 bytes, so
        // byte i is XORed with key byte i mod 8.
        byte[] key = Encoding.Unicode.GetBytes(checkRead.ToString());
        Int32 keyNum = 0;
        Int64 checkWrite = 0;
        for (int i = 0; i < B.Length; i++)
        {
            int tempInt = B[i];
            keyNum = key[i%key.Length];
            tempInt = tempInt ^ keyNum;
            B[i] = (byte)tempInt;
            // The sum is taken over the restored bytes, matching how SaveDataFile summed them
            // before XORing.
            checkWrite = checkWrite+B[i];
        }

        // Any mismatch, such as a changed or truncated file, leaves the log empty.
        if (checkWrite != checkRead)
        {
            return;
        }

        szJson = Encoding.Unicode.GetString(B);

        Dictionary<int, LogData> jsonList = JsonConvert.DeserializeObject<Dictionary<int, LogData>>(szJson);
        if (jsonList != null)
        {
            // A null result keeps the empty dictionary left by the Clear above.
            m_logdata = jsonList;
        }
    }

    public void SaveDataFile()
    {
        m_strFileName = "/LogData.db";

        string path = string.Empty;
        if(Application.platform == RuntimePlatform.WindowsEditor) 
        {
            path = Application.dataPath+m_strFileName;
        }
        else
        {
            path = Application.persistentDataPath+m_strFileName;
        }
        DirectoryInfo info  = new DirectoryInfo(Path.GetDirectoryName (path));
        // Creates the folder if it is missing, so the FileStream can open the path.
        info.Create();
        
        string szJson = JsonConvert.SerializeObject(m_logdata);
        byte[] B = Encoding.Unicode.GetBytes(szJson);
        
        Int64 pakeRead = 0;
        for (int i = 0; i < B.Length; i++)
        {
            // Each byte adds at most 255, so the Int64 sum stays far from overflow for any array
            // the process can hold.
            pakeRead += B[i];
        }
        byte[] key = Encoding.Unicode.GetBytes(pakeRead.ToString());
        int keyNum = (int)pakeRead;
        
        for (int i = 0; i < B.Length; i++)
        {
            int tempInt = B[i];
            keyNum = key[i%key.Length];
            tempInt = tempInt ^ keyNum;
            B[i] = (byte)tempInt;
        }
        
        using FileStream fs = new FileStream(path,FileMode.Create);
        BinaryWriter writer = new BinaryWriter(fs);
        // FileMode.Create truncates any old file, so a shorter new log leaves no stale trailing
        // bytes.
        writer.Write(pakeRead);

        // Both random values only fill the header; LoadDataFile ignores them.
        Int32 pakeSize = UnityEngine.Random.RandomRange(100000, 10000000);
        writer.Write(pakeSize);

        pakeSize = UnityEngine.Random.RandomRange(100000, 10000000);
        writer.Write(pakeSize);

        writer.Write(B,0,B.Length);
        writer.Close();
        fs.Close();
    }

    void Update()
    {
        
    }
}
