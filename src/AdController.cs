using UnityEngine;
using System.Collections;
using Heyzap;


public class AdController : Teltavex.WorkSpacer.WorkSpacerWorker
{
	#region Constants
	
	private const string HEYZAP_PUBLISHER_ID = "YOUR_HEYZAP_PUBLISHER_ID";
	
	#endregion
	
	
	#region IVars
	
	// The current instance of the AdController
	public static AdController instance;
	
	// The amount of coins earned by watching a full incentivised ad. 
	// This number should be big enough to make the user make the sacrifice to watch the ad, 
	// but at the same time the user should be able to easily retry if he or she doesn't succeed at the first time

	public int coinsToRetry;
	
	// The amount of new plays the player needs to have before seeing the first ad
	public int playsBeforeFirstAd = 5;

	// The amount of new plays the player needs to have between ads
	public int playsBetweenAds = 5;

	// The amount of coins earned by watching the entire incentivised ad
	public int coinsForIncentivised = 10;
	
	[Space(10)]
	public string adConditionsURL;
	
	[Multiline]
	public string adConditionsString;
	
	
	// A reference to SoundController
	private SoundController soundController;
	
	// A reference to GameUIController
	private GameUIController gameUIController;
	
	// A reference to the PlayerPrefsHelper
	PlayerPrefsHelper playerPrefsHelper;

	#endregion
	
	
	#region Mono-related methods
	
	
	void Awake()
	{
		// When registration returns false, this component is removed unless it is the one Grid
		// holds, and instance is left as it was.
		bool prefabExists = PrefabSingleton<Grid>.Instance.RegisterAdController(this);

		// If a prefab doesn't already exist, register this gameobject
		if (!prefabExists)
		{
			AdController adController = gameObject.GetComponent<AdController>();
			
			if (adController != null && adController != PrefabSingleton<Grid>.Instance.AdController)
			{
				Destroy(adController);
			}

			return;
		}

		instance = PrefabSingleton<Grid>.Instance.AdController;
	}
		
		
	#endregion

	
	#region WorkSpacer methods

	
	public override void StartWorking()
	{
		// playerPrefsHelper is assigned only in Start, so this must run after Start. With ads
		// removed, work is reported finished without starting the SDK or downloading settings.
		if (playerPrefsHelper.PersistentConfiguration.PurchasedRemoveAds == true)
		{
			WorkFinishedCallback();
			return;
		}
		HeyzapAds.Start(HEYZAP_PUBLISHER_ID, 0);
		if(Debug.isDebugBuild)
		 HeyzapAds.ShowMediationTestSuite();
		
		// Setup interstitial display listeners
		HZInterstitialAd.AdDisplayListener adDisplayListener = delegate(string adState, string adTag) 
		{
			if(adState.Equals("show")){
				// Ad was successfully shown!
			}
			if(adState.Equals("hide")){
				// Ad was hidden!  Ad is no longer showing.
				gameUIController.AdFinishedShowing();
				}
			if(adState.Equals("audio_starting")){
				// Ad audio is starting.  Potentially mute your game audio.
				soundController.MuteSound(true);
			}
			if(adState.Equals("audio_finished")){
				// Ad audio has finished.  Unmute your game audio.
				soundController.MuteSound(false);
			}
		};
		HZInterstitialAd.SetDisplayListener( adDisplayListener );
		
		// Setup incentivised callbacks
		HZIncentivizedAd.AdDisplayListener incentivisedListener = delegate(string adState, string adTag) 
		{ 
			print("AD CONTROLLER: incentivisedListener callback state:" + adState);
			if (adState.Equals("incentivized_result_complete")) 
			{
				gameUIController.IncentivisedAdEndedComplete(true);
				// Undoes the mute applied in ShowIncentivised.
				soundController.MuteSound(false);
			}
			// A show that fails (no ad ready) ends like an incomplete ad, so the sound comes back.
			if(adState.Equals("incentivized_result_incomplete") || adState.Equals("failed"))
			{
				gameUIController.IncentivisedAdEndedComplete(false);
				soundController.MuteSound(false);
			}
			// Any other state, including complete and incomplete results, fetches a new rewarded
			// ad so one is ready for the next request.
			if(adState != "available")
			{
				HZIncentivizedAd.Fetch();
			}
		};
		HZIncentivizedAd.SetDisplayListener(incentivisedListener);
		HZIncentivizedAd.Fetch();
		
		StartCoroutine(RetrieveAdConditions());
	}

