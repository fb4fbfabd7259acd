// Stand-in for the engine's player: starts the game on its first screen, registers the screen loader that
// Application.LoadLevel reaches, steps frames of a fixed 1/60 s (no sleeping) and sends taps, pans, pause and quit.
// Commands, one a line, from standard input: tap NAME | tap X Y | pan DX DY | wait SECONDS | pause | resume | show | quit
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace StandInPlayer
{
	public static class GamePlayer
	{
		public const float FrameTime = 1f / 60f;

		/// <summary>Registers the loader and starts on the intro screen, LAPScreenControl's first screen.</summary>
		public static void Boot()
		{
			Engine.SceneLoader = ScreenLoader.Load;
			Engine.LoadLevelNow(LAPScreenControl.INTROSCREEN);
			Engine.Step(FrameTime);
		}

		public static void Wait(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames; i++)
				Engine.Step(FrameTime);
		}

		/// <summary>Taps the active object of that name (or path ending) whose collider is enabled, else the GUI button
		/// of that text.</summary>
		public static bool Tap(string name)
		{
			GameObject target = Engine.Objects.FirstOrDefault(o => o && o.activeInHierarchy && o.collider != null
				&& o.collider.enabled && (o.name == name || ("/" + ScreenLoader.PathOf(o)).EndsWith("/" + name)));
			if (target == null && GUILayout.drawn.Contains("[" + name + "]"))
			{
				GUILayout.Press(name);
				Engine.Step(FrameTime);
				return true;
			}
			if (target == null)
			{
				Debug.Log("tap: nothing to tap named " + name);
				return false;
			}
			TapObject(target);
			return true;
		}

		/// <summary>Taps the top collider under a world point.</summary>
		public static bool TapAt(float x, float y)
		{
			RaycastHit[] hits = Physics.RaycastAll(new Ray(new Vector3(x, y, -10000f), Vector3.forward));
			if (hits.Length == 0)
			{
				Debug.Log("tap: nothing at " + x + "," + y);
				return false;
			}
			TapObject(hits.OrderBy(h => h.distance).First().collider.gameObject);
			return true;
		}

		/// <summary>A tap on one given object (rows whose buttons share a name).</summary>
		public static void TapObject(GameObject target)
		{
			Input.mouseButtonDown = true;
			Engine.Step(FrameTime, () => Engine.SendMessage(target, "OnMouseDown"));
			Input.mouseButtonDown = false;
			Engine.Step(FrameTime, () => { if (target) Engine.SendMessage(target, "OnMouseUp"); });
		}

		/// <summary>One finger that touches the middle of the screen, moves by (dx, dy) pixels and lifts.</summary>
		public static void Pan(float dx, float dy)
		{
			Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
			Vector2 delta = new Vector2(dx, dy);
			Input.SetTouches(new Touch { fingerId = 0, position = start, phase = TouchPhase.Began });
			Engine.Step(FrameTime);
			Input.SetTouches(new Touch { fingerId = 0, position = start + delta, deltaPosition = delta, phase = TouchPhase.Moved });
			Engine.Step(FrameTime);
			Input.SetTouches(new Touch { fingerId = 0, position = start + delta, phase = TouchPhase.Ended });
			Engine.Step(FrameTime);
			Input.SetTouches();
			Engine.Step(FrameTime);
		}

		public static void Pause()
		{
			Engine.Step(FrameTime, () => Engine.Broadcast("OnApplicationPause", true));
		}

		public static void Resume()
		{
			Engine.Step(FrameTime, () => Engine.Broadcast("OnApplicationPause", false));
		}

		/// <summary>The current screen, what each active object shows, and the board during a round.</summary>
		public static string Show()
		{
			var text = new StringBuilder();
			text.AppendLine("screen: " + Application.loadedLevelName);
			foreach (GameObject go in Engine.Objects.Where(o => o && o.activeInHierarchy).ToList())
			{
				exSpriteFont font = go.GetComponent<exSpriteFont>();
				exSpriteAnimation anim = go.GetComponent<exSpriteAnimation>();
				bool shown = go.renderer != null && go.renderer.enabled;
				if (!shown && (anim == null || !anim.IsPlaying()))
					continue;
				Vector3 p = go.transform.position;
				text.Append("  " + ScreenLoader.PathOf(go) + " (" + p.x.ToString("0", CultureInfo.InvariantCulture) + ","
					+ p.y.ToString("0", CultureInfo.InvariantCulture) + ")");
				if (font != null)
					text.Append(" text=\"" + font.text.Replace("\n", "\\n") + "\"");
				if (anim != null && anim.IsPlaying())
					text.Append(" clip=" + anim.GetCurrentClipName());
				exPlane plane = go.GetComponent<exPlane>();
				if (plane != null && plane.widthSet)
					text.Append(" width=" + plane.width.ToString("0.#", CultureInfo.InvariantCulture));
				text.AppendLine();
			}
			foreach (string gui in GUILayout.drawn)
				text.AppendLine("  gui: " + gui);
			if (Application.loadedLevelName == LAPScreenControl.GAMEPLAYSCREEN && Singleton<DiamondControl>.instance != null)
			{
				DiamondControl board = Singleton<DiamondControl>.instance;
				text.AppendLine("board:");
				for (int row = 0; row < board.maxRow; row++)
				{
					text.Append("  ");
					for (int col = 0; col < board.maxCol; col++)
					{
						LAPDiamond gem = board.getDiamondCo(row, col);
						text.Append((gem == null ? "." : gem.color).PadRight(10));
					}
					text.AppendLine();
				}
			}
			return text.ToString();
		}

		/// <summary>Runs commands, one a line, until quit or the end of the input.</summary>
		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
					continue;
				output.WriteLine("> " + line.Trim());
				CultureInfo inv = CultureInfo.InvariantCulture;
				switch (words[0])
				{
					case "tap":
						float x, y;
						if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, inv, out x) && float.TryParse(words[2], NumberStyles.Float, inv, out y))
							TapAt(x, y);
						else
							Tap(string.Join(" ", words.Skip(1)));
						break;
					case "pan": Pan(float.Parse(words[1], inv), float.Parse(words[2], inv)); break;
					case "wait": Wait(float.Parse(words[1], inv)); break;
					case "pause": Pause(); break;
					case "resume": Resume(); break;
					case "show": output.Write(Show()); break;
					case "quit": Engine.Quit(); return;
					default: output.WriteLine("unknown command: " + words[0]); break;
				}
			}
			Engine.Quit();
		}

		public static int Main(string[] args)
		{
			Boot();
			Run(Console.In, Console.Out);
			return 0;
		}
	}
}
