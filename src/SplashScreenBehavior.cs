/*
 * Loads the scene at build index 1 asynchronously in place of the splash scene, then makes it the
 * active scene once loading completes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashScreenBehavior : MonoBehaviour 
{
	
	void Start () 
	{
		StartCoroutine(loadFirstScene());
	}


	// Load the first scene and make it the active one
	IEnumerator loadFirstScene() 
	{
		bool isLoading = true;

		AsyncOperation op = SceneManager.LoadSceneAsync(1,LoadSceneMode.Single);

		while (isLoading) 
		{
			if (op.isDone) {
				
				isLoading = false;

				Scene scene = SceneManager.GetSceneByBuildIndex(1);
				SceneManager.SetActiveScene(scene);
			}
			// Polls once per frame until the load reports done.
			yield return 0;
		}
	}
	
}
