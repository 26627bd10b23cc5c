using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds sizePerType inactive objects of each PoolObjType. An object is free while it is inactive,
/// so one that SpawnManager releases is free again.
/// </summary>
public sealed class PoolManager : MonoBehaviour {
	public int sizePerType = 10;

	private List<PoolObj> pool = new List<PoolObj>();
	private Lane[] lanes = { Lane.Left, Lane.MiddleLeft, Lane.Middle, Lane.MiddleRight, Lane.Right };
	private Random random = new Random();

	private void Awake() {
		foreach (PoolObjType type in Enum.GetValues(typeof(PoolObjType))) {
			for (int i = 0; i < sizePerType; i++) {
				GameObject obj = new GameObject(type.ToString());
				obj.SetActive(false);
				pool.Add(new PoolObj(obj, type));
			}
		}
	}
	private void OnEnable() {
		EventManager.AskForFreeObj += askForFreeObjHandler;
		EventManager.SpawnFreeObj += spawnFreeObjHandler;
	}
	private void OnDisable() {
		EventManager.AskForFreeObj -= askForFreeObjHandler;
		EventManager.SpawnFreeObj -= spawnFreeObjHandler;
	}
	private void askForFreeObjHandler(object sender, AskForFreeObjEventArgs e) {
		e.Obj = pool.Find(pobj => pobj.Type == e.Type && !pobj.Obj.activeSelf);
	}
	private void spawnFreeObjHandler(object sender, SpawnFreeObjEventArgs e) {
		e.LaneIni = lanes[random.Next(lanes.Length)];
	}
}
