/// <summary>
/// Direction values held in CoreConfig's gameDirection setting.
/// </summary>
public enum GameDirection {
	Forward,
	Backward,
	Static
}
