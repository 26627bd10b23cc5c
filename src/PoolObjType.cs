/// <summary>
/// The kinds of pooled object; PoolManager makes sizePerType of each.
/// </summary>
public enum PoolObjType {
	Opponent,
	Turbo,
	Checkpoint
}
