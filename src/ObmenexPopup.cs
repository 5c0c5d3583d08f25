/*
 * Shows a cross-promotion popup only when the saved max score is at least 500 and a stored play
 * counter, raised by a random 1 or 2 on each start, lands on a multiple of three; otherwise the
 * object hides itself. It then checks three Android packages one at a time. Each result handler
 * shows one object of its pair, unsubscribes itself and starts the next check. Public button
 * methods open each package's store page or hide the popup.
 */
using UnityEngine;

public class ObmenexPopup : MonoBehaviour {

	/// <summary>
	/// Each array is used as a pair that needs at least two elements: index 0 shows when the
	/// package is found, index 1 when it is not.
	/// </summary>
	public GameObject[] m_AppCheck1;
	private bool m_AppInstall_1 = false;

	public GameObject[] m_AppCheck2;
	private bool m_AppInstall_2 = false;

	public GameObject[] m_AppCheck3;
	private bool m_AppInstall_3 = false;

	// Use this for initialization
	void Start () {
		//500이상이면 작동시킵시다.
		if(SaveDataManager.m_UnitData.m_MaxScore < 500)
		{
			gameObject.SetActive(false);
			return;
		}

		// The key reads as 0 when absent. The integer RandomRange excludes its max, so it adds 1
		// or 2. From 4, adding 2 gives 6 and the popup stays; adding 1 gives 5 and it hides.
		int gameplaycnt = PlayerPrefs.GetInt("GamePlay");
		gameplaycnt += Random.RandomRange(1,3);
		PlayerPrefs.SetInt("GamePlay",gameplaycnt);

		//3번 하나 꼴로
		if(gameplaycnt%3 != 0)
		{
			gameObject.SetActive(false);
			return;
		}

		SA.Common.Pattern.Singleton<AndroidNativeUtility>.Instance.CheckIsPackageInstalled("kr.co.obmenex.stageblock");
		AndroidNativeUtility.OnPackageCheckResult += OnPackageCheckResult;


	}


	void OnPackageCheckResult (AN_PackageCheckResult res) {
		if(res.IsSucceeded) { 

			m_AppCheck1[0].SetActive(true);
			m_AppCheck1[1].SetActive(false);

			m_AppInstall_1 = true;

		} else {

			m_AppCheck1[0].SetActive(false);
			m_AppCheck1[1].SetActive(true);


		}
		

		// Unsubscribing before the next check keeps this handler from also taking the second
		// package's result.
		AndroidNativeUtility.OnPackageCheckResult -= OnPackageCheckResult;

		SA.Common.Pattern.Singleton<AndroidNativeUtility>.Instance.CheckIsPackageInstalled("com.BRARIMEX_CR2.cfg");
		AndroidNativeUtility.OnPackageCheckResult += OnPackageCheckResult_2;
	}

	void OnPackageCheckResult_2 (AN_PackageCheckResult res) {
		if(res.IsSucceeded) { 
			
			m_AppCheck2[0].SetActive(true);
			m_AppCheck2[1].SetActive(false);

			m_AppInstall_2 = true;
			
		} else {
			
			m_AppCheck2[0].SetActive(false);
			m_AppCheck2[1].SetActive(true);
			
			
		}
		
		AndroidNativeUtility.OnPackageCheckResult -= OnPackageCheckResult_2;


		SA.Common.Pattern.Singleton<AndroidNativeUtility>.Instance.CheckIsPackageInstalled("kr.co.obmenex.nyomnyum");
		AndroidNativeUtility.OnPackageCheckResult += OnPackageCheckResult_3;
		
	}

	void OnPackageCheckResult_3 (AN_PackageCheckResult res) {
		if(res.IsSucceeded) { 
			
			m_AppCheck3[0].SetActive(true);
			m_AppCheck3[1].SetActive(false);

			m_AppInstall_3 = true;
			
		} else {
			
			m_AppCheck3[0].SetActive(false);
			m_AppCheck3[1].SetActive(true);
			
			
		}
		
		// This is the last check in the chain, so no handler of this class stays subscribed.
		AndroidNativeUtility.OnPackageCheckResult -= OnPackageCheckResult_3;

		
	}
	// Update is called once per frame
	void Update () {
	
	}

	public void GoStageBlock()
	{
		Application.OpenURL("market://details?id=kr.co.obmenex.stageblock");

	}

	public void GoCrushRunner()
	{
		Application.OpenURL("market://details?id=com.BRARIMEX_CR2.cfg");
	}

	public void GoNyomnyum()
	{
		Application.OpenURL("market://details?id=kr.co.obmenex.nyomnyum");
		
	}


	public void Close()
	{
		// The popup is deactivated, not destroyed; if it is reactivated, Start does not run again.
		gameObject.SetActive(false);
	}


}
