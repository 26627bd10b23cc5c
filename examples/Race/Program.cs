// The host's part: builds in code what a scene would hold, then drives a race of 30 seconds of
// frames, moving the player forward and raising CheckpointCrossing at each spawned checkpoint.
using System;
using System.Collections.Generic;
using UnityEngine;

// An active GameObject runs Awake inside AddComponent, so CoreConfig.Instance is set on this line.
new GameObject("CoreConfig").AddComponent<CoreConfig>();
Player player = new GameObject("Player").AddComponent<Player>();
new GameObject("PoolManager").AddComponent<PoolManager>();
// Opponents come first at z 0 and then every 40, 5 less per checkpoint crossing down to 20; turbos
// come every 150 from 100, and checkpoints every 400 from 300.
new GameObject("SpawnManager").AddComponent<SpawnManager>().spawnList = new List<SpawnObj> {
	new SpawnObj { type = PoolObjType.Opponent, priority = 0, firstSpawnPos = 0, spawnDist = 40, distDecrease = 5, minSpawnDist = 20 },
	new SpawnObj { type = PoolObjType.Turbo, priority = 1, firstSpawnPos = 100, spawnDist = 150, distDecrease = 0, minSpawnDist = 150 },
	new SpawnObj { type = PoolObjType.Checkpoint, priority = 2, firstSpawnPos = 300, spawnDist = 400, distDecrease = 0, minSpawnDist = 400 }
};

// printSpawn reads this, so it reports the object of the latest SpawnFreeObj.
PoolObj spawned = null;
List<float> checkpoints = new List<float>();
EventManager.SpawnFreeObj += (sender, e) => spawned = e.Obj;
EventManager.SpawnOpponent += (sender, e) => printSpawn();
EventManager.SpawnItem += (sender, e) => printSpawn();
EventManager.SpawnCheckpoint += (sender, e) => {
	printSpawn();
	checkpoints.Add(e.Pos);
};
EventManager.ReleaseObj += (sender, e) => Console.WriteLine("release {0} at z {1:0.#}", e.Obj.Type, e.Obj.Obj.transform.position.z);

GameplayData.Player = player;
GameplayData.Playing = true;
GameplayData.SpeedIniTraffic = 20;
EventManager.OnStartRace();
// The tests expect the checkpoint span to be set a frame after StartRace, so one frame runs before
// the span is printed.
Engine.RunFrame();
printSpan();
// 1500 frames of 0.02 s make 30 s; at 40 per second the player moves 0.8 a frame.
for (int frame = 0; frame < 1500; frame++) {
	player.transform.position = new Vector3(0, 0, player.transform.position.z + 40 * Time.deltaTime);
	// Only the nearest queued checkpoint is tested, so at most one crossing is raised per frame.
	if (checkpoints.Count > 0 && player.transform.position.z > checkpoints[0]) {
		checkpoints.RemoveAt(0);
		EventManager.OnCheckpointCrossing();
		printSpan();
	}
	Engine.RunFrame();
}
EventManager.OnEndRace();

void printSpawn() {
	Console.WriteLine("spawn {0} in lane x {1} at z {2:0.#}", spawned.Type, spawned.Obj.transform.position.x, spawned.Obj.transform.position.z);
}
void printSpan() {
	Console.WriteLine("checkpoint span {0:0.#} to {1:0.#}", GameplayData.CheckpointIni, GameplayData.CheckpointEnd);
}
