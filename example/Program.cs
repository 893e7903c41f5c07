// The host: starts the engine loop in the first scene, then reads one command a line from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Host.Start();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			Host.Execute(line);
		while (!Application.quitRequested) Engine.Step(Engine.FrameTime);
		return 0;
	}
}

/// What the host does: starts the game and carries out the typed commands.
public static class Host
{
	static LocalServer _server;

	/// Starts the game in its first scene. Without a GAME_SERVER setting the servers' stand-in starts on a
	/// free loopback port and the game's URLs go to it.
	public static void Start()
	{
		if (string.IsNullOrEmpty(WWW.Server))
		{
			_server = new LocalServer(System.IO.Path.Combine(AppContext.BaseDirectory, "www"));
			_server.Start();
			WWW.Server = _server.Url;
		}
		Scenes.Register();
		Engine.LoadScene(Scenes.First);
		Engine.Step(Engine.FrameTime);
	}

	public static void Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		try
		{
			switch (words[0])
			{
				case "wait": Engine.Run(Number(words[1])); break;
				case "tap": Tap(words[1]); break;
				case "drag": Drag(words[1], new Vector2(Number(words[2]), Number(words[3]))); break;
				case "pause": Engine.SendAll("OnApplicationPause", bool.Parse(words[1])); break;
				case "call": Call(words[1], words.Skip(2).ToArray()); break;
				case "input": SetInput(words); break;
				case "screen": Console.WriteLine(Screen()); break;
				case "quit": Application.Quit(); break;
				default: Console.WriteLine("unknown command: " + words[0]); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidCastException)
		{
			Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// A touch on the active object of that name: NGUI sends it OnClick.
	public static void Tap(string name) { Touch("tap", name, UICamera.Click); }

	/// A drag over the active object of that name: NGUI sends it OnDrag with the move.
	public static void Drag(string name, Vector2 delta)
	{
		Touch("drag", name, go => go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver));
	}

	/// Sends the touch to the active object of that name, then runs a frame.
	static void Touch(string verb, string name, Action<GameObject> send)
	{
		GameObject go = Engine.LiveObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy);
		if (go == null)
		{
			Console.WriteLine("nothing to " + verb + ": " + name);
			return;
		}
		send(go);
		Engine.Step(Engine.FrameTime);
	}

	/// A button wired in the inspector: the public method of the active component of that type.
	public static void Call(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		MonoBehaviour component = Engine.LiveObjects().Where(g => g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<MonoBehaviour>()).LastOrDefault(c => c.GetType().Name == typeName);
		if (component == null)
		{
			Console.WriteLine("no active " + typeName);
			return;
		}
		MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
		if (method == null)
		{
			Console.WriteLine("no method " + target + " with " + args.Length + " arguments");
			return;
		}
		object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
		method.Invoke(component, values);
		Engine.Step(Engine.FrameTime);
	}

	static object Convert(string s, Type type)
	{
		if (type.IsEnum) return Enum.Parse(type, s, true);
		return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}

	static void SetInput(string[] words)
	{
		if (words[1] == "tilt") Input.acceleration = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
		else Input.SetAxis(words[1], Number(words[2]));
	}

	/// What the screen shows: the scene, the active screens and every active label's text.
	public static string Screen()
	{
		var lines = new System.Collections.Generic.List<string> { "scene: " + Application.loadedLevelName };
		foreach (GameObject g in Engine.LiveObjects().Where(g => g.activeInHierarchy))
			foreach (Component c in g.GetComponents<MonoBehaviour>())
			{
				if (c is UIScreen) lines.Add("[" + c.GetType().Name + "] " + g.name);
				if (c is UILabel label && label.enabled && !string.IsNullOrEmpty(label.text)) lines.Add("  " + g.name + ": " + label.text);
			}
		return string.Join(Environment.NewLine, lines);
	}
}
