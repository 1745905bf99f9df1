/*
 * Logs the secondSC field, which test copies from a null local, before and after adding a
 * SoundController.
 */
using UnityEngine;

public class SwitchPlayerDeathSound : MonoBehaviour {

	SoundController secondSC;
	
	public void Start()
	{
		SoundController soundController =null;
		test(ref soundController);
		Debug.Log(secondSC);
		
		soundController = gameObject.AddComponent<SoundController>();
		Debug.Log(secondSC);
	}

	public void test(ref SoundController sc)
	{
		secondSC = sc;
	}
}
