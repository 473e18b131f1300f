/// <summary>
/// The numbers of the level being played.
/// </summary>
public class GolfySessionData {
	public int levelNum;
	public int startMoves;
	public int gemsPickedUp;
	public int totalGems;
	public int movesUsed;
}