	#endregion
	
	#region MonoBehaviour methods

	void Start()
	{
		soundController = PrefabSingleton<Grid>.Instance.SoundController;
		gameUIController = PrefabSingleton<Grid>.Instance.GameUIController;
		playerPrefsHelper = PrefabSingleton<Grid>.Instance.PlayerPrefsHelper;

		#region Json Loading

		loadLocalAdConditions();

		#endregion
	}
	#endregion Mono methods

	#region JSON coin sacrifice settings
	void loadLocalAdConditions()
	{
		// Once a download has parsed, the stored values take precedence over the bundled string.
		if (playerPrefsHelper.PersistentConfiguration.DidDownloadAdConfiguration == false)
		{
			parseJson(adConditionsString);
		}
		else
		{
			useOldValuesFromPersistenConfiguration();
		}
	}
	
	
	IEnumerator RetrieveAdConditions()
	{	
		if(Debug.isDebugBuild)
			print("AD CONTROLLER: Retrieving ad conditions from " + adConditionsURL + "...");
		
		// The changing timestamp query makes each request URL unique, so a cached response is not
		// reused.
		WWW www = new WWW(adConditionsURL + "?timestamp=" + Time.time);
		
		yield return www;
		
		// On empty or failed downloads the current values stay. WorkFinishedCallback runs on both
		// paths.
		if(www.isDone && www.text != string.Empty) // downloaded fresh values
		{
			adConditionsString = www.text;
			// A downloaded string that fails to parse clears the flag, so the next launch falls
			// back to the bundled string.
			playerPrefsHelper.PersistentConfiguration.DidDownloadAdConfiguration = parseJson(adConditionsString);
			if(Debug.isDebugBuild)
				print("AD CONTROLLER: retrieved json string:" + adConditionsString);
		}
		else if(Debug.isDebugBuild)
			print("AD CONTROLLER: Retrieve failed from " + adConditionsURL + ", using old values");
		WorkFinishedCallback();
	}
	
	
	bool parseJson(string jsonString)
	{
		bool downloadedValues = false;
		
		// Prime31 Json returns whole numbers boxed as long, so each value is unboxed to long
		// before narrowing to int. The key names must match the configuration exactly.
		var dict = Prime31.Json.jsonDecode(jsonString) as System.Collections.Generic.Dictionary<string,object>;
		
		// A null dictionary or a missing or mistyped key lands in catch. Fields assigned before
		// the failure keep their new values, but persistent settings are written only when all
		// four parse.
		try 
		{
			playsBeforeFirstAd = (int)(long)dict["playsBeforeFirstAd"];
			playsBetweenAds = (int)(long)dict["playsBetweenAds"];
			coinsForIncentivised = (int)(long)dict["coinsForIncetivisedAd"];
			coinsToRetry = (int)(long)dict["coinsToRetry"];
			
			if(Debug.isDebugBuild)
				print("AD CONTROLLER: saving values: playsBeforeFirstAd=" + playsBeforeFirstAd + " playsBetweenAds=" + playsBetweenAds + " coinsForIncentivised=" + coinsForIncentivised);
			
			playerPrefsHelper.PersistentConfiguration.PlaysBeforeFirstAd = playsBeforeFirstAd;
			playerPrefsHelper.PersistentConfiguration.PlaysBetweenAds = playsBetweenAds;
			playerPrefsHelper.PersistentConfiguration.CoinsToRetry = coinsToRetry;
			playerPrefsHelper.PersistentConfiguration.CoinsForIncentivised = coinsForIncentivised;
			downloadedValues = true;
		} 
		catch
		{
			if(Debug.isDebugBuild)
				Debug.LogError("AD CONTROLLER: e busit jsonul");
		}
		
		return downloadedValues;
	}
	
	
	void useOldValuesFromPersistenConfiguration()
	{
		playsBeforeFirstAd = playerPrefsHelper.PersistentConfiguration.PlaysBeforeFirstAd;
		playsBetweenAds = playerPrefsHelper.PersistentConfiguration.PlaysBetweenAds;
		coinsToRetry = playerPrefsHelper.PersistentConfiguration.CoinsToRetry;
		coinsForIncentivised = playerPrefsHelper.PersistentConfiguration.CoinsForIncentivised;
	}

