// The start: does Unity's part for this game. Runs the player loop, builds each scene the game loads by name
// (see Scenes.cs) and takes typed commands from standard input, one a line, in place of taps.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Play
{
	public const string Help =
		"commands: tap PATH | swipe DX | slide PATH VALUE | type TEXT | enter | frames [N] | label PATH | active PATH\n" +
		"          field PATH COMPONENT MEMBER | tree [PATH] | scene | drag DX DY | drag2 DX DY | pinch DELTA | twist ANGLE\n" +
		"          cell X Z [X Z ...] | help | quit";

	public static int Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : Scenes.First);
		Console.WriteLine("scene " + Application.loadedLevelName);
		string line;
		while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
		{
			string answer = Run(line);
			if (answer != null)
			{
				Console.WriteLine(answer);
			}
		}
		PlayerLoop.ApplicationQuit();
		return 0;
	}

	// Starts the game on a scene, as Unity does with the first scene of the build.
	public static void Start(string scene)
	{
		PlayerLoop.levelLoader = Scenes.Load;
		Application.LoadLevel(scene);
		PlayerLoop.RunFrame();
		PlayerLoop.RunFrame();
	}

	// Runs one typed command; returns what it prints, or null.
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return null;
		}
		try
		{
			switch (words[0])
			{
			case "tap":
				Shown(Rest(words, 1)).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				return Frames(1);
			case "swipe":
				return Swipe(Number(words[1]));
			case "slide":
				Shown(words[1]).GetComponent<UISlider>().sliderValue = Number(words[2]);
				return Frames(1);
			case "type":
				Keyboard().text = Rest(words, 1);
				return Frames(1);
			case "enter":
				TouchScreenKeyboard keyboard = Keyboard();
				keyboard.done = true;
				keyboard.active = false;
				return Frames(1);
			case "frames":
				return Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
			case "label":
				return Find(Rest(words, 1)).GetComponent<UILabel>().text;
			case "active":
				return Find(Rest(words, 1)).activeInHierarchy ? "active" : "inactive";
			case "field":
				return Field(Find(words[1]), words[2], words[3]);
			case "tree":
				return Tree(words.Length > 1 ? Find(Rest(words, 1)).transform : null);
			case "scene":
				return Application.loadedLevelName;
			case "cell":
				return Cells(words);
			case "drag":
				Gesture.RaiseDragging(new DragInfo { delta = new Vector2(Number(words[1]), Number(words[2])) });
				return Frames(1);
			case "drag2":
				Gesture.RaiseMFDragging(new DragInfo { delta = new Vector2(Number(words[1]), Number(words[2])) });
				return Frames(1);
			case "pinch":
				Gesture.RaisePinch(new PinchInfo { magnitude = Number(words[1]) });
				return TwoFingers();
			case "twist":
				Gesture.RaiseRotate(new RotateInfo { magnitude = Number(words[1]) });
				return TwoFingers();
			case "help":
				return Help;
			case "quit":
				PlayerLoop.quitRequested = true;
				return null;
			}
			return "error: unknown command " + words[0];
		}
		catch (Exception e)
		{
			return "error: " + e.Message;
		}
	}

	static string Frames(int count)
	{
		for (int i = 0; i < count && !PlayerLoop.quitRequested; i++)
		{
			PlayerLoop.RunFrame();
		}
		return null;
	}

	// A finger pressed mid-screen, moved DX pixels over a few frames and lifted.
	static string Swipe(float dx)
	{
		for (int frame = 0; frame <= 5; frame++)
		{
			Press(new Vector3(Screen.width / 2 + dx * frame / 5, Screen.height / 2, 0f), frame == 0);
		}
		return Lift(1);
	}

	// Two fingers on the screen while a pinch or twist runs (a third of a second), then lifted.
	static string TwoFingers()
	{
		Input.SetTouches(new Touch { phase = TouchPhase.Moved }, new Touch { phase = TouchPhase.Moved });
		Frames(10);
		Input.SetTouches();
		return Frames(1);
	}

	// A finger on the grid: a tap on cell X Z, or pressed on the first cell, drawn through the others and lifted.
	// It stays on its cell while the camera moves.
	static string Cells(string[] words)
	{
		for (int i = 1; i + 1 < words.Length; i += 2)
		{
			GridCell cell = GridManager.gridManager.getCell(int.Parse(words[i]), int.Parse(words[i + 1]));
			for (int frame = 0; frame < (words.Length == 3 ? 2 : i == 1 ? 8 : 3); frame++)
			{
				Press(GameManager.m.gameCamera.camera.WorldToScreenPoint(cell.position), i == 1 && frame == 0);
			}
		}
		return Lift(2);
	}

	// The finger (mouse and touch) down on a point of the screen for a frame.
	static void Press(Vector3 point, bool began)
	{
		Input.SetMousePosition(point);
		Input.SetTouches(new Touch { position = point, phase = began ? TouchPhase.Began : TouchPhase.Moved });
		Input.SetMouseButton(0, true);
		Frames(1);
	}

	// The finger lifted, then the frames after it.
	static string Lift(int frames)
	{
		Input.SetTouches();
		Input.SetMouseButton(0, false);
		return Frames(frames);
	}

	// An object by its path in the scene, "Root/Child/Grandchild", inactive ones included; a step "Name#N" takes
	// the Nth child of that name, from 0.
	public static GameObject Find(string path)
	{
		string[] names = path.Trim('/').Split('/');
		foreach (GameObject root in PlayerLoop.SceneRoots())
		{
			if (root.name == names[0])
			{
				Transform found = root.transform;
				for (int i = 1; i < names.Length && found != null; i++)
				{
					found = Child(found, names[i]);
				}
				if (found != null)
				{
					return found.gameObject;
				}
			}
		}
		throw new ArgumentException("no object " + path);
	}

	// An object that a finger can reach: found, shown, and its collider (if it has one) on.
	static GameObject Shown(string path)
	{
		GameObject found = Find(path);
		if (!found.activeInHierarchy)
		{
			throw new InvalidOperationException(path + " is hidden");
		}
		Collider collider = found.GetComponent<Collider>();
		if (collider != null && !collider.enabled)
		{
			throw new InvalidOperationException(path + " cannot be pressed");
		}
		return found;
	}

	static Transform Child(Transform parent, string step)
	{
		string[] parts = step.Split('#');
		int skip = parts.Length > 1 ? int.Parse(parts[1]) : 0;
		foreach (Transform child in parent)
		{
			if (child.name == parts[0] && skip-- == 0)
			{
				return child;
			}
		}
		return null;
	}

	static TouchScreenKeyboard Keyboard()
	{
		if (TouchScreenKeyboard.open == null)
		{
			throw new InvalidOperationException("no keyboard is open");
		}
		return TouchScreenKeyboard.open;
	}

	static string Field(GameObject target, string componentName, string member)
	{
		Component component = target.GetComponent(componentName);
		if (component == null)
		{
			throw new ArgumentException("no component " + componentName);
		}
		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		for (Type type = component.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(member, flags);
			if (field != null)
			{
				return Convert.ToString(field.GetValue(component), CultureInfo.InvariantCulture);
			}
			PropertyInfo property = type.GetProperty(member, flags);
			if (property != null)
			{
				return Convert.ToString(property.GetValue(component, null), CultureInfo.InvariantCulture);
			}
		}
		throw new ArgumentException("no member " + member);
	}

	static string Tree(Transform parent)
	{
		var lines = new System.Text.StringBuilder();
		if (parent == null)
		{
			foreach (GameObject root in PlayerLoop.SceneRoots())
			{
				lines.AppendLine(root.name + (root.activeSelf ? "" : " (inactive)"));
			}
		}
		else
		{
			foreach (Transform child in parent)
			{
				lines.AppendLine(child.name + (child.gameObject.activeSelf ? "" : " (inactive)"));
			}
		}
		return lines.ToString().TrimEnd();
	}

	static string Rest(string[] words, int from)
	{
		return string.Join(" ", words, from, words.Length - from);
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}
}
