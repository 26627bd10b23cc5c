/*
 * Keeps a stream of pooled track objects (opponents, turbo items, checkpoints) appearing a fixed
 * distance ahead of the player and returns them to the pool once they are passed, collected or
 * exploded. Each fixed step, checkSpawn gathers the due entries of spawnList, picks the one with
 * the highest priority and places it through spawn, which gets a free object and its lane from
 * EventManager listeners. Update then walks spawnedObjs and releases what is behind, forced or
 * cleared by turbo. Race, tutorial, death and save-me events switch automatic spawning off and on
 * through ignoreSpawn, and the tutorial places fixed lane patterns by hand. lastSpawnPos is shared
 * by every path and sets the spacing between objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class SpawnManager : MonoBehaviour {
	/// <summary>
	/// Spawn settings per object type, public so Unity serializes them. The first entry of a type
	/// is the one getSpawnObj and getCheckpointEnd use, and the list order breaks priority ties in
	/// checkSpawn.
	/// </summary>
	public List<SpawnObj> spawnList;

	/// <summary>
	/// Scratch list refilled and cleared within a single checkSpawn call, kept as a field so no new
	/// list is allocated each step.
	/// </summary>
	private List<SpawnObj> wantToSpawn = new List<SpawnObj>();
	/// <summary>
	/// Objects placed by spawn and not yet released. Only entries in this list are ever moved back
	/// to defaultPos.
	/// </summary>
	private List<PoolObj> spawnedObjs = new List<PoolObj>();

	/// <summary>
	/// GameObjects to release on the next checkRelease pass. Entries are removed again in
	/// removeReleasedObj and cleared by releaseAll.
	/// </summary>
	private List<GameObject> forceReleaseObjs = new List<GameObject>();

	/// <summary>
	/// Parking spot for released objects, far from the track.
	/// </summary>
	private Vector3 defaultPos = new Vector3(-1000, -1000, -1000);
	/// <summary>
	/// How far ahead of the player's z new objects are placed.
	/// </summary>
	private float spawnDist = 100;
	private float checkpointEndOffset = 10;
	/// <summary>
	/// Z of the newest spawn. checkSpawn moves it forward with traffic speed, and canSpawn measures
	/// the gap from it.
	/// </summary>
	private float lastSpawnPos;
	/// <summary>
	/// While true, FixedUpdate skips checkSpawn, so only the tutorial handler places objects.
	/// </summary>
	private bool ignoreSpawn;

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the static events from calling a
	/// disabled manager.
	/// </summary>
	private void OnEnable() {
		addListeners();
	}
	private void OnDisable() {
		removeListeners();
	}
	private void addListeners() {
		EventManager.StartRace += startRaceHandler;
		EventManager.EndRace += endRaceHandler;
		EventManager.CheckpointCrossing += checkpointCrossingHandler;
		EventManager.TakeTurbo += takeTurboHandler;
		EventManager.RaceDead += raceDeadHandler;
		EventManager.SaveMe += saveMeHandler;
		EventManager.StartTutorialStep += startTutorialStepHandler;
		EventManager.EndTutorial += endTutorialHandler;
		EventManager.OpponentExplosion += opponentExplosionHandler;
	}
	private void removeListeners() {
		EventManager.StartRace -= startRaceHandler;
		EventManager.EndRace -= endRaceHandler;
		EventManager.CheckpointCrossing -= checkpointCrossingHandler;
		EventManager.TakeTurbo -= takeTurboHandler;
		EventManager.RaceDead -= raceDeadHandler;
		EventManager.SaveMe -= saveMeHandler;
		EventManager.StartTutorialStep -= startTutorialStepHandler;
		EventManager.EndTutorial -= endTutorialHandler;
		EventManager.OpponentExplosion -= opponentExplosionHandler;
	}
	private void startRaceHandler(object sender, StartRaceEventArgs e) {
		lastSpawnPos = 0;
		resetSpawnList();
		// During the tutorial ignoreSpawn is left as it is, so the tutorial steps keep control of
		// spawning.
		if (!GameplayData.TutorialActive) {
			ignoreSpawn = false;
		}
		// The checkpoint window is computed one frame later rather than here.
		StartCoroutine(initCheckpointDistance());
	}
	private void endRaceHandler(object sender, EventArgs e) {
		releaseAll();
	}
	private void endTutorialHandler(object sender, EventArgs e) {
		updateCheckpointDistance();
	}
	/// <summary>
	/// Each tutorial step turns off automatic spawning and places opponents in fixed lanes ahead of
	/// the player. Backward adds 25 units, Forward adds 50 on later steps, Static uses spawnDist
	/// alone. Every spawn call writes lastSpawnPos, so after this handler it holds the last placed
	/// z.
	/// </summary>
	private void startTutorialStepHandler(object sender, StartTutorialStepEventArgs e) {
		if (e.Step == Tutorial.TutorialStep.Start) {
			startIgnoreSpawn();
			if (CoreConfig.Instance.gameDirection == GameDirection.Forward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.Middle);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.MiddleRight);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.Right);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Backward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 25, ref lastSpawnPos, Lane.Middle);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 25, ref lastSpawnPos, Lane.MiddleRight);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 25, ref lastSpawnPos, Lane.Right);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Static) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.Middle);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.MiddleRight);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.Right);
			}
		}
		else if (e.Step == Tutorial.TutorialStep.Right) {
			startIgnoreSpawn();
			if (CoreConfig.Instance.gameDirection == GameDirection.Forward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 50, ref lastSpawnPos, Lane.MiddleLeft);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 50, ref lastSpawnPos, Lane.Left);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Backward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 25, ref lastSpawnPos, Lane.MiddleLeft);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 25, ref lastSpawnPos, Lane.Left);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Static) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.MiddleLeft);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.Left);
			}
		}
		else if (e.Step == Tutorial.TutorialStep.SlipStream1) {
			startIgnoreSpawn();
			if (CoreConfig.Instance.gameDirection == GameDirection.Forward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 50, ref lastSpawnPos, Lane.Middle);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Backward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 25, ref lastSpawnPos, Lane.Middle);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Static) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.Middle);
			}
		}
		else if (e.Step == Tutorial.TutorialStep.SlipStream2) {
			startIgnoreSpawn();
			if (CoreConfig.Instance.gameDirection == GameDirection.Forward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 50, ref lastSpawnPos, Lane.MiddleLeft);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 50, ref lastSpawnPos, Lane.MiddleRight);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Backward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 25, ref lastSpawnPos, Lane.MiddleLeft);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 25, ref lastSpawnPos, Lane.MiddleRight);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Static) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.MiddleLeft);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist, ref lastSpawnPos, Lane.MiddleRight);
			}
		}
		else if (e.Step == Tutorial.TutorialStep.Turbo) {
			// Spawning is turned back on with a reset, which moves lastSpawnPos to the player's z
			// before the final pattern is laid down.
			cancelIgnoreSpawn(true);
			// Three turbo items 8 units apart in the player's target lane, e.g. player z 200 gives
			// 350, 358 and 366, followed by a full wall of five opponents further ahead.
			spawn(getSpawnObj(PoolObjType.Turbo), GameplayData.Player.transform.position.z + spawnDist + 50, ref lastSpawnPos, GameplayData.Player.NewLane);
			spawn(getSpawnObj(PoolObjType.Turbo), GameplayData.Player.transform.position.z + spawnDist + 58, ref lastSpawnPos, GameplayData.Player.NewLane);
			spawn(getSpawnObj(PoolObjType.Turbo), GameplayData.Player.transform.position.z + spawnDist + 66, ref lastSpawnPos, GameplayData.Player.NewLane);
			if (CoreConfig.Instance.gameDirection == GameDirection.Forward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 130, ref lastSpawnPos, Lane.Left);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 130, ref lastSpawnPos, Lane.MiddleLeft);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 130, ref lastSpawnPos, Lane.Middle);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 130, ref lastSpawnPos, Lane.MiddleRight);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 130, ref lastSpawnPos, Lane.Right);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Backward) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 180, ref lastSpawnPos, Lane.Left);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 180, ref lastSpawnPos, Lane.MiddleLeft);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 180, ref lastSpawnPos, Lane.Middle);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 180, ref lastSpawnPos, Lane.MiddleRight);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 180, ref lastSpawnPos, Lane.Right);
			}
			else if (CoreConfig.Instance.gameDirection == GameDirection.Static) {
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 80, ref lastSpawnPos, Lane.Left);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 80, ref lastSpawnPos, Lane.MiddleLeft);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 80, ref lastSpawnPos, Lane.Middle);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 80, ref lastSpawnPos, Lane.MiddleRight);
				spawn(getSpawnObj(PoolObjType.Opponent), GameplayData.Player.transform.position.z + spawnDist + 80, ref lastSpawnPos, Lane.Right);
			}
		}
	}
	/// <summary>
	/// Each crossing updates every spawn entry and then opens a new checkpoint window from the
	/// player's current z.
	/// </summary>
	private void checkpointCrossingHandler(object sender, EventArgs e) {
		updateDifficulty();
		updateCheckpointDistance();
	}
	private void updateDifficulty() {
		for (int i = 0; i < spawnList.Count; i++) {
			spawnList[i].UpdateDist();
		}
	}
	private void takeTurboHandler(object sender, TakeTurboEventArgs e) {
		// Releases are deferred to checkRelease so the object leaves the track in Update and not
		// inside the event.
		forceReleaseObjs.Add(e.TurboObj);
	}
	private void startIgnoreSpawn() {
		ignoreSpawn = true;
	}
	/// <summary>
	/// With reset true, initAfterIgnore rebases lastSpawnPos and every spawn entry onto the
	/// player's z, so the pause does not leave old positions in place.
	/// </summary>
	private void cancelIgnoreSpawn(bool reset) {
		ignoreSpawn = false;
		if (reset) {
			initAfterIgnore();
		}
	}
	/// <summary>
	/// Returns the first entry of the type, or null if spawnList has none. spawn would then fail on
	/// null.
	/// </summary>
	private SpawnObj getSpawnObj(PoolObjType type) {
		for (int i = 0; i < spawnList.Count; i++) {
			if (spawnList[i].type == type) {
				return spawnList[i];
			}
		}
		return null;
	}
	private IEnumerator initCheckpointDistance() {
		// Resumes next frame, after the rest of this frame's StartRace handling has run.
		yield return 0;
		updateCheckpointDistance();
	}
	private void updateCheckpointDistance() {
		GameplayData.CheckpointIni = GameplayData.Player.transform.position.z;
		GameplayData.CheckpointEnd = getCheckpointEnd();
	}
	/// <summary>
	/// Example: a checkpoint next due at 400 is placed near 400 + 100 and gives an end of 510.
	/// Returns 0 if no checkpoint entry exists.
	/// </summary>
	private float getCheckpointEnd() {
		for (int i = 0; i < spawnList.Count; i++) {
			if (spawnList[i].type == PoolObjType.Checkpoint) {
				return spawnList[i].NextSpawnPos + spawnDist + checkpointEndOffset;
			}
		}
		return 0;
	}
	private void initAfterIgnore() {
		lastSpawnPos = GameplayData.Player.transform.position.z;
		for (int i = 0; i < spawnList.Count; i++) {
			spawnList[i].InitAfterIgnore(GameplayData.Player.transform.position.z);
			// In the tutorial the checkpoint entry also gets its next spawn moved on after the
			// reset.
			if (spawnList[i].type == PoolObjType.Checkpoint && GameplayData.TutorialActive) {
				spawnList[i].UpdateNextSpawn();
			}
		}
	}
	private void FixedUpdate() {
		if (GameplayData.Playing && !GameplayData.Pause && !ignoreSpawn) {
			checkSpawn();
		}
	}
	/// <summary>
	/// Only one object is placed per fixed step. Entries that were due but lost the priority
	/// contest stay due and compete again on the next step.
	/// </summary>
	private void checkSpawn() {
		float spawnPos = GameplayData.Player.transform.position.z + spawnDist;
		// Traffic moves forward, so the last spawned object's position is moved on by its speed to
		// keep the gap check tied to where it now is.
		lastSpawnPos += GameplayData.SpeedIniTraffic * Time.deltaTime;
		if (canSpawn(spawnPos)) {
			for (int i = 0; i < spawnList.Count; i++) {
				SpawnObj spawnObj = spawnList[i];
				bool isTimeToSpawn = GameplayData.Player.transform.position.z > spawnObj.NextSpawnPos;
				// While turbo is active and not ending, opponents want to spawn on every step the
				// gap allows, whatever their NextSpawnPos.
				bool turboOpponentEnabled = GameplayData.IsTurboEnabled && !GameplayData.IsTurboEnding && spawnObj.type == PoolObjType.Opponent;
				bool turboItemEnabled = GameplayData.IsTurboEnabled && spawnObj.type == PoolObjType.Turbo;
				if (isTimeToSpawn || turboOpponentEnabled) {
					// A due turbo item during turbo does not spawn; its next spawn is just pushed
					// on.
					if (turboItemEnabled) {
						spawnObj.UpdateNextSpawn();
					}
					else {
						wantToSpawn.Add(spawnObj);
					}
				}
			}
			if (wantToSpawn.Count > 0) {
				SpawnObj chosed = null;
				int priority = -1;
				for (int i = 0; i < wantToSpawn.Count; i++) {
					SpawnObj wts = wantToSpawn[i];
					// Strict comparison, so on equal priority the earlier entry in spawnList wins.
					if (wts.Priority > priority) {
						priority = wts.Priority;
						chosed = wts;
					}
				}
				// Checkpoints always go in the middle lane. Other types take the lane chosen by
				// the SpawnFreeObj listener.
				if (chosed.type == PoolObjType.Checkpoint) {
					spawn(chosed, spawnPos, ref lastSpawnPos, Lane.Middle);
				}
				else {
					spawn(chosed, spawnPos, ref lastSpawnPos);
				}
				wantToSpawn.Clear();
			}
		}
	}
	/// <summary>
	/// Returns false without touching anything when no free pooled object is available. The ref
	/// parameter hides the field of the same name, and callers pass the field, so a success moves
	/// the shared spacing mark.
	/// </summary>
	private bool spawn(SpawnObj spawnObj, float spawnPos, ref float lastSpawnPos, Lane forceSpawnLane = null) {
		PoolObj pobj = onAskForFreeObj(spawnObj.type);
		if (pobj != null) {
			// Asked even when a lane is forced, so the listener still sees every object that is
			// placed.
			Lane spawnLane = onSpawnFreeObj(pobj);
			// Lane is compared with null, so the default value means no forced lane.
			if (forceSpawnLane != null) {
				spawnLane = forceSpawnLane;
			}
			pobj.Obj.transform.position = new Vector3(spawnLane.Pos, 0, spawnPos);
			pobj.Obj.transform.rotation = Quaternion.identity;
			pobj.Obj.SetActive(true);

			bool turboOpponentEnabled = GameplayData.IsTurboEnabled && !GameplayData.IsTurboEnding && spawnObj.type == PoolObjType.Opponent;
			// During active turbo an opponent's next spawn is left unchanged, which keeps
			// opponents due on every step.
			if (!turboOpponentEnabled) {
				spawnObj.UpdateNextSpawn(GameplayData.Player.transform.position.z);
			}
			if (spawnObj.type == PoolObjType.Opponent) {
				EventManager.OnSpawnOpponent(spawnLane);
			}
			else if (spawnObj.type == PoolObjType.Turbo) {
				EventManager.OnSpawnItem();
			}
			else if (spawnObj.type == PoolObjType.Checkpoint) {
				EventManager.OnSpawnCheckpoint(spawnPos);
			}
			spawnedObjs.Add(pobj);
			lastSpawnPos = spawnPos;
			return true;
		}
		return false;
	}
	private PoolObj onAskForFreeObj(PoolObjType type) {
		AskForFreeObjEventArgs e = EventManager.OnAskForFreeObj(type);
		// Null result means no listener answered or no free object; spawn treats both as failure.
		return e != null ? e.Obj : null;
	}
	private Lane onSpawnFreeObj(PoolObj pobj) {
		SpawnFreeObjEventArgs e = EventManager.OnSpawnFreeObj(pobj);
		// Falls back to the middle lane when no listener answers.
		return e != null ? e.LaneIni : Lane.Middle;
	}
	/// <summary>
	/// Example: player at 500 gives a spawn z of 600. With lastSpawnPos 565 the gap is 35, over 30,
	/// so spawning is allowed. Under active turbo the limit drops to 25, packing objects closer.
	/// </summary>
	private bool canSpawn(float spawnPos) {
		if (GameplayData.IsTurboEnabled && !GameplayData.IsTurboEnding) {
			return spawnPos - lastSpawnPos > 25;
		}
		else {
			return spawnPos - lastSpawnPos > 30;
		}
	}
	private void resetSpawnList() {
		for (int i = 0; i < spawnList.Count; i++) {
			spawnList[i].Reset();
		}
	}
	private void Update() {
		if (GameplayData.Playing && !GameplayData.Pause) {
			checkRelease();
		}
	}
	private void checkRelease() {
		if (spawnedObjs.Count > 0) {
			// Walked backward, so removing an entry skips none.
			for (int i = spawnedObjs.Count - 1; i >= 0; i--) {
				PoolObj pobj = spawnedObjs[i];
				// Objects more than 25 units behind the player's z are released.
				bool isFarBehind = GameplayData.Player.transform.position.z - pobj.Obj.transform.position.z > 25;
				bool isForced = forceReleaseObjs.Contains(pobj.Obj);
				// Every turbo item on the track is removed while turbo is active.
				bool isClearedByTurbo = GameplayData.IsTurboEnabled && pobj.Type == PoolObjType.Turbo;
				if (
					isFarBehind ||
					isForced ||
					isClearedByTurbo
					) {
					release(pobj);
					removeReleasedObj(pobj);
				}
			}
		}
	}
	/// <summary>
	/// The pool is notified before the object is moved and hidden. Removal from spawnedObjs is left
	/// to the caller.
	/// </summary>
	private void release(PoolObj pobj) {
		onRelease(pobj);
		pobj.Obj.transform.position = defaultPos;
		pobj.Obj.SetActive(false);
	}
	private void removeReleasedObj(PoolObj pobj) {
		spawnedObjs.Remove(pobj);
		if (forceReleaseObjs.Contains(pobj.Obj)) {
			forceReleaseObjs.Remove(pobj.Obj);
		}
	}
	private void onRelease(PoolObj pobj) {
		EventManager.OnReleaseObj(pobj);
	}
	/// <summary>
	/// A forward loop works here because release does not change spawnedObjs. The list is cleared
	/// once at the end.
	/// </summary>
	private void releaseAll() {
		if (spawnedObjs.Count > 0) {
			for (int i = 0; i < spawnedObjs.Count; i++) {
				release(spawnedObjs[i]);
			}
			spawnedObjs.Clear();
			forceReleaseObjs.Clear();
		}
	}
	/// <summary>
	/// Keeps checkpoints and releases everything else. Targets are copied into a separate list
	/// first, because removeReleasedObj changes spawnedObjs while it runs.
	/// </summary>
	private void releaseSaveMe() {
		if (spawnedObjs.Count > 0) {
			List<PoolObj> poolObjs = new List<PoolObj>();
			for (int i = 0; i < spawnedObjs.Count; i++) {
				if (spawnedObjs[i].Type != PoolObjType.Checkpoint) {
					poolObjs.Add(spawnedObjs[i]);
				}
			}
			for (int i = 0; i < poolObjs.Count; i++) {
				release(poolObjs[i]);
				removeReleasedObj(poolObjs[i]);
			}
		}
	}
	/// <summary>
	/// Death only stops new spawns. Objects already on the track stay until save-me or race end.
	/// </summary>
	private void raceDeadHandler(object sender, RaceDeadEventArgs e) {
		startIgnoreSpawn();
	}
	private void saveMeHandler(object sender, EventArgs e) {
		// No reset here, so lastSpawnPos and the spawn entries keep their values from before the
		// death.
		cancelIgnoreSpawn(false);
		releaseSaveMe();
	}
	private void opponentExplosionHandler(object sender, OpponentExplosionEventArgs e) {
		// Only the instance ID is passed, so the lookup still works if the object has been
		// released in the meantime.
		StartCoroutine(releaseExplodedOpponent(e.MyTransform.gameObject.GetInstanceID()));
	}
	private IEnumerator releaseExplodedOpponent(int explodedGameObjectID) {
		// Waits one second and then to the end of a frame before releasing, leaving the exploded
		// opponent visible meanwhile.
		yield return new WaitForSeconds(1);
		yield return new WaitForEndOfFrame();
		int i = 0;
		bool found = false;
		// Stops at the first match. If the object was already released by checkRelease, nothing is
		// found and nothing happens.
		while (i < spawnedObjs.Count && !found) {
			if (spawnedObjs[i].Obj.GetInstanceID() == explodedGameObjectID) {
				found = true;
				release(spawnedObjs[i]);
				removeReleasedObj(spawnedObjs[i]);
			}
			i++;
		}
	}
}
