using System;
using UnityEngine;

// Keeps the player's profile across days. The lives live in the Regeneration on the same object.
public class ProfileManager : MonoBehaviour
{
	// Remembers the day last seen (local date) under the "LastDay" PlayerPrefs key. A different day
	// means a new day has begun; nothing in the profile resets daily yet.
	public void CheckForDailyReset()
	{
		string today = DateTime.Today.ToString("yyyy-MM-dd");

		if (PlayerPrefs.GetString("LastDay") != today)
		{
			PlayerPrefs.SetString("LastDay", today);
		}
	}
}
