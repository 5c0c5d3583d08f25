/*
 * Shows one entry of the other-games list. InitData fetches the entry at its index from
 * ObmenexGames and shows its name and icon. A click opens the store page on the current platform,
 * formatting the entry's store id into the matching URL.
 */
using UnityEngine;

public class GamelistItem : MonoBehaviour
{
	public UILabel m_NameLabel;
	public UISprite m_Icon;

	Global.OBMENEX_GAMES_DATA m_Data;
	/// <summary>
	/// -1 means InitData has not run yet, so OnEnable only refreshes labels once an index has been
	/// assigned.
	/// </summary>
	int m_nIndex = -1;

	const string AND_URL = "market://details?id={0}";
	const string IOS_URL = "http://itunes.apple.com/app/id{0}?mt=8";

	public void InitData(int index)
	{
		m_NameLabel.text = string.Empty;

		m_nIndex = index;
		m_Data = ObmenexGames.Instance().GetGamesData(m_nIndex);

		DataUpdate();
	}

	void DataUpdate()
	{
		if (m_Data == null) return;

		m_NameLabel.text = m_Data.name;
		m_Icon.spriteName = m_Data.iconName;
	}

	void OnEnable()
	{
		if (m_nIndex != -1)
		{
			DataUpdate();
		}
	}

	void OnClick()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			Application.OpenURL(string.Format(IOS_URL, m_Data.iosUrl));
		else
			Application.OpenURL(string.Format(AND_URL, m_Data.andUrl));
	}
}
