using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in is one process-wide world: each test starts it afresh, with its own data folder,
// and plays through the start example's scenes and commands.
public abstract class Game : IDisposable
{
	protected const string Pin = "Canvas/Flow/MainMenu/Map/Viewport/Content/Pin(Clone)";

	readonly string data = Path.Combine(Path.GetTempPath(), "golf-test-" + Guid.NewGuid().ToString("N"));

	protected Game()
	{
		Host.Reset(data);
		SocialGraph.Reset();
		GameUp.Client.Reset();
		GlobalManager.Instance = null;
		GameManager.Instance = null;
		Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.Clear();
		UnityEngine.Advertisements.Advertisement.showResult = UnityEngine.Advertisements.ShowResult.Finished;
		UnityEngine.Advertisements.Advertisement.isInitialized = false;
		Application.platform = RuntimePlatform.Android;
		Scenes.Register();
		Play.LocalInternet();
	}

	public void Dispose()
	{
		try { Assert.Empty(Host.Errors); }
		finally { if (Directory.Exists(data)) Directory.Delete(data, true); }
	}

	protected static void Start()
	{
		SceneManager.LoadScene("startScene");
		Host.Frames(3);
	}

	protected static string Run(params string[] lines) { return string.Concat(lines.Select(Play.Run)); }
	protected static string Show(string path = null) { return Play.Show(path); }
	protected static GameObject Find(string path) { return Play.Find(path); }
	protected static T Get<T>(string path) { return Find(path).GetComponent<T>(); }
	protected static bool Shown(string path) { return Find(path).activeInHierarchy; }
	// Runs frames until what another thread brings (pictures read by WWW, the internet check) has arrived (at most 10 s).
	protected static void Until(Func<bool> done)
	{
		for (int i = 0; i < 1000 && !done(); i++) { System.Threading.Thread.Sleep(10); Host.Frame(); }
	}
	protected static GlobalManager Global { get { return GlobalManager.Instance; } }
	protected static Regeneration Lives { get { return Global.profileManager.GetComponent<Regeneration>(); } }
}
