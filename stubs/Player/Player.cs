// The Unity player's part: runs the frames in real time and, between them, the commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

public sealed class Player
{
	readonly TextWriter output;
	readonly BlockingCollection<string> commands = new BlockingCollection<string>();
	readonly Stopwatch clock = new Stopwatch();
	double waitUntil;
	bool quitting;

	public Player(TextWriter output)
	{
		this.output = output;
	}

	// Writes each command before running it (for a script read from a file or a pipe).
	public bool Echo { get; set; }

	// Runs frames (about 60 a second, or Application.targetFrameRate) with the real elapsed time until the game
	// has quit; the input's lines are read on their own thread and run on this one, one before each frame.
	// The end of the input quits.
	public void Run(TextReader input)
	{
		Thread reader = new Thread(() => Read(input));
		reader.IsBackground = true;
		reader.Name = "Player.Input";
		reader.Start();

		clock.Start();
		double last = 0;
		while (!PlayerLoop.HasQuit)
		{
			RunCommand();
			SceneTable.AddChosenBattleScene(output);

			double now = clock.Elapsed.TotalSeconds;
			PlayerLoop.Step((float)(now - last));
			last = now;

			int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
			double next = now + 1.0 / rate;
			double left = next - clock.Elapsed.TotalSeconds;
			if (left > 0)
				Thread.Sleep(TimeSpan.FromSeconds(left));
		}
	}

	void Read(TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null)
			commands.Add(line);
		commands.Add("quit");
	}

	// One command a frame, as input comes to a player: what a command does has run its frame before the next one.
	void RunCommand()
	{
		string line;
		if (!quitting && clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out line))
			Execute(line);
	}

	void Execute(string line)
	{
		string rest = line.Trim();
		if (rest.Length == 0 || rest.StartsWith("#"))
			return;
		if (Echo)
			output.WriteLine("> " + rest);
		string command = Token(ref rest);
		try
		{
			switch (command)
			{
				case "send": Send(ref rest); break;
				case "type": TypeText(ref rest); break;
				case "show": Show(rest); break;
				case "wait": Wait(rest); break;
				case "quit": Application.Quit(); quitting = true; break;
				default: output.WriteLine("[Player] unknown command '" + command + "' (send PATH METHOD [ARG], type PATH TEXT, show [PATH], wait SECONDS, quit)"); break;
			}
		}
		catch (Exception e)
		{
			output.WriteLine("[Player] " + command + ": " + e.GetType().Name + ": " + e.Message);
		}
	}

	// send PATH METHOD [ARG]: SendMessage to the object at PATH, as a button wired in a prefab does.
	void Send(ref string rest)
	{
		string path = Token(ref rest);
		string method = Token(ref rest);
		if (method.Length == 0)
		{
			output.WriteLine("[Player] send PATH METHOD [ARG]");
			return;
		}
		GameObject go = Hierarchy.Find(path);
		if (go == null)
		{
			output.WriteLine("[Player] send: no active object at '" + path + "'");
			return;
		}
		string arg = Unquote(rest.Trim());
		if (arg.Length == 0)
			go.SendMessage(method);
		else
			go.SendMessage(method, Argument(go, method, arg));
	}

	// The argument as the receiving method takes it (a number, true/false, an enum's name), else the text.
	static object Argument(GameObject go, string method, string arg)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			for (System.Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name != method || ps.Length != 1)
						continue;
					System.Type p = ps[0].ParameterType;
					if (p.IsEnum)
						return Enum.Parse(p, arg, true);
					if (p != typeof(string) && typeof(IConvertible).IsAssignableFrom(p))
						return Convert.ChangeType(arg, p, CultureInfo.InvariantCulture);
					return arg;
				}
		return arg;
	}

	// type PATH TEXT: keyboard input into the UIInput at PATH: selected, its value typed, then submitted
	// (its onSubmit, and NGUI's OnSubmit message to the scripts on the input's object, for those that listen).
	// A device keyboard that the game has opened (TouchScreenKeyboard.Open) takes the text instead, and is done.
	void TypeText(ref string rest)
	{
		string path = Token(ref rest);
		if (TouchScreenKeyboard.Enter(Unquote(rest.Trim())))
			return;
		GameObject go = Hierarchy.Find(path);
		UIInput[] inputs = go == null ? new UIInput[0] : go.GetComponents<UIInput>();
		if (inputs.Length == 0)
		{
			output.WriteLine("[Player] type: no active UIInput at '" + path + "'");
			return;
		}
		UIInput input = inputs[0];
		input.isSelected = true;
		input.value = Unquote(rest.Trim());
		input.isSelected = false;
		input.Submit();
		go.SendMessage("OnSubmit", input.value, SendMessageOptions.DontRequireReceiver);
	}

	// show [PATH]: the active hierarchy under PATH, or under every root.
	void Show(string rest)
	{
		string path = Unquote(rest.Trim());
		if (path.Length == 0)
		{
			foreach (GameObject root in Hierarchy.Roots())
				Hierarchy.Show(root, output, 0);
			return;
		}
		GameObject go = Hierarchy.Find(path);
		if (go == null)
			output.WriteLine("[Player] show: no active object at '" + path + "'");
		else
			Hierarchy.Show(go, output, 0);
	}

	// wait SECONDS: the next command runs after that many seconds of frames.
	void Wait(string rest)
	{
		double seconds;
		if (!double.TryParse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
		{
			output.WriteLine("[Player] wait SECONDS");
			return;
		}
		waitUntil = clock.Elapsed.TotalSeconds + seconds;
	}

	// The next word of the line, or the next "quoted words"; the rest stays in the line.
	static string Token(ref string line)
	{
		line = line.TrimStart();
		int end;
		string token;
		if (line.StartsWith("\""))
		{
			end = line.IndexOf('"', 1);
			if (end < 0)
				end = line.Length;
			token = line.Substring(1, end - 1);
			end = Math.Min(end + 1, line.Length);
		}
		else
		{
			end = line.IndexOfAny(new[] { ' ', '\t' });
			if (end < 0)
				end = line.Length;
			token = line.Substring(0, end);
		}
		line = line.Substring(end);
		return token;
	}

	static string Unquote(string s)
	{
		return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
	}
}
