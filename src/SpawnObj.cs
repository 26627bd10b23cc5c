using System;

/// <summary>
/// One entry of SpawnManager's spawnList: where its type spawns first and how far apart after that.
/// Each checkpoint crossing takes distDecrease off the distance, down to minSpawnDist.
/// </summary>
[Serializable]
public sealed class SpawnObj {
	public PoolObjType type;
	public int priority;
	public float firstSpawnPos;
	public float spawnDist;
	public float distDecrease;
	public float minSpawnDist;

	private float dist;

	public int Priority {
		get { return priority; }
	}
	public float NextSpawnPos { get; private set; }

	public void Reset() {
		NextSpawnPos = firstSpawnPos;
		dist = spawnDist;
	}
	public void UpdateNextSpawn(float from) {
		NextSpawnPos = from + dist;
	}
	public void UpdateNextSpawn() {
		UpdateNextSpawn(NextSpawnPos);
	}
	public void InitAfterIgnore(float playerPos) {
		UpdateNextSpawn(playerPos);
	}
	public void UpdateDist() {
		dist = Math.Max(minSpawnDist, dist - distDecrease);
	}
}
