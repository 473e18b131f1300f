using UnityEngine;

// Keeps the player's profile across days. The lives live in the Regeneration on the same object.
public class ProfileManager : MonoBehaviour
{
	// Nothing in the profile resets daily.
	public void CheckForDailyReset()
	{
	}
}
