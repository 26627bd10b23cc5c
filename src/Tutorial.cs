/// <summary>
/// Holds the tutorial step values raised through OnStartTutorialStep.
/// </summary>
public static class Tutorial {
	public enum TutorialStep {
		Start,
		Right,
		SlipStream1,
		SlipStream2,
		Turbo
	}
}
