using UnityEngine;

// Values of the level being played, with a handler raised whenever they change.
public class DataStore : MonoBehaviour
{
	public delegate void OnMovesChanged(int newVal);
	public OnMovesChanged MovesChangedHandler;

	private int moves;

	public int Moves
	{
		get { return moves; }
		set
		{
			moves = value;

			if (MovesChangedHandler != null)
			{
				MovesChangedHandler(moves);
			}
		}
	}
}
