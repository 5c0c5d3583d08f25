/*
 * Each frame, compares the saved ad reset time with the current time. Before that time, it swaps
 * the play button for a wait button whose label counts down. Afterward it swaps them back.
 */
using System;
using UnityEngine;

public class GoldAddADSCheck : MonoBehaviour
{
	public UILabel m_GoldShopAdsWaitLabel;
	public GameObject m_GoldShopAdsPlayButton;
	public GameObject m_GoldShopAdsWaitButton;

	void Start()
	{
		m_GoldShopAdsWaitButton.SetActive(false);
		m_GoldShopAdsPlayButton.SetActive(true);
	}

	void Update()
	{
		long timeInfo = SaveDataManager.m_UnitData.m_MainAdsShowResetTime - DateTime.Now.Ticks;

		if (DateTime.Now.Ticks < SaveDataManager.m_UnitData.m_MainAdsShowResetTime)
		{
			if (m_GoldShopAdsPlayButton.active)
			{
				m_GoldShopAdsWaitButton.SetActive(true);
				m_GoldShopAdsPlayButton.SetActive(false);
			}

			// The remaining ticks become a TimeSpan, and only its minutes and seconds are
			// formatted: with 90 seconds left, the label reads "01 : 30".
			TimeSpan timeLimit = new TimeSpan(timeInfo);
			string timeStr = string.Format("{0:D2} : {1:D2}", timeLimit.Minutes, timeLimit.Seconds);

			m_GoldShopAdsWaitLabel.text = timeStr;
		}
		else if (m_GoldShopAdsPlayButton.active == false)
		{
			m_GoldShopAdsWaitButton.SetActive(false);
			m_GoldShopAdsPlayButton.SetActive(true);
		}
	}
}
