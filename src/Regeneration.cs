using System;
using UnityEngine;

// The player's lives. One life comes back every regenerationTime seconds until the maximum is
// reached. The lives are stored as JSON under the "LifeData" PlayerPrefs key, so the time keeps
// counting while the game is closed.
public class Regeneration : MonoBehaviour
{
	[Serializable]
	private struct LifeData
	{
		public int lifeAmount;

		// UTC ticks when the wait for the next life began. Only meaningful below the maximum.
		public long regenerationStart;
	}

	public int maxLifeAmount = 5;

	// Seconds for one life to come back.
	public float regenerationTime = 1800f;

	private LifeData data;

	public int LifeAmount
	{
		get { return data.lifeAmount; }
	}

	void Awake()
	{
		string jsonData = PlayerPrefs.GetString("LifeData");
		if (jsonData != string.Empty)
		{
			data = JsonUtility.FromJson<LifeData>(jsonData);
		}

		Regenerate();
	}

	void Update()
	{
		Regenerate();
	}

	public void UseLife()
	{
		Regenerate();

		// The wait for the next life starts when the first life is used.
		if (data.lifeAmount >= maxLifeAmount)
		{
			data.regenerationStart = DateTime.UtcNow.Ticks;
		}

		data.lifeAmount--;
		Save();
	}

	public void AddLife()
	{
		Regenerate();

		if (data.lifeAmount < maxLifeAmount)
		{
			data.lifeAmount++;
			Save();
		}
	}

	public float getSecondsTillFullLives()
	{
		Regenerate();

		if (data.lifeAmount >= maxLifeAmount)
		{
			return 0f;
		}

		float waited = (float)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - data.regenerationStart).TotalSeconds;
		return (maxLifeAmount - data.lifeAmount) * regenerationTime - waited;
	}

	// Gives back every life whose time has passed, keeping the time already spent on the next one.
	void Regenerate()
	{
		// No stored lives (a new or reset profile): full lives.
		if (!PlayerPrefs.HasKey("LifeData"))
		{
			data.lifeAmount = maxLifeAmount;
		}

		if (data.lifeAmount >= maxLifeAmount)
		{
			return;
		}

		double waited = TimeSpan.FromTicks(DateTime.UtcNow.Ticks - data.regenerationStart).TotalSeconds;
		int regenerated = (int)(waited / regenerationTime);

		if (regenerated > 0)
		{
			data.lifeAmount = Mathf.Min(data.lifeAmount + regenerated, maxLifeAmount);
			data.regenerationStart += TimeSpan.FromSeconds(regenerated * (double)regenerationTime).Ticks;
			Save();
		}
	}

	void Save()
	{
		PlayerPrefs.SetString("LifeData", JsonUtility.ToJson(data));
	}
}
