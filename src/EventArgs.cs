using System;
using UnityEngine;

public sealed class StartRaceEventArgs : EventArgs {
}

public sealed class TakeTurboEventArgs : EventArgs {
	public GameObject TurboObj { get; internal set; }
}

public sealed class RaceDeadEventArgs : EventArgs {
}

public sealed class StartTutorialStepEventArgs : EventArgs {
	public Tutorial.TutorialStep Step { get; internal set; }
}

public sealed class OpponentExplosionEventArgs : EventArgs {
	public Transform MyTransform { get; internal set; }
}

/// <summary>
/// A listener hands in a free object of Type as Obj.
/// </summary>
public sealed class AskForFreeObjEventArgs : EventArgs {
	public PoolObjType Type { get; internal set; }
	public PoolObj Obj { get; set; }
}

/// <summary>
/// A listener sets LaneIni, the lane that Obj starts in.
/// </summary>
public sealed class SpawnFreeObjEventArgs : EventArgs {
	public PoolObj Obj { get; internal set; }
	public Lane LaneIni { get; set; }
}

public sealed class SpawnOpponentEventArgs : EventArgs {
	public Lane Lane { get; internal set; }
}

public sealed class SpawnCheckpointEventArgs : EventArgs {
	public float Pos { get; internal set; }
}

public sealed class ReleaseObjEventArgs : EventArgs {
	public PoolObj Obj { get; internal set; }
}
