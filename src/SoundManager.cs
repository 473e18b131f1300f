using UnityEngine;

// Plays the game's sounds through the AudioSource on its object, while sound is on in the profile.
public class SoundManager : MonoBehaviour
{
	public AudioClip bumperHit;
	public AudioClip winPopup;
	public AudioClip losePopup;
	public AudioClip highscore;
	public AudioClip gem;
	public AudioClip death;

	// Played in turn as the ball bounces.
	public AudioClip[] ballSoundSet;
	public static int ballSoundIndex;

	private AudioSource source;

	void Awake()
	{
		source = GetComponent<AudioSource>();
	}

	public void PlaySound(AudioClip clip, float volume = 1f)
	{
		if (PlayerProfile.data.sound)
		{
			source.PlayOneShot(clip, volume);
		}
	}

	public void Stop()
	{
		source.Stop();
	}
}
