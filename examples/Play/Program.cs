// The start example: plays Unity's part for the scripts. It registers the scenes that Scenes.cs
// builds, loads startScene and reads the player's input as typed commands, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Play
{
	public static void Main(string[] args)
	{
		LocalInternet();
		Scenes.Register();
		SceneManager.LoadScene("startScene");
		Host.Frame();
		string line;
		while ((line = Console.ReadLine()) != null && !Host.QuitRequested)
		{
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			try { Console.Write(Run(line)); }
			catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
		}
	}

	// The game's internet check asks a fixed address: a server on this machine answers in its place.
	public static void LocalInternet()
	{
		if (Environment.GetEnvironmentVariable("HTTP_PROXY") != null) return;
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		new Thread(() =>
		{
			while (true)
				using (TcpClient c = server.AcceptTcpClient())
				using (StreamReader r = new StreamReader(c.GetStream()))
				{
					// A client that goes away mid-answer doesn't stop the server.
					try
					{
						while (!string.IsNullOrEmpty(r.ReadLine())) { }
						c.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
					}
					catch (IOException) { }
				}
		}) { IsBackground = true }.Start();
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// Runs one command and returns what it prints.
	public static string Run(string line)
	{
		string[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = string.Join(" ", a.Skip(2));
		int errors = Host.Errors.Count;
		switch (a[0])
		{
			case "frames": Host.Frames(int.Parse(a[1])); break;
			case "wait": Host.Wait(F(a[1])); break;
			case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); Host.Frame(); break;
			case "down": Host.Mouse(0, F(a[1]), F(a[2])); Host.Frame(); break;
			case "move": Host.Mouse(1, F(a[1]), F(a[2])); Host.Frame(); break;
			case "up": Host.Mouse(2, F(a[1]), F(a[2])); Host.Frame(); break;
			case "touch": Host.Touches(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4]))); Host.Frame(); break;
			case "click": Click(a[1]); Host.Frame(); break;
			case "send": Send(a[1], a[2], a.Length > 3 ? string.Join(" ", a.Skip(3)) : null); Host.Frame(); break;
			case "gui": Host.Gui(a[1].Replace('_', ' '), a.Length > 2 ? rest : null); Host.Frame(); break;
			case "load": SceneManager.LoadScene(a[1], a.Length > 2 && a[2] == "add" ? LoadSceneMode.Additive : LoadSceneMode.Single); Host.Frame(); break;
			case "pause": Host.ApplicationPause(true); break;
			case "resume": Host.ApplicationPause(false); Host.Frame(); break;
			// The other users, as other phones and the game's server see them.
			case "user": SocialGraph.AddUser(a[1], rest); break;
			case "friends": SocialGraph.AddFriends(a[1], a[2]); break;
			case "request": SocialGraph.SendRequest(a[1], a[2], a[3], a[3]); break;
			case "score": GameUp.Client.PostScore(a[1], a[2], a[3], long.Parse(a[4])); break;
			case "ad": Advertisement.showResult = (ShowResult)Enum.Parse(typeof(ShowResult), a[1], true); break;
			case "show": return Show(a.Length > 1 ? a[1] : null);
			default: return "! unknown command\n";
		}
		return string.Concat(Host.Errors.Skip(errors).Select(e => "! " + e.Split('\n')[0] + "\n"));
	}

	// A path from a root; "Name#N" is the N-th child of that name, from 0; "_" stands for a space in a name.
	public static GameObject Find(string path)
	{
		IEnumerable<Transform> level = Host.Roots().Select(g => g.transform);
		Transform found = null;
		foreach (string part in path.Split('/'))
		{
			string[] p = part.Split('#');
			found = level.Where(t => t.name == p[0] || t.name.Replace(' ', '_') == p[0]).Skip(p.Length > 1 ? int.Parse(p[1]) : 0).FirstOrDefault();
			if (found == null) throw new Exception("no object at " + path);
			level = found.Cast<Transform>();
		}
		return found.gameObject;
	}

	// A Button is pressed; a Toggle flips, as a click on it does.
	static void Click(string path)
	{
		Toggle toggle = Find(path).GetComponent<Toggle>();
		if (toggle != null && toggle.gameObject.activeInHierarchy && toggle.interactable) { toggle.isOn = !toggle.isOn; return; }
		Button button = Find(path).GetComponent<Button>();
		if (button == null || !button.gameObject.activeInHierarchy || !button.interactable) throw new Exception(path + " can't be pressed");
		button.Press();
	}

	// A public method of a component of the object, as a scene's UI event calls it.
	static void Send(string path, string method, string arg)
	{
		foreach (Component c in Find(path).GetComponents<Component>())
		{
			MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] values = ps.Length == 0 ? null : new[] { arg == null ? ps[0].DefaultValue : Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
			m.Invoke(c, values);
			return;
		}
		throw new Exception("no method " + method + " at " + path);
	}

	// The screen: the active objects under the path with their texts, toggles and buttons.
	public static string Show(string path)
	{
		StringBuilder sb = new StringBuilder();
		IEnumerable<GameObject> roots = path == null ? Host.Roots() : new[] { Find(path) };
		foreach (GameObject root in roots) Show(root, path == null ? root.name : path, sb);
		if (path == null) foreach (string gui in Host.GuiDrawn) sb.Append("gui " + gui.Replace("\n", "\\n") + "\n");
		return sb.ToString();
	}

	static void Show(GameObject go, string path, StringBuilder sb)
	{
		if (!go.activeInHierarchy) return;
		List<string> parts = new List<string>();
		Text text = go.GetComponent<Text>();
		if (text != null) parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
		TMP_Text tmp = go.GetComponent<TMP_Text>();
		if (tmp != null) parts.Add("\"" + tmp.text + "\"");
		TextMesh mesh = go.GetComponent<TextMesh>();
		if (mesh != null) parts.Add("\"" + mesh.text + "\"");
		Toggle toggle = go.GetComponent<Toggle>();
		if (toggle != null) parts.Add(toggle.isOn ? "[x]" : "[ ]");
		CustomToggleController custom = go.GetComponent<CustomToggleController>();
		if (custom != null) parts.Add(custom.isEnabled ? "(on)" : "(off)");
		Button button = go.GetComponent<Button>();
		if (button != null) parts.Add(button.interactable ? "[button]" : "[locked]");
		Image image = go.GetComponent<Image>();
		if (image != null && image.sprite != null) parts.Add("(picture)");
		if (go.GetComponent<Rigidbody>() != null || go.GetComponent<Camera>() != null) parts.Add("at " + go.transform.position);
		if (parts.Count > 0) sb.Append(path + " " + string.Join(" ", parts) + "\n");
		foreach (Transform child in go.transform) Show(child.gameObject, path + "/" + child.name, sb);
	}
}
