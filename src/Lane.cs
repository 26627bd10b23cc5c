/// <summary>
/// The five lanes of the track, evenly spaced with Middle at x 0.
/// </summary>
public sealed class Lane {
	public static readonly Lane Left = new Lane(-6);
	public static readonly Lane MiddleLeft = new Lane(-3);
	public static readonly Lane Middle = new Lane(0);
	public static readonly Lane MiddleRight = new Lane(3);
	public static readonly Lane Right = new Lane(6);

	public float Pos { get; private set; }

	private Lane(float pos) {
		Pos = pos;
	}
}