	#endregion 

	#region Ads condition logic and public methods
	
	/// <summary>
	/// Gets the amount of plays left before we try to show an ad
	/// </summary>
	public int PlaysBeforeAd
	{
		get
		{
			int value;
			
			if(playerPrefsHelper.PersistentConfiguration.DidStartShowingAds == false)
			{
				// If the first ad hasn't been shown yet, return the amount of plays until the first ad
				value = playsBeforeFirstAd - playerPrefsHelper.PersistentConfiguration.SkippedAdsSoFar;
			}
			else
			{
				// Otherwise return the amount of plays until the next ad
				value = playsBetweenAds - playerPrefsHelper.PersistentConfiguration.SkippedAdsSoFar;
			}
			
			// Example: playsBetweenAds 5 with 7 skipped gives -2, reported as 0.
			return Mathf.Clamp(value, 0, 100);
		}
		
		set
		{
			
		}
	}
	
	
	/// <summary>
	/// Attempts to show an ad and returns a boolean of if an ad was shown or not
	/// </summary>
	/// <returns><c>true</c>, if an ad was shown, <c>false</c> otherwise.</returns>
	public bool TryToShowAd()
	{
		// If there is no ad availiable, return false
		bool isAdAvailiable = HZInterstitialAd.IsAvailable();
		
		// If the user purchased the RemoveAds IAP, disable any future ads
		isAdAvailiable &= !playerPrefsHelper.PurchasedRemoveAds;
		

		// Add one to the amount of plays
		playerPrefsHelper.PersistentConfiguration.SkippedAdsSoFar++;
		
		// If the amount of plays is greater than playsBeforeFirstAd, show an ad
		if(playerPrefsHelper.PersistentConfiguration.DidStartShowingAds == true) 
		{			
			isAdAvailiable &= playerPrefsHelper.PersistentConfiguration.SkippedAdsSoFar > playsBetweenAds;
		}
		else 
		{
			if(playerPrefsHelper.PersistentConfiguration.SkippedAdsSoFar > playsBeforeFirstAd)
				// mark the fact that the user saw the first ad
				playerPrefsHelper.PersistentConfiguration.DidStartShowingAds = true;
			
			isAdAvailiable = false;
		}
		
		if(isAdAvailiable == true)
		{
			if(Debug.isDebugBuild)
				print ("AD CONTROLLER: Showing ad...");
			// Otherwise show an ad!
			
			playerPrefsHelper.PersistentConfiguration.SkippedAdsSoFar = 0;
			
			HZInterstitialAd.Show();
		}
		else if (playerPrefsHelper.PersistentConfiguration.SkippedAdsSoFar > playsBetweenAds - 4 && HZInterstitialAd.IsAvailable() == false)
		{
			if(Debug.isDebugBuild)
				print ("AD CONTROLLER: Fetching ad...");
			// If there isn't an ad available 3 plays before the ad is supposed to show, start fetching one
			HZInterstitialAd.Fetch();
	    }
	    return isAdAvailiable;
	}


	public bool CanShowIncentivised()
	{
		return HZIncentivizedAd.IsAvailable();
	}
	#endregion
	
	#region Incentivised ad logic and public methods
	
	public void ShowIncentivised()
	{	
		HZIncentivizedAd.Show();
		
		if(Debug.isDebugBuild)
			print ("AD CONTROLLER: Show incentivised ad...");
		
		// A rewarded ad also restarts the interstitial interval.
		playerPrefsHelper.PersistentConfiguration.SkippedAdsSoFar = 0;
		soundController.MuteSound(true);
	}
	#endregion
}
