/*
 * Keeps a static handle to the latest awoken instance and its game direction.
 */
using UnityEngine;

public sealed class CoreConfig : MonoBehaviour {
	public static CoreConfig Instance { get; private set; }

	public GameDirection gameDirection;

	private void Awake() {
		Instance = this;
	}
}
