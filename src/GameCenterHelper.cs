/*
 * Connects the game to Play Game Services leaderboards. Awake registers the helper with the Grid
 * singleton and takes Grid's registered helper as the static instance. The static AddScore and
 * ShowLeaderboards calls use that instance's leaderboard id, so both need Awake to have run first.
 */
using UnityEngine;
using Teltavex.WorkSpacer;

public class GameCenterHelper : WorkSpacerWorker
{
	static GameCenterHelper  instance;
    
    string androidLeaderboardId = "YOUR_LEADERBOARD_ID"; //android
    
	void Awake()
	{
		if ( !PrefabSingleton<Grid>.Instance.RegisterGameCenterHelper( this ) )
		{
			// GetComponent returns the first GameCenterHelper on this object, and that component
			// is destroyed.
			var duplicateHelper = this.GetComponent<GameCenterHelper>();
			
			if ( duplicateHelper )
				Destroy( duplicateHelper );
		}

		instance = PrefabSingleton<Grid>.Instance.GameCenterHelper;
		
		WorkSpacerWorkTimeout = 1f;
    }
    
    /// <summary>
    /// Starts the service and tries to sign the player in without a prompt.
    /// </summary>
    public override void StartWorking()
	{
        //android
        print("attempt game service silent auth");
        Prime31.PlayGameServices.init("YOUR_PLAY_GAMES_CLIENT_ID", true, true, true);
        Prime31.PlayGameServices.attemptSilentAuthentication();

    }
	
	public static void AddScore( int score )
	{
		print ("report " + score + " to " + instance.androidLeaderboardId);
        Prime31.PlayGameServices.submitScore(instance.androidLeaderboardId, score, string.Empty);

    }
	
	public static void ShowLeaderboards()
	{
	    print ("show leaderboards");
		    Prime31.PlayGameServices.showLeaderboard(instance.androidLeaderboardId);
	}
}
