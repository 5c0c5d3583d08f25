/*
 * Loads the localization CSV and the unit table in Awake. The unit rows go into a static
 * dictionary keyed by idx. The instance then looks up unit or event entries and returns them
 * through ref parameters.
 */
using UnityEngine;
using System.Collections.Generic;

//unit Event

public struct STRUCT_EVENTDATA
{
	public int Event_Unit;
	public int Event_Count;
}

public struct STRUCT_UNITDATA
{
	public string obj;
	public int Price;
	public float Speed;
	public string hitObj;
	public string deathObj;
}

public class DataManager : MonoBehaviour
{

	private static DataManager m_Instance;


	
	public static DataManager Inst()
	{
		return m_Instance;
	}
	
	/// <summary>
	/// Shared by all instances. It is null until the first Awake runs and is rebuilt by each later
	/// Awake.
	/// </summary>
	public static Dictionary<int, STRUCT_UNITDATA> g_UnitData = null;
	public static List<STRUCT_EVENTDATA>	g_EventData;
	
	void Awake()
	{
		m_Instance = this;
		
		
		TextAsset asset;
		asset = Resources.Load("table/Localization") as TextAsset;
		Localization.LoadCSV(asset,false);
		int idx = 0;
		List<Dictionary<string, object>> grid =null;
		string buf=string.Empty;
		g_UnitData = new Dictionary<int, STRUCT_UNITDATA> ();
		grid = CSVReader.ReadAsset("table/Unitdata");
		for (int i=0; i< grid.Count; i++)
		{
			Dictionary<string, object> data = grid [i];
			
			
			buf = data["idx"].ToString();
			// int.Parse throws on a missing or non-numeric idx. Price and Speed use TryParse, so a
			// bad value there becomes 0 instead.
			idx = int.Parse(buf);
			STRUCT_UNITDATA SD;
			SD = new STRUCT_UNITDATA();
			SD.obj = data["obj"].ToString();
			buf = data["price"].ToString();
			int.TryParse(buf,out SD.Price);

			buf = data["Speed"].ToString();
			float.TryParse(buf,out SD.Speed);

			buf = data["hitobj"].ToString();
			SD.hitObj = buf;

			buf = data["deathobj"].ToString();
			SD.deathObj = buf;

			// Add throws if two rows share the same idx.
			g_UnitData.Add(idx, SD);
		}
	}

	/// <summary>
	/// Returns false and leaves unitdata untouched when the key is absent.
	/// </summary>
	public bool GetUnitData(int unit, ref STRUCT_UNITDATA unitdata)
	{
		if (!g_UnitData.ContainsKey(unit))
		{
			return false;
		}
		
		unitdata = g_UnitData [unit];
		return true;
	}

	public bool GetUnitEventData(int unit, ref STRUCT_EVENTDATA eventdata)
	{
		// Linear search; the first entry whose Event_Unit matches is returned.
		for(int i=0;i<g_EventData.Count;i++)
		{
			if(g_EventData[i].Event_Unit == unit)
			{
				eventdata = g_EventData[i];
				return true;
			}
		}

		return false;
	}
}
