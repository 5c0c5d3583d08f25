/*
 * Reads a CSV table of other games and skips the row whose android id equals this app's
 * identifier. It then lays out one GamelistItem per remaining row in a three-column grid, keeping
 * table order. Items read their data back through GetGamesData, so LoadTable must run before
 * InitList, as Awake does.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObmenexGames : MonoBehaviour
{
	static ObmenexGames _Instance = null;

	public GameObject m_GameListPage;
	public UIPanel m_GameListPanel;
	public GameObject m_GameListItem;
	public UIScrollView m_GameListItemScrollView;
	public UIScrollBar m_GameListItemScrollBar;

	List<Global.OBMENEX_GAMES_DATA> m_GameListTableData = new List<Global.OBMENEX_GAMES_DATA>();

	public static ObmenexGames Instance()
	{
		return _Instance;
	}

	void Awake()
	{
		// Set before InitList, because GamelistItem.InitData reaches this object through
		// Instance().
		_Instance = this;

		m_GameListPage.SetActive(false);

		LoadTable();
		InitList();
	}

	void LoadTable()
	{
		List<Dictionary<string, object>> tableList = CSVReader.Read("table/ObmenexGames");

		for (var i = 0; i < tableList.Count; i++)
		{
			Dictionary<string, object> dic = tableList[i];
			Global.OBMENEX_GAMES_DATA DataInfo = new Global.OBMENEX_GAMES_DATA();

			string temp = dic["android"].ToString();
			DataInfo.andUrl = temp;
			if (temp.CompareTo(Application.identifier) == 0)
			{
				continue;
			}

			temp = dic["idx"].ToString();
			if (!int.TryParse(temp, out DataInfo.idx))
			{
				DataInfo.idx = 0;
			}

			temp = dic["name"].ToString();
			DataInfo.name = temp;

			temp = dic["icon"].ToString();
			DataInfo.iconName = temp;

			temp = dic["ios"].ToString();
			DataInfo.iosUrl = temp;

			m_GameListTableData.Add(DataInfo);
		}
	}



	public Global.OBMENEX_GAMES_DATA GetGamesData(int index)
	{
		// Indexes at or past the end return null, which GamelistItem handles by leaving its label
		// empty.
		if (m_GameListTableData.Count <= index)
		{
			return null;
		}

		return m_GameListTableData[index];
	}

	public void ShowAndHideList(bool isShow)
	{
		m_GameListPage.SetActive(isShow);
		if (isShow)
		{
			m_GameListItemScrollBar.value = 0;
			// Nine items fill three rows of the three-column grid; scrolling is enabled only when
			// there are more.
			if (m_GameListTableData.Count <= 9)
			{
				m_GameListItemScrollView.enabled = false;
			}
			else
			{
				m_GameListItemScrollView.enabled = true;
			}
		}
	}

	void InitList()
	{
		GameObject obj;
		Transform trans = m_GameListPanel.transform;
		Vector3 pos = new Vector3(-200f, 300f, 0f);
		float gapX = 200f;
		float gapY = 230f;

		Vector3 start = pos;
		for (int i = 0; i < m_GameListTableData.Count; i++)
		{
			obj = Instantiate(m_GameListItem, pos, Quaternion.identity) as GameObject;

			// Column is i % 3 and row is i / 3: item 4 sits at column 1, row 1, which gives local
			// position (0, 70).
			pos.x = start.x + (i % 3) * gapX;
			pos.y = start.y - ((i / 3) * gapY);

			obj.transform.parent = trans;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = pos;

			GamelistItem item = obj.GetComponent<GamelistItem>();
			item.InitData(i);
		}
	}

	// 게임 시작
	public void GameStart()
	{
		ShowAndHideList(false);
		GameManger.Instance().GameStartInit();
	}
}
