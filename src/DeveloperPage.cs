/*
 * Developer panel for editing stage maps. It toggles map save mode, resets the current or next
 * line, resets or saves the map file through LoadMapData, and restarts the game through
 * GameManger. Its labels and buttons follow Global and LoadMapData state.
 */
using UnityEngine;

public class DeveloperPage : MonoBehaviour {

	public UILabel _text;
	public UILabel _SaveText;
	public UILabel _stageText;

	public GameObject savefileBtn;

	public GameObject resetcur;
	public GameObject resetnext;
	public GameObject allReset;

	public UILabel _groupText;
	public UIInput _groupInput;


	/// <summary>
	/// Assigned in Awake. Init calls Awake again to re-register this instance and refresh the
	/// save-mode labels.
	/// </summary>
	private static DeveloperPage	_Instance = null;

	public static DeveloperPage Instance()
	{
		return _Instance;
	}
	
	void Awake()
	{
		_Instance = this;
		SetSaveMode();
	}
	
	public void Init()
	{
		Awake ();
	}

	public void OpenPage()
	{
		_stageText.text = Global.Instance.m_SelectStage.ToString ();

		SetSaveFileBtnStage ();
	}


	/// <summary>
	/// The save button shows only while LoadMapData reports unsaved changes. The all-reset button
	/// shows only when a saved map file exists.
	/// </summary>
	public void SetSaveFileBtnStage()
	{
		if (LoadMapData.Instance ().isChangeFile) {
			savefileBtn.SetActive(true);
		}else{
			savefileBtn.SetActive(false);
		}


		if (LoadMapData.Instance ().isFileExists) {
			_text.text = "File Exist";
			allReset.SetActive(true);
		}else{
			_text.text = "File Not Exist";
			allReset.SetActive(false);
		}



	}

	void ResetMap()
	{
		Global.Instance.isClearStage = false;
		LoadMapData.Instance ().ResetSaveMap ();
		GameManger.Instance().GameReStart();
	}

	/// <summary>
	/// Toggles the mode first, then refreshes the labels. Leaving save mode discards the saved map
	/// changes. Entering it clears the stage-clear flag and restarts the game.
	/// </summary>
	void SaveStart()
	{
		Global.Instance.isMapSaveMode = !Global.Instance.isMapSaveMode;

		SetSaveMode ();

		if (!Global.Instance.isMapSaveMode) {
			LoadMapData.Instance().ResetSaveMap();
		}
		else {
			Global.Instance.isClearStage = false;
			GameManger.Instance().GameReStart();
		}
	}

	void SetSaveMode()
	{
		// The label names the action the button will perform, so it reads "SaveMode Off" while
		// save mode is on.
		if(Global.Instance.isMapSaveMode)
		{
			_SaveText.text = "SaveMode Off";
			resetcur.SetActive(true);
			resetnext.SetActive(true);
		}else{
			_SaveText.text = "SaveMode On";
			resetcur.SetActive(false);
			resetnext.SetActive(false);
		}
	}

	void ResetCur()
	{
		// An empty or non-numeric group draws one, as addList does for -1.
		int number = int.TryParse(_groupInput.value, out number) ? number : -1;
		GameManger.Instance().ResetLine (Global.Instance.CurStepIndex,number);
	}

	void ResetNext()
	{
		// An empty or non-numeric group draws one, as addList does for -1.
		int number = int.TryParse(_groupInput.value, out number) ? number : -1;
		// Same as ResetCur but targets the step after the current one.
		GameManger.Instance().ResetLine (Global.Instance.CurStepIndex+1,number);
	}

	public void AllReset()
	{
		Global.Instance.isClearStage = false;
		LoadMapData.Instance().AllResetSaveMap();
		GameManger.Instance().GameReStart();
	}

	/// <summary>
	/// After writing the file, save mode is switched off and the labels are updated before the
	/// panel closes.
	/// </summary>
	void SaveFile()
	{
		LoadMapData.Instance().SaveFile();

		if (Global.Instance.isMapSaveMode) {
			Global.Instance.isMapSaveMode = false;
			SetSaveMode();		
		}

		Close ();
	}




	void Close()
	{
		GameManger.Instance ().CloseDeveloper ();
	}
	
	void Update()
	{

	}






}
