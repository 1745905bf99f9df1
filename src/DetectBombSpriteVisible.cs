/*
 * Passes Unity's visibility callbacks for this object's renderer on to two actions that other code
 * assigns.
 */
using UnityEngine;

public class DetectBombSpriteVisible : MonoBehaviour
{
	public System.Action OnBecameVisibleAction;
	public System.Action OnBecameInvisibleAction;
	
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnBecameVisible()
	{
		OnBecameVisibleAction();
	}

	private void OnBecameInvisible()
	{
		OnBecameInvisibleAction();
	}
}
