/*
 * Creates a separate startElement object beside this one with the same position and rotation. The
 * move methods reposition that object, not this one, either to a checkpoint or back to where it
 * started.
 */
using UnityEngine;

public class StartElementController : MonoBehaviour {

	[HideInInspector]
	public Transform avatarTransform;
	
	protected Vector3 initialPosition;
	

	void Awake()
	{
		GameObject goStart = new GameObject("startElement");
		goStart.transform.parent = transform.parent;
		goStart.transform.position = transform.position;
		goStart.transform.rotation = transform.rotation;
		initialPosition = goStart.transform.position;
		avatarTransform = goStart.transform;
	}


	
	public virtual void MoveToCheckpointPosition(Vector2 position)
	{
		// Checkpoints are 2D, so z is forced to 0.
		avatarTransform.position = new Vector3(position.x, position.y, 0f);
	}
	
	public virtual void MoveToStartPosition()
	{
		avatarTransform.position = initialPosition;
	}
	
	public virtual void StartElementBegin()
	{
		
	}
}
