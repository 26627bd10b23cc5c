/*
 * Pairs a pooled GameObject with its fixed pool type.
 */
using UnityEngine;

public sealed class PoolObj {
	public GameObject Obj { get; private set; }
	public PoolObjType Type { get; private set; }

	public PoolObj(GameObject obj, PoolObjType type) {
		Obj = obj;
		Type = type;
	}
}
