/*
 * Keeps the no_ads purchase state in step with Google Play billing on Android. init registers the
 * SKU, subscribes to purchase, consume and setup events, then connects. When setup succeeds,
 * product details are requested. When they arrive, the inventory sets the no-ads flag and marks
 * the manager as initialized. Successful purchases and consumes set or clear the same flag in save
 * data and Global, save the file and refresh the options ads button. Failed purchases and consumes
 * show an Android message.
 */
using UnityEngine;
using System;

public class BilingManager : MonoBehaviour {

	public const string NO_ADS = "no_ads";

	/// <summary>
	/// Becomes true only after product details come back successfully, so it stays false if the
	/// connection or the retrieval fails.
	/// </summary>
	static private bool _isInited = false;
	/// <summary>
	/// Guards init so the static event handlers are not subscribed a second time when another
	/// instance's Awake calls it again.
	/// </summary>
	static private bool ListnersAdded = false;

	#region CallBack

	static private Action<BillingResult> df;
	static private Action<BillingResult> dg; 
	static private Action<BillingResult> dh; 
	static private Action<BillingResult> di; 
	static private Action<BillingResult> dj; 
	static private Action<BillingResult> dk;

	#endregion

	void Awake() {
		init();
	}

	public static void init() {
		if(ListnersAdded)
			return;

		// The SKU is registered before Connect, ahead of the product details request that
		// OnBillingConnected makes after setup.
		AndroidInAppPurchaseManager.Client.AddProduct(NO_ADS);
		
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

		AndroidInAppPurchaseManager.Client.Connect("YOUR_BASE64_LICENSE_KEY");
		ListnersAdded = true;
		Debug.Log("---------- Init BilingManager");
	}
	
	public static void purchase(string SKU) {
		AndroidInAppPurchaseManager.Client.Purchase(SKU);
	}
	
	public static void consume(string SKU) {
		AndroidInAppPurchaseManager.Client.Consume(SKU);
	} 

	#region Callbacks

	public static bool isInited {
		get {
			return _isInited;
		} 
	}

	/// <summary>
	/// Only NO_ADS is handled: both the saved flag and Global.NoAds are set, the save file is
	/// written and the options button is refreshed. Other SKUs are ignored.
	/// </summary>
	private static void OnProcessingPurchasedProduct (GooglePurchaseTemplate purchase) 
	{
		switch(purchase.SKU)
		{                   
		case NO_ADS:
			SaveDataManager.m_UnitData.isNoAds = Global.Instance.NoAds = true;

			SaveDataManager.SaveDataFile(SaveDataManager.m_UnitData);
			OptionScene.Instance().UpdateAdsButton();
			Debug.Log("NO_ADS 있음");
			break;
		}
	}
	
	/// <summary>
	/// Clears the no-ads flag for NO_ADS. The GoogleSaveMyData call below sits outside the switch,
	/// so it runs for every consumed SKU.
	/// </summary>
	private static void OnProcessingConsumeProduct (GooglePurchaseTemplate purchase) 
	{
		switch(purchase.SKU)
		{                   
		case NO_ADS:
			SaveDataManager.m_UnitData.isNoAds = Global.Instance.NoAds = false;
			SaveDataManager.SaveDataFile(SaveDataManager.m_UnitData);
			OptionScene.Instance().UpdateAdsButton();
			Debug.Log("NO_ADS 소비함");
			break;
		}
		
			//주의
		GPSManager.Instance().GoogleSaveMyData();
	}
	
	private static void OnProductPurchased(BillingResult result) {
		if(result.IsSuccess) {
			OnProcessingPurchasedProduct(result.Purchase);
		} else {
			AndroidMessage.Create("Product Purchase Failed", result.Response.ToString() + " " + result.Message);
		}
		
		Debug.Log("Purchased Responce: " + result.Response.ToString() + " " + result.Message);
	}
	
	
	private static void OnProductConsumed (BillingResult result) {
		if(result.IsSuccess) {
			OnProcessingConsumeProduct(result.Purchase);
		} else {
			AndroidMessage.Create("Product Cousume Failed", result.Response.ToString() + " " + result.Message);
		}
		
		Debug.Log("Cousume Responce: " + result.Response.ToString() + " " + result.Message);
	}
	
	
	/// <summary>
	/// Unsubscribes first, so product retrieval is requested at most once. On failure no retrieval
	/// happens and isInited stays false.
	/// </summary>
	private static void OnBillingConnected(BillingResult result) {
		
		//unsubscribe for event
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		
		if(result.IsSuccess) {
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
		}
		
		Debug.Log("Connection Responce: " + result.Response.ToString() + " " + result.Message);
	}
	
	/// <summary>
	/// A failed retrieval leaves the inventory unread and isInited false.
	/// </summary>
	private static void OnRetrieveProductsFinised(BillingResult result) {
		//unsubscribe from event
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
		
		if(result.IsSuccess) {
			UpdateStoreData();
			_isInited = true;
		} else {
		}
	}
	#endregion
	
	private static  void UpdateStoreData() {
		UpdateNoAdsItem();
	}
	
	/// <summary>
	/// The inventory decides the result either way, so a saved true is overwritten with false when
	/// the store does not report NO_ADS as purchased.
	/// </summary>
	private static void UpdateNoAdsItem() {
		if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(NO_ADS)) {
			SaveDataManager.m_UnitData.isNoAds = Global.Instance.NoAds = true;
			Debug.Log("NO_ADS 있음");
		} else {
			SaveDataManager.m_UnitData.isNoAds = Global.Instance.NoAds = false;
			Debug.Log("NO_ADS 없음");
		}
		SaveDataManager.SaveDataFile(SaveDataManager.m_UnitData);
		OptionScene.Instance().UpdateAdsButton();
	}
	
	/// <summary>
	/// Returns an empty string when no details are available for NO_ADS.
	/// </summary>
	public static string GetPriceNoAds()
	{
		GoogleProductTemplate googleProduct = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(NO_ADS);
		
		if(googleProduct != null) {
			return googleProduct.LocalizedPrice;
		} else {
			return "";
		}
	}
}
