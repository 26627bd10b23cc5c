/*
 * Static hub of game events: each raiser builds its args and calls every subscribed handler with a
 * null sender. Raisers of args-carrying events go through raise, which hands one args object to
 * each listener in turn, so OnAskForFreeObj and OnSpawnFreeObj can return what listeners wrote
 * into it. Subscriptions are static and outlive scene objects, so a component that subscribes in
 * OnEnable has to unsubscribe in OnDisable, as PoolManager does.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's events. A raiser whose args a listener fills in returns them, or null when nobody
/// listens.
/// </summary>
public static class EventManager {
	public static event EventHandler<StartRaceEventArgs> StartRace;
	public static event EventHandler EndRace;
	public static event EventHandler CheckpointCrossing;
	public static event EventHandler<TakeTurboEventArgs> TakeTurbo;
	public static event EventHandler<RaceDeadEventArgs> RaceDead;
	public static event EventHandler SaveMe;
	public static event EventHandler<StartTutorialStepEventArgs> StartTutorialStep;
	public static event EventHandler EndTutorial;
	public static event EventHandler<OpponentExplosionEventArgs> OpponentExplosion;
	public static event EventHandler<AskForFreeObjEventArgs> AskForFreeObj;
	public static event EventHandler<SpawnFreeObjEventArgs> SpawnFreeObj;
	public static event EventHandler<SpawnOpponentEventArgs> SpawnOpponent;
	public static event EventHandler SpawnItem;
	public static event EventHandler<SpawnCheckpointEventArgs> SpawnCheckpoint;
	public static event EventHandler<ReleaseObjEventArgs> ReleaseObj;

	public static void OnStartRace() {
		raise(StartRace, new StartRaceEventArgs());
	}
	public static void OnEndRace() {
		EndRace?.Invoke(null, EventArgs.Empty);
	}
	public static void OnCheckpointCrossing() {
		CheckpointCrossing?.Invoke(null, EventArgs.Empty);
	}
	public static void OnTakeTurbo(GameObject turboObj) {
		raise(TakeTurbo, new TakeTurboEventArgs { TurboObj = turboObj });
	}
	public static void OnRaceDead() {
		raise(RaceDead, new RaceDeadEventArgs());
	}
	public static void OnSaveMe() {
		SaveMe?.Invoke(null, EventArgs.Empty);
	}
	public static void OnStartTutorialStep(Tutorial.TutorialStep step) {
		raise(StartTutorialStep, new StartTutorialStepEventArgs { Step = step });
	}
	public static void OnEndTutorial() {
		EndTutorial?.Invoke(null, EventArgs.Empty);
	}
	public static void OnOpponentExplosion(Transform myTransform) {
		raise(OpponentExplosion, new OpponentExplosionEventArgs { MyTransform = myTransform });
	}
	/// <summary>
	/// With several listeners, each sees the Obj left by those before it and may overwrite it, and
	/// the last write is what comes back; callers check the result for null before reading Obj.
	/// </summary>
	public static AskForFreeObjEventArgs OnAskForFreeObj(PoolObjType type) {
		return raise(AskForFreeObj, new AskForFreeObjEventArgs { Type = type });
	}
	/// <summary>
	/// The returned LaneIni is whatever the listeners last set; PoolManager's handler sets a random
	/// lane.
	/// </summary>
	public static SpawnFreeObjEventArgs OnSpawnFreeObj(PoolObj obj) {
		return raise(SpawnFreeObj, new SpawnFreeObjEventArgs { Obj = obj });
	}
	public static void OnSpawnOpponent(Lane lane) {
		raise(SpawnOpponent, new SpawnOpponentEventArgs { Lane = lane });
	}
	public static void OnSpawnItem() {
		SpawnItem?.Invoke(null, EventArgs.Empty);
	}
	public static void OnSpawnCheckpoint(float pos) {
		raise(SpawnCheckpoint, new SpawnCheckpointEventArgs { Pos = pos });
	}
	public static void OnReleaseObj(PoolObj obj) {
		raise(ReleaseObj, new ReleaseObjEventArgs { Obj = obj });
	}
	/// <summary>
	/// handler is the delegate as it stood when the raiser read the event, so handlers added or
	/// removed during the call take effect only from the next raise.
	/// </summary>
	private static T raise<T>(EventHandler<T> handler, T e) where T : EventArgs {
		if (handler == null) {
			return null;
		}
		handler(null, e);
		return e;
	}
}
