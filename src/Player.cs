using UnityEngine;

/// <summary>
/// The player's car. NewLane is the lane it is in or moving to.
/// </summary>
public sealed class Player : MonoBehaviour {
	public Lane NewLane { get; set; } = Lane.Middle;
}
