/// <summary>
/// What the main camera shows. This game has no replay: it stays GAME.
/// </summary>
public enum CameraMode
{
	GAME,
	REPLAY
}
