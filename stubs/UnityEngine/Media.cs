// Plain stand-in for Unity's Animator, ParticleSystem, AudioSource/AudioClip and WWW (UnityEngine.dll).
// Nothing is animated, emitted or heard: state is kept. WWW does real HTTP GETs (or reads file:// URLs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		float time;
		internal AnimatorStateInfo(float normalizedTime) { time = normalizedTime; }
		public float normalizedTime { get { return time; } }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		string state = "";
		float time;
		// Stand-in only: how long every state lasts, in seconds (a test may set it).
		internal float stateLength = 1f;

		public void SetTrigger(string name) { }
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			time = float.IsNegativeInfinity(normalizedTime) ? (stateName == state ? time : 0f) : normalizedTime * stateLength;
			state = stateName;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(time / stateLength); }

		// As Unity, an animator starts over in its default state when it is enabled again.
		void OnEnable() { state = ""; time = 0f; }
		void Update() { time += Time.deltaTime * speed; }
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) { }
		}

		public struct EmissionModule
		{
			public MinMaxCurve rateOverTime { get; set; }
		}

		bool playing;

		public bool isPlaying { get { return playing; } }
		public EmissionModule emission { get { return new EmissionModule(); } }

		public void Play(bool withChildren = true)
		{
			playing = true;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.playing = true;
		}
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			playing = false;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.playing = false;
		}
	}

	public class AudioClip : Object
	{
		float len;
		public float length { get { return len; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, len = (float)lengthSamples / frequency }; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		// Stand-in only: every clip played (Play and PlayOneShot), in order.
		public List<AudioClip> played = new List<AudioClip>();
		bool playing;
		float time;

		public bool isPlaying { get { return playing; } }
		public void Play()
		{
			if (!isActiveAndEnabled || clip == null) return;
			playing = true;
			time = 0f;
			played.Add(clip);
		}
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (isActiveAndEnabled && clip != null) played.Add(clip); }

		void Update() { if (playing && !loop && (clip == null || (time += Time.unscaledDeltaTime) >= clip.length)) playing = false; }
		void OnDisable() { playing = false; }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		// A client per request, made when the WWW is, so that the proxy named by HTTP_PROXY then is used.
		static HttpClient Client()
		{
			string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy");
			return proxy == null ? new HttpClient() : new HttpClient(new HttpClientHandler { Proxy = new System.Net.WebProxy(proxy) });
		}
		volatile bool done;
		// As in Unity, a request finishes no earlier than the frame after the one that starts it.
		readonly int frame = Time.frameCount;
		string err;
		byte[] data = new byte[0];

		public WWW(string url) { HttpClient client = Client(); Task.Run(() => Fetch(url, client)); }

		async Task Fetch(string url, HttpClient client)
		{
			using (client)
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) data = File.ReadAllBytes(new Uri(url).LocalPath);
				else
					using (HttpResponseMessage r = await client.GetAsync(url))
					{
						data = await r.Content.ReadAsByteArrayAsync();
						if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
			}
			catch (Exception e) { err = e.Message; }
			done = true;
		}

		public override bool keepWaiting { get { return !done || Time.frameCount == frame; } }
		public string error { get { return err; } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(data); }
		// Lets go of what the request downloaded.
		public void Dispose() { data = new byte[0]; }
	}
}
