/*
 * Serializable set of audio clips for a world's level music, end stings and bricks.
 */
using UnityEngine;

[System.Serializable]
public class WorldMusic {

	public AudioClip LevelMusicStart;
	public AudioClip LevelMusicLoop;
	public AudioClip LevelMusicEnd;
	public AudioClip LevelEndFinishOneShot;
	public AudioClip LevelEndDeathOneShot;
	public AudioClip[] WorldBricks;
}
