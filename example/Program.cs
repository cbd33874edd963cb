/*
 * Runs the game as a text console. Main registers every scene builder, loads the scene named on
 * the command line (or "Splash") and then feeds each stdin line to Command. The loop stops at end
 * of input, on "quit", or once Host reports a quit request. Command turns words into Host calls
 * that advance time or inject a key or click. Call and Show work on the live objects in
 * Host.Objects, through reflection and component lookups. A malformed line prints the usage text
 * and the loop carries on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the first scene, then turns typed lines into game time and input.
/// Usage: dotnet run --project example [-- SCENE]
/// </summary>
public static class Program
{
	const string Help = "commands: wait S | key K | click X Y | call Type.Method [arg] | show [TEXT] | quit";

	public static int Main(string[] args)
	{
		// With the invariant culture, any culture-dependent parsing or formatting elsewhere in the
		// run uses '.' as the decimal separator, the same as Number and F.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.RegisterAll();
		try
		{
			// A load that throws InvalidOperationException prints its message and exits with code
			// 1 before any command is read.
			Host.Load(args.Length > 0 ? args[0] : "Splash");
		}
		catch (InvalidOperationException e)
		{
			Console.WriteLine(e.Message);
			return 1;
		}
		string line;
		// QuitRequested is checked before each read, so a quit raised during the previous command
		// ends the loop without waiting for more input.
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (!Command(line, Console.Out))
				break;
		}
		return 0;
	}

	/// <summary>Runs one command line; false when it is "quit".</summary>
	public static bool Command(string line, TextWriter output)
	{
		// Null separators split on any whitespace, and RemoveEmptyEntries drops the gaps, so a
		// blank or space-only line gives no words and is skipped.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		try
		{
			switch (words[0])
			{
				case "quit":
					return false;
				case "wait":
					Host.Run(Number(words[1]));
					break;
				case "key":
					// The key name is matched case-insensitively, so "key space" and "key Space"
					// give the same KeyCode; one frame runs after the press.
					Host.PressKey(Enum.Parse<KeyCode>(words[1], true));
					Host.Frame();
					break;
				case "click":
					// A click at world point (X, Y) is followed by two frames.
					Host.Click(new Vector2(Number(words[1]), Number(words[2])));
					Host.Frame();
					Host.Frame();
					break;
				case "call":
					// Everything after the method name is re-joined with single spaces into one
					// argument, so "call T.M a   b" passes "a b".
					Call(words[1], words.Length > 2 ? string.Join(" ", words, 2, words.Length - 2) : null, output);
					break;
				case "show":
					Show(words.Length > 1 ? string.Join(" ", words, 1, words.Length - 1) : "", output);
					break;
				default:
					output.WriteLine(Help);
					break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			output.WriteLine(Help);
		}
		return true;
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>Calls a public method on the first active object that has a component of that type.</summary>
	static void Call(string target, string arg, TextWriter output)
	{
		// The method name is taken after the last dot and the rest is the type name; dot <= 0
		// rejects text with no dot or a leading dot, such as "Foo" or ".Foo".
		int dot = target.LastIndexOf('.');
		if (dot <= 0)
		{
			output.WriteLine(Help);
			return;
		}
		string typeName = target.Substring(0, dot);
		string methodName = target.Substring(dot + 1);
		int count = arg == null ? 0 : 1;
		foreach (GameObject go in Host.Objects)
		{
			if (!go.activeInHierarchy)
				continue;
			foreach (Component component in go.GetComponents<Component>())
			{
				// The match is on the short type name (Type.Name), and null entries from
				// GetComponents are skipped.
				if (component == null || component.GetType().Name != typeName)
					continue;
				foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
				{
					ParameterInfo[] parameters = method.GetParameters();
					// The first public instance overload with that name and parameter count wins;
					// a present argument is converted to that parameter's type with the invariant
					// culture.
					if (method.Name != methodName || parameters.Length != count)
						continue;
					object[] values = count == 0 ? new object[0]
						: new[] { Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
					try
					{
						method.Invoke(component, values);
					}
					catch (TargetInvocationException e)
					{
						output.WriteLine("error: " + target + " threw " + e.InnerException);
					}
					// Stops after one call, so only the first matching component on the first
					// matching active object is ever invoked.
					return;
				}
				// If the first component of that type lacks the method, the error is reported at
				// once and no further objects are searched.
				output.WriteLine("error: " + typeName + " has no public method " + methodName + " taking " + count + " argument(s)");
				return;
			}
		}
		output.WriteLine("error: no active object with a " + typeName);
	}

	/// <summary>One line per active object whose name contains the text.</summary>
	static void Show(string text, TextWriter output)
	{
		foreach (GameObject go in Host.Objects)
		{
			if (!go.activeInHierarchy || !go.name.Contains(text))
				continue;
			Vector3 p = go.transform.position;
			StringBuilder line = new StringBuilder();
			// Each line starts with "name (x, y)" in world coordinates, then adds a field for each
			// component present; for example "Exit (1, 0) scale=0.5".
			line.Append(go.name).Append(" (").Append(F(p.x)).Append(", ").Append(F(p.y)).Append(')');
			Text t = go.GetComponent<Text>();
			if (t != null)
				line.Append(" text=\"").Append(t.text).Append('"').Append(t.enabled ? "" : " hidden");
			// Scale is reported only when it differs from one, and only its x part is printed.
			if (!go.transform.localScale.Equals(Vector3.one))
				line.Append(" scale=").Append(F(go.transform.localScale.x));
			Image image = go.GetComponent<Image>();
			if (image != null)
				line.Append(" color=").Append(C(image.color)).Append(" fill=").Append(F(image.fillAmount));
			AudioSource audio = go.GetComponent<AudioSource>();
			if (audio != null)
				line.Append(audio.isPlaying ? " audio=playing" : " audio=stopped").Append(" volume=").Append(F(audio.volume));
			ParticleSystem particles = go.GetComponent<ParticleSystem>();
			if (particles != null)
				line.Append(particles.isPlaying ? " particles=playing" : " particles=stopped").Append(" start=").Append(C(particles.startColor));
			Camera cam = go.GetComponent<Camera>();
			if (cam != null)
				line.Append(" size=").Append(F(cam.orthographicSize));
			CanvasScaler scaler = go.GetComponent<CanvasScaler>();
			if (scaler != null)
				line.Append(" match=").Append(F(scaler.matchWidthOrHeight));
			output.WriteLine(line.ToString());
		}
	}

	static string F(float value)
	{
		// Up to two decimals with trailing zeros dropped: 2 gives "2", 0.8 gives "0.8", 0.333
		// gives "0.33".
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}

	static string C(Color c)
	{
		return "(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ", " + F(c.a) + ")";
	}
}
