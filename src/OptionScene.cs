/*
 * Drives the option screen: Google Play login and logout, cloud save and load, the leaderboard,
 * the sound toggle, the no-ads purchase popup, and the startup loading screen with a random
 * character. Each Google operation is a coroutine. It clears Global.GoogleConnect, asks GPSManager
 * to connect or disconnect, and waits until the flag becomes true again. Save and load then wait
 * on their own completion flags. Global.OptionLoading acts as a busy flag, and most operations
 * return at once while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OptionScene : MonoBehaviour
{
	public static OptionScene _Instance;

	public UILabel m_GoogleLabel;
	public UISprite m_soundIcon;
	public UISprite m_SoundIconIOS;
	public GameObject m_Loading;
	public UILabel m_LoadingText;
	public GameObject m_LoadingCircle;

	public GameObject m_StartLoading;
	public UILabel m_StartLoadingText;
	public UILocalize m_StartCharName;
	public GameObject m_StartCharRoot;

	public GameObject NoAdsPopup;
	public UILabel NoAdsMsg;
	public GameObject _Btn_NoAds;
	public UILabel _NoAdsLabel;
	public UILabel _NoAdsLabelOS;
	bool _isBuyItem;
	bool _isButtonUpdate;

	public static OptionScene Instance()
	{
		return _Instance;
	}

	void Awake()
	{
		_Instance = this;

		SetGoogleState();
		SetSound();

		_Btn_NoAds.SetActive(false);

	}
	/// <summary>
	/// Updates the button text.
	/// </summary>
	public void UpdateButtonText()
	{
		// _isButtonUpdate makes the localized button text get set on the first call only.
		if (_isButtonUpdate)
			return;
		_isButtonUpdate = true;
		_NoAdsLabel.text = Localization.Get("noads");
		_NoAdsLabelOS.text = Localization.Get("noads");
	}
	public void UpdateAdsButton()
	{
		if (Global.Instance.NoAds)
			_Btn_NoAds.SetActive(false);
		else
			_Btn_NoAds.SetActive(true);

		// _isBuyItem is set by NoAdsBuyItem, so the popup closes on the first UpdateAdsButton call
		// after a purchase starts.
		if (_isBuyItem)
		{
			_isBuyItem = false;
			NoAdsPopup.SetActive(false);
		}
	}
	public void onClick_NoAds()
	{
		if (Global.Instance.NoAds)
            return;

		GameManger.Instance().CloseOption();

		NoAdsPopup.SetActive(true);
		NoAdsMsg.text = Localization.Get("BuyItem");
		NoAdsMsg.text +=BilingManager.GetPriceNoAds();
	}
	public void NoAdsCancel()
	{
		NoAdsPopup.SetActive(false);
		// Reopens the options screen that onClick_NoAds closed.
		GameManger.Instance().OpenOption();
	}

	public void NoAdsBuyItem()
	{
		_isBuyItem = true;
		BilingManager.purchase("no_ads");
	}
	public void AutoLogin(Action callback)
	{
		if (SaveDataManager.m_UnitData.m_GoogleLogin != 0)
		{
			// While another Google operation runs, the callback is invoked immediately without
			// waiting for it.
			if (Global.Instance.OptionLoading)
			{
				if (callback != null)
				{
					callback();
				}
			}
			else
			{
				Global.Instance.OptionLoading = true;
				StartCoroutine(GoogleAutoLogin(callback));
			}
		}
		else if (callback != null)
		{
			callback();
		}
	}

	IEnumerator GoogleAutoLogin(Action callback)
	{
		// Clearing the flag before Connect makes the wait below end only once it is set true again
		// after this request.
		Global.Instance.GoogleConnect = false;
		GPSManager.Instance().Connect();

		while (!Global.Instance.GoogleConnect) yield return null;

		SetGoogleState();

		Debug.Log("GoogleAutoLogin End");
		Global.Instance.OptionLoading = false;
		if (callback != null)
		{
			callback();
		}
	}

	public void GoogleLoginOut()
	{
		if (Global.Instance.OptionLoading) return;

		Global.Instance.OptionLoading = true;

		StartCoroutine("GoogleChangeState");
	}

	IEnumerator GoogleChangeState()
	{
		Loading(true, "LOADING..");

		Global.Instance.GoogleConnect = false;
		// A stored login value of 0 means connect, any other value means disconnect; both paths
		// wait on the same GoogleConnect flag.
		if (SaveDataManager.m_UnitData.m_GoogleLogin == 0) // 로그인
		{
			GPSManager.Instance().Connect();
		}
		else
		{
			GPSManager.Instance().Disconnect();
		}

		while (!Global.Instance.GoogleConnect) yield return null;

		SetGoogleState();

		Debug.Log("GoogleChangeState End");
		Global.Instance.OptionLoading = false;
		Loading(false);
	}

	void SetGoogleState()
	{
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
		{
			m_GoogleLabel.text = "Google Logout";
		}
		else
		{
			m_GoogleLabel.text = "Google Login";
		}
	}

	/// <summary>
	/// 세이브
	/// </summary>
	public void SaveData()
	{
		if (Global.Instance.OptionLoading) return;

		Global.Instance.OptionLoading = true;

		Loading(true, "SAVE DATA..", true);

		StartCoroutine("GoogleGameSaveData");
	}

	/// <summary>
	/// 세이브 없이 저장
	/// </summary>
	public void AutoSave()
	{
		// Runs the same coroutine as SaveData but never shows the overlay; the coroutine still
		// calls Loading(false) when it ends.
		if (Global.Instance.OptionLoading) return;

		Global.Instance.OptionLoading = true;

		StartCoroutine("GoogleGameSaveData");
	}

	IEnumerator GoogleGameSaveData()
	{
		Global.Instance.GoogleGameSaveComplete = false;

		Global.Instance.GoogleConnect = false;
		GPSManager.Instance().Connect();

		while (!Global.Instance.GoogleConnect) yield return null;

		Debug.Log("GoogleGameSaveData");
		// When not connected, nothing is saved, but the busy flag and overlay are still cleared
		// below.
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
		{
			GPSManager.Instance().GoogleSaveMyData();
			
			while (!Global.Instance.GoogleGameSaveComplete) yield return null;
		}

		Debug.Log("게임 데이터 저장 완료...");
		SetGoogleState();
		Global.Instance.OptionLoading = false;
		Loading(false);
	}

	public void LoadSaveData()
	{
		if (Global.Instance.OptionLoading) return;

		Global.Instance.OptionLoading = true;

		StartCoroutine("GoogleGameLoadData");
	}

	IEnumerator GoogleGameLoadData()
	{
		Loading(true, "LOAD DATA..", true);

		Global.Instance.GoogleGameLoadComplete = false;

		Global.Instance.GoogleConnect = false;
		GPSManager.Instance().Connect();

		while (!Global.Instance.GoogleConnect) yield return null;

		Debug.Log("GoogleGameLoadData");
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
		{
			GPSManager.Instance().LoadSavedGames();

			while (!Global.Instance.GoogleGameLoadComplete) yield return null;
		}

		SetGoogleState();

		// Runs whether or not a cloud load happened, so the selected stage follows whatever max
		// stage the save data holds now.
		Global.Instance.m_SelectStage = SaveDataManager.m_UnitData.m_MaxStage;

		GameManger.Instance().GameLoadDataComplete();

		Debug.Log("GoogleGameLoadData End");
		Global.Instance.OptionLoading = false;
		Loading(false);
	}

	public void ShowLeaderBoard()
	{
		Debug.Log("ShowLeaderBoard");

		StartCoroutine(OnShowLeaderBoard());
	}

	IEnumerator OnShowLeaderBoard()
	{
		// Follows the same connect-and-wait step as the other coroutines, but does not check or
		// set OptionLoading.
		Loading(true, "LOADING");

		Global.Instance.GoogleConnect = false;
		GPSManager.Instance().Connect();

		while (!Global.Instance.GoogleConnect) yield return null;

		GPSManager.Instance().OnShowLeaderBoard();


		Loading(false);
	}

	public void ChangeSound()
	{
		// Flips the stored setting, refreshes the icons and game sound through SetSound, then
		// writes the save data.
		SaveDataManager.m_UnitData.isSoundOn = !SaveDataManager.m_UnitData.isSoundOn;

		SetSound();

		SaveDataManager.Instance().SaveData();
	}

	void SetSound()
	{
		if (SaveDataManager.m_UnitData.isSoundOn)
		{
			// Sprite names are the base name plus On or Off, for both the normal and the iOS icon.
			m_soundIcon.spriteName = string.Format("{0}On", m_soundIconName);
			m_SoundIconIOS.spriteName = string.Format("{0}On", m_soundIconName);
		}
		else
		{
			m_soundIcon.spriteName = string.Format("{0}Off", m_soundIconName);
			m_SoundIconIOS.spriteName = string.Format("{0}Off", m_soundIconName);
		}

		GameManger.Instance().SoundChange();
	}

	public void Loading(bool isOpen, string strText = "", bool isCircle = false)
	{
		m_Loading.SetActive(isOpen);
		m_LoadingText.text = strText;
		m_LoadingCircle.SetActive(isCircle);
	}

	static string m_soundIconName = "icon_sound";

	public void StartLoadingText(string text)
	{
		m_StartLoadingText.text = text;
	}

	public void StartLoading(bool isOpen)
	{

		if (!isOpen)
		{
			m_StartLoading.SetActive(false);
			// Hiding destroys the character created by the most recent StartLoading(true).
			FN.DestroyObject(m_StartLoadingObj, false);
		}
		else
		{
			m_StartLoading.SetActive(true);

			// Integer Random.Range excludes its upper bound, so index runs from 1 to MAX_UNIT,
			// which is 16.
			int index = UnityEngine.Random.Range(0, Global.MAX_UNIT) + 1;

			STRUCT_UNITDATA data = new STRUCT_UNITDATA();
			DataManager.Inst().GetUnitData(index , ref data);
		
			GameObject obj = ResourcesManager.Load(string.Format("unit/{0}", data.obj));
			m_StartLoadingObj = FN.CreateGameObject(m_StartCharRoot.transform, obj, new Vector3(0f, 0f, 0f), Vector3.zero, false);

			Unit _unit = m_StartLoadingObj.GetComponent<Unit>();
			_unit.UnitStop();
			_unit.SetTimeScale(0f);

			_unit.m_Trans.localScale = new Vector3(120f, 120f, 0f);
			
			MeshRenderer[] _mr = m_StartLoadingObj.GetComponentsInChildren<MeshRenderer>();
			for(int i = 0; i < _mr.Length; i++)
			{
				// A sorting order of 10 draws these meshes above renderers with a lower order in
				// the same sorting layer.
				_mr[i].sortingOrder = 10;
			}

			m_StartLoadingObj.SetActive (true);

			// The unit's obj string doubles as the localization key, and broadcasting OnLocalize
			// refreshes the name label right away.
			m_StartCharName.key = data.obj;
			m_StartCharName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
	}

	GameObject m_StartLoadingObj = null;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F1))
		{
			// Pressing F1 consumes the no_ads purchase through BilingManager.
			BilingManager.consume("no_ads");
		}
	}
}
