/// <summary>
/// Static race state shared by the host, the components and the tests; the tests reset its flags
/// per test, since values persist between runs.
/// </summary>
public static class GameplayData {
	public static Player Player { get; set; }
	public static bool Playing { get; set; }
	public static bool Pause { get; set; }
	public static bool TutorialActive { get; set; }
	public static bool IsTurboEnabled { get; set; }
	public static bool IsTurboEnding { get; set; }
	public static float SpeedIniTraffic { get; set; }
	public static float CheckpointIni { get; set; }
	public static float CheckpointEnd { get; set; }
}
