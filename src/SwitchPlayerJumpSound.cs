/*
 * Cycles through jump clips on each SwitchSound call, showing the clip's name and handing the clip
 * to a SoundController.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchPlayerJumpSound : MonoBehaviour {

	public AudioClip[] sounds;
	public SoundController soundController;

	int soundIndex = 0;
	public Text text;


	public void Start()
	{
	}

	public void SwitchSound()
	{
		// Wraps to 0 past the last clip; sounds needs at least one entry.
		if( ++soundIndex > sounds.Length - 1 ) {
			soundIndex = 0;
		}

		if( text ) {
			text.text = sounds[ soundIndex ].name;
		}

		soundController.jump = sounds[ soundIndex ];
	}
}
