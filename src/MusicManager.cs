using UnityEngine;

// Plays the music through the AudioSource on its object. It starts only if music is on in the profile.
public class MusicManager : MonoBehaviour
{
	private AudioSource source;

	void Awake()
	{
		source = GetComponent<AudioSource>();
	}

	void Start()
	{
		if (PlayerProfile.data.music)
		{
			Play();
		}
	}

	public void Play()
	{
		source.Play();
	}

	public void Stop()
	{
		source.Stop();
	}
}
