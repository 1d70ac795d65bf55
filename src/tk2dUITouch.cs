/*
 * An immutable touch record that is built either from explicit values or from a Unity Touch. Each
 * property has a private setter, so only the constructors fill it.
 */
using UnityEngine;

public struct tk2dUITouch
{
	/// <summary>
	/// Finger id constant for the mouse pointer.
	/// </summary>
	public const int MOUSE_POINTER_FINGER_ID = 9999;

	/// <summary>
	/// The call to this() zeroes the struct first; without it, the constructor could not call the
	/// auto-property setters before every field is assigned.
	/// </summary>
	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this()
	{
		phase = _phase;
		fingerId = _fingerId;
		position = _position;	
		deltaPosition = _deltaPosition;
		deltaTime = _deltaTime;
	}
	
	/// <summary>
	/// Copies all five fields from Unity's Touch.
	/// </summary>
	public tk2dUITouch( Touch touch ) : this()
	{
		phase = touch.phase;
		fingerId = touch.fingerId;
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
	}

	public TouchPhase phase { get; private set; }
	public int fingerId { get; private set; }
	public Vector2 position { get; private set; }
	public Vector2 deltaPosition { get; private set; }
	public float deltaTime { get; private set; }

	/// <summary>
	/// Joins phase, fingerId, position, deltaPosition and deltaTime with commas, using each field's
	/// own ToString.
	/// </summary>
	public override string ToString()
	{
		return phase.ToString() + "," +
			   fingerId + "," +
			   position + "," +
		 	   deltaPosition + "," +
		 	   deltaTime;
	}
}
