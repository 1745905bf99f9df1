/*
 * Pairs a character's saved data with its avatar animation controller.
 */
using UnityEngine;

public class CharacterInfo : MonoBehaviour{
	public CharacterInfoSerialisable CharacterInfoSerialisable;
	public RuntimeAnimatorController CharacterAvatarAnimation;
}
