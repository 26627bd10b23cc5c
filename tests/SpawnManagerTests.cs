/*
 * Drives the game through its events and frames and checks what gets spawned, where, and in what
 * order. Each test calls start, which builds the four scene objects, hooks recorders onto the
 * spawn and release events and raises StartRace; frameAt then sets the player's z and runs one
 * frame. Assertions read the recorded objects and lanes, the event log, the SpawnObj entries'
 * NextSpawnPos and GameplayData. Lanes are picked at random, so expected lanes are read back from
 * the lanes list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds the scene the way the game joins it and drives it with EventManager's raisers
/// and the stand-in's frames. The game's state is static, so the tests stay in this one class,
/// which xunit runs one test at a time.
/// </summary>
public sealed class SpawnManagerTests : IDisposable {
	/// <summary>
	/// Objects that start builds, deactivated by Dispose.
	/// </summary>
	private readonly List<GameObject> scene = new List<GameObject>();
	/// <summary>
	/// Each SpawnFreeObj's object in order; lanes holds its LaneIni at the same index.
	/// </summary>
	private readonly List<PoolObj> spawned = new List<PoolObj>();
	private readonly List<Lane> lanes = new List<Lane>();
	/// <summary>
	/// One line per spawn event or release, in raise order.
	/// </summary>
	private readonly List<string> log = new List<string>();
	private SpawnObj[] list;
	private Player player;
	private int poolSize = 10;

	/// <summary>
	/// xunit builds a new instance per test while GameplayData is static, so its flags are reset
	/// here.
	/// </summary>
	public SpawnManagerTests() {
		GameplayData.Playing = true;
		GameplayData.Pause = false;
		GameplayData.TutorialActive = false;
		GameplayData.IsTurboEnabled = false;
		GameplayData.IsTurboEnding = false;
		GameplayData.SpeedIniTraffic = 0;
	}
	/// <summary>
	/// Deactivating runs each component's OnDisable, so PoolManager drops its event handlers.
	/// </summary>
	public void Dispose() {
		scene.ForEach(obj => obj.SetActive(false));
	}
	/// <summary>
	/// Distances shrink by 10 per crossing to a floor of 20: 40 becomes 30, then 20, then stays
	/// there.
	/// </summary>
	private static SpawnObj entry(PoolObjType type, int priority, float firstSpawnPos, float spawnDist) {
		return new SpawnObj { type = type, priority = priority, firstSpawnPos = firstSpawnPos, spawnDist = spawnDist, distDecrease = 10, minSpawnDist = 20 };
	}
	/// <summary>
	/// Builds the scene with the given spawnList, or an opponent, a turbo and a checkpoint entry,
	/// and starts the race.
	/// </summary>
	private void start(params SpawnObj[] entries) {
		list = entries.Length > 0 ? entries : new[] {
			entry(PoolObjType.Opponent, 0, 0, 40),
			entry(PoolObjType.Turbo, 1, 100, 200),
			entry(PoolObjType.Checkpoint, 2, 200, 300)
		};
		GameObject config = new GameObject("CoreConfig");
		config.AddComponent<CoreConfig>();
		player = new GameObject("Player").AddComponent<Player>();
		// AddComponent on an active object runs Awake at once, which would fill the pool at the
		// default size; built inactive, sizePerType is set before SetActive(true) runs Awake.
		GameObject pool = new GameObject("PoolManager");
		pool.SetActive(false);
		pool.AddComponent<PoolManager>().sizePerType = poolSize;
		pool.SetActive(true);
		GameObject spawner = new GameObject("SpawnManager");
		spawner.AddComponent<SpawnManager>().spawnList = new List<SpawnObj>(list);
		scene.AddRange(new[] { config, player.gameObject, pool, spawner });
		GameplayData.Player = player;
		// Added after the pool's handler, so LaneIni already holds its lane when recorded.
		EventManager.SpawnFreeObj += (sender, e) => {
			spawned.Add(e.Obj);
			lanes.Add(e.LaneIni);
		};
		EventManager.SpawnOpponent += (sender, e) => log.Add("Opponent " + e.Lane.Pos);
		EventManager.SpawnItem += (sender, e) => log.Add("Turbo");
		EventManager.SpawnCheckpoint += (sender, e) => log.Add("Checkpoint " + e.Pos);
		EventManager.ReleaseObj += (sender, e) => log.Add("release " + e.Obj.Type);
		EventManager.OnStartRace();
	}
	private void frameAt(float z) {
		player.transform.position = new Vector3(0, 0, z);
		Engine.RunFrame();
	}
	private List<string> places() {
		return spawned.ConvertAll(pobj => place(pobj.Obj.transform.position.x, pobj.Obj.transform.position.z));
	}
	private static string place(float x, float z) {
		return x + " " + z;
	}
	private List<string> releases() {
		return log.FindAll(line => line.StartsWith("release"));
	}

	[Fact]
	public void StartRaceResetsTheScheduleAndSetsTheCheckpointSpanAFrameLater() {
		start();
		frameAt(10);
		// The opponent due at 0 is rescheduled from the player's z: 10 + 40 = 50.
		Assert.Equal(50, list[0].NextSpawnPos);
		EventManager.OnRaceDead();
		EventManager.OnStartRace();
		Assert.Equal(0, list[0].NextSpawnPos);
		// Right after the restart the span still holds 10; it follows the player's z only after
		// the next frame.
		Assert.Equal(10, GameplayData.CheckpointIni);
		frameAt(20);
		Assert.Equal(20, GameplayData.CheckpointIni);
		Assert.Equal(310, GameplayData.CheckpointEnd);
		Assert.Equal(2, spawned.Count);
	}

	[Fact]
	public void TheDueEntryOfTheHighestPriorityTakesAFreeObjectAheadWhilePlaying() {
		start();
		GameplayData.Playing = false;
		frameAt(10);
		GameplayData.Playing = true;
		GameplayData.Pause = true;
		frameAt(10);
		Assert.Empty(spawned);
		GameplayData.Pause = false;
		frameAt(10);
		// Playing false and Pause each held spawning off; the opponent lands 100 ahead of the
		// player, at 110.
		Assert.Equal(new[] { place(lanes[0].Pos, 110) }, places());
		frameAt(210);
		frameAt(250);
		// At 210 the checkpoint, priority 2, wins and goes to the Middle lane at 310; at 250 the
		// turbo, priority 1, wins over the waiting opponent and lands at 350, after the opponent
		// at 110 is released.
		Assert.Equal(new[] { place(Lane.Middle.Pos, 310), place(lanes[2].Pos, 350) }, places().GetRange(1, 2));
		Assert.Equal(new[] { "Opponent " + lanes[0].Pos, "Checkpoint 310", "release Opponent", "Turbo" }, log);
		Assert.True(spawned[1].Obj.activeSelf && spawned[2].Obj.activeSelf);
	}

	[Fact]
	public void EveryObjectMoreThan25BehindThePlayerIsReleasedInTheSameFrame() {
		start();
		frameAt(10);
		frameAt(60);
		frameAt(186);
		// At 186 both opponents, at 110 and 160, are over 25 behind: 186 − 160 = 26.
		Assert.Equal(new[] { "release Opponent", "release Opponent" }, releases());
		Assert.Equal(new[] { place(-1000, -1000), place(-1000, -1000), place(lanes[2].Pos, 286) }, places());
		Assert.False(spawned[0].Obj.activeSelf || spawned[1].Obj.activeSelf);
		// Released objects are inactive again, and the pool hands back the first free one in
		// creation order.
		Assert.Same(spawned[0], EventManager.OnAskForFreeObj(PoolObjType.Opponent).Obj);
	}

	[Fact]
	public void ACheckpointCrossingShortensTheDistancesAndMovesTheSpanOn() {
		start();
		frameAt(210);
		frameAt(320);
		EventManager.OnCheckpointCrossing();
		Assert.Equal(320, GameplayData.CheckpointIni);
		Assert.Equal(620, GameplayData.CheckpointEnd);
		frameAt(351);
		// The crossing cut the opponent distance from 40 to 30: 351 + 30 = 381.
		Assert.Equal(381, list[0].NextSpawnPos);
	}

	[Fact]
	public void TurboReleasesPickupsAndLetsOpponentsSpawnOnTheShorterGap() {
		start(entry(PoolObjType.Turbo, 1, 0, 10), entry(PoolObjType.Opponent, 0, 1000, 1000));
		frameAt(1);
		EventManager.OnTakeTurbo(spawned[0].Obj);
		frameAt(1);
		Assert.Equal(new[] { "Turbo", "release Turbo" }, log);
		frameAt(40);
		GameplayData.IsTurboEnabled = true;
		frameAt(66);
		// With turbo on, an opponent goes in at 166 although its entry is due only at 1000, and
		// that schedule stays untouched.
		Assert.Equal(new[] { "Turbo", "release Turbo", "Turbo", "Opponent " + lanes[2].Pos, "release Turbo" }, log);
		Assert.Equal(166, spawned[2].Obj.transform.position.z);
		Assert.Equal(60, list[0].NextSpawnPos);
		Assert.Equal(1000, list[1].NextSpawnPos);
	}

	[Fact]
	public void RaceDeadStopsSpawningAndSaveMeClearsAllButCheckpointsAndResumes() {
		start(entry(PoolObjType.Checkpoint, 1, 0, 1000), entry(PoolObjType.Opponent, 0, 0, 10));
		frameAt(1);
		frameAt(40);
		EventManager.OnRaceDead();
		frameAt(80);
		Assert.Equal(2, spawned.Count);
		EventManager.OnSaveMe();
		// SaveMe releases the opponent but keeps the checkpoint active.
		Assert.Equal(new[] { "release Opponent" }, releases());
		Assert.True(spawned[0].Obj.activeSelf);
		frameAt(80);
		Assert.Equal(3, spawned.Count);
	}

	[Fact]
	public void TutorialStepsPlaceOpponentsAndTheTurboStepResumesSpawning() {
		GameplayData.TutorialActive = true;
		start();
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.Start);
		frameAt(50);
		Assert.Equal(new[] { place(Lane.Middle.Pos, 100), place(Lane.MiddleRight.Pos, 100), place(Lane.Right.Pos, 100) }, places());
		player.NewLane = Lane.Left;
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.Turbo);
		frameAt(211);
		// With the player's NewLane on Left, the Turbo step puts three opponents in that lane,
		// then a row across all five lanes, then a spawn at 311 in a recorded lane.
		Assert.Equal(new[] {
			place(Lane.Left.Pos, 200), place(Lane.Left.Pos, 208), place(Lane.Left.Pos, 216),
			place(Lane.Left.Pos, 280), place(Lane.MiddleLeft.Pos, 280), place(Lane.Middle.Pos, 280), place(Lane.MiddleRight.Pos, 280), place(Lane.Right.Pos, 280),
			place(lanes[11].Pos, 311)
		}, places().GetRange(3, 9));
		EventManager.OnEndTutorial();
		Assert.Equal(211, GameplayData.CheckpointIni);
		Assert.Equal(760, GameplayData.CheckpointEnd);
	}

	[Fact]
	public void AnExplodedOpponentIsReleasedASecondLater() {
		start(entry(PoolObjType.Opponent, 0, 0, 1000));
		frameAt(1);
		EventManager.OnOpponentExplosion(spawned[0].Obj.transform);
		// One second is 50 frames of 0.02 s, so the opponent is still active after 49 frames and
		// released on the 50th.
		for (int i = 0; i < 49; i++) {
			frameAt(1);
		}
		Assert.True(spawned[0].Obj.activeSelf);
		frameAt(1);
		Assert.False(spawned[0].Obj.activeSelf);
		Assert.Equal(new[] { "release Opponent" }, releases());
	}

	[Fact]
	public void EndRaceReleasesEverySpawnedObject() {
		start();
		frameAt(10);
		frameAt(60);
		EventManager.OnEndRace();
		Assert.Equal(new[] { "release Opponent", "release Opponent" }, releases());
		Assert.False(spawned[0].Obj.activeSelf || spawned[1].Obj.activeSelf);
	}

	[Fact]
	public void OnlyTheDueEntryOfTheHighestPriorityAndOfEqualOnesTheFirstSpawnsInAStep() {
		start(entry(PoolObjType.Checkpoint, 0, 0, 10), entry(PoolObjType.Opponent, 1, 0, 10), entry(PoolObjType.Turbo, 1, 0, 10));
		frameAt(1);
		// All three are due; the two of priority 1 outrank the checkpoint, and of those the
		// opponent, listed first, wins.
		Assert.Equal(new[] { "Opponent " + lanes[0].Pos }, log);
	}

	[Fact]
	public void ASpawnNeedsAGapOfOver30OrOver25WhileTurboRunsAndTrafficNarrowsIt() {
		start(entry(PoolObjType.Opponent, 0, 0, 0));
		frameAt(1);
		frameAt(31);
		GameplayData.IsTurboEnabled = true;
		frameAt(31);
		Assert.Equal(1, list[0].NextSpawnPos);
		GameplayData.IsTurboEnding = true;
		frameAt(57);
		frameAt(61.5f);
		Assert.Equal(61.5f, list[0].NextSpawnPos);
		GameplayData.SpeedIniTraffic = 50;
		frameAt(92);
		// Each expected z is 100 ahead of a frame's player z: 1, 31 and 61.5.
		Assert.Equal(new[] { 101, 131, 161.5f }, spawned.ConvertAll(pobj => pobj.Obj.transform.position.z));
	}

	[Fact]
	public void WithTheTypesPoolEmptyTheSpawnFailsUntilAnObjectIsReleased() {
		poolSize = 1;
		start(entry(PoolObjType.Opponent, 0, 0, 10));
		frameAt(1);
		frameAt(40);
		// The single opponent is in use, so no free one is found and the schedule stays at 1 + 10
		// = 11.
		Assert.Null(EventManager.OnAskForFreeObj(PoolObjType.Opponent).Obj);
		Assert.Equal(11, list[0].NextSpawnPos);
		frameAt(130);
		// The first frame at 130 releases the opponent at 101, 29 behind; the second frame spawns
		// it again.
		frameAt(130);
		Assert.Equal(new[] { "Opponent " + lanes[0].Pos, "release Opponent", "Opponent " + lanes[1].Pos }, log);
	}

	[Fact]
	public void WithoutACheckpointEntryTheSpanEndsAt0AndDistancesStopAtTheirFloor() {
		start(entry(PoolObjType.Opponent, 0, 0, 40));
		GameplayData.CheckpointEnd = 5;
		for (int i = 0; i < 3; i++) {
			EventManager.OnCheckpointCrossing();
		}
		// With no checkpoint entry, a crossing sets the span end to 0, overriding the 5 set above.
		Assert.Equal(0, GameplayData.CheckpointEnd);
		frameAt(1);
		// The three crossings took 40 to 30, then 20, then held it at the floor of 20: 1 + 20 =
		// 21.
		Assert.Equal(21, list[0].NextSpawnPos);
	}

	[Fact]
	public void TheTutorialKeepsSpawningPausedPushesTheCheckpointOnAndFollowsTheDirection() {
		GameplayData.TutorialActive = true;
		start();
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.Right);
		EventManager.OnStartRace();
		frameAt(50);
		Assert.Equal(2, spawned.Count);
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.Turbo);
		Assert.Equal(90, list[0].NextSpawnPos);
		Assert.Equal(650, list[2].NextSpawnPos);
		CoreConfig.Instance.gameDirection = GameDirection.Backward;
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.SlipStream1);
		CoreConfig.Instance.gameDirection = GameDirection.Static;
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.SlipStream2);
		Assert.Equal(new[] { place(Lane.Middle.Pos, 175), place(Lane.MiddleLeft.Pos, 150), place(Lane.MiddleRight.Pos, 150) }, places().GetRange(10, 3));
	}

	[Fact]
	public void NoEventReachesADisabledSpawnManagerNorAnExplosionOfAReleasedOpponent() {
		start(entry(PoolObjType.Opponent, 0, 0, 1000));
		frameAt(1);
		EventManager.OnOpponentExplosion(spawned[0].Obj.transform);
		for (int i = 0; i < 51; i++) {
			frameAt(130);
		}
		// The opponent at 101 is released by distance on the first frame at 130, and its
		// explosion, due 50 frames later, releases nothing more.
		Assert.Equal(new[] { "release Opponent" }, releases());
		scene[3].SetActive(false);
		EventManager.OnStartTutorialStep(Tutorial.TutorialStep.Start);
		// With the SpawnManager object inactive, the Start tutorial step spawns nothing.
		Assert.Single(spawned);
	}
}
