// The start: sets up the engine stand-in, registers the scene list, loads a scene and runs frames,
// reading commands (Commands) from standard input until EOF, "quit" or Application.Quit; PlayerPrefs are saved
// at the end, as the application saves them when it quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public static class Program
	{
		/// <summary>
		/// Arguments are read left to right. "--seconds N" sets how long the first scene runs
		/// before any command is read. Any other argument becomes the scene name, so the last one
		/// wins. For example, "Home --seconds 2" loads Home and runs it for 2 seconds.
		/// </summary>
		public static void Main(string[] args)
		{
			string scene = "Splash";
			float seconds = 5f;
			for (int i = 0; i < args.Length; i++)
				if (args[i] == "--seconds" && i + 1 < args.Length) seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
				else scene = args[i];
			Host.Reset(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? "./PlayerData");
			Scenes.Register();
			Host.LoadScene(scene);
			Host.RunSeconds(seconds);
			string line;
			// QuitRequested is checked before each line is read. A command that asks to quit
			// therefore ends the loop without waiting for another line. A line that is "quit" with
			// surrounding spaces also ends it.
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
				Console.Write(Commands.Run(line));
			PlayerPrefs.Save();
		}
	}

	/// <summary>The start's commands, also for tests: each runs the pending frame first and returns what it printed.</summary>
	public static class Commands
	{
		const int DragSteps = 5;

		/// <summary>
		/// An empty or blank line returns "" without running a frame. Otherwise one frame runs
		/// first. A command whose word count fails its case's condition falls to default: "send X"
		/// finds X and still answers "unknown command".
		/// </summary>
		public static string Run(string line)
		{
			var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return "";
			Host.Frame();
			var output = new StringBuilder();
			GameObject target = null;
			// The second word of wait is a number of seconds, not a path, so it is not looked up.
			// Bare "look" keeps target null and reaches the whole-scene listing.
			if (words.Length > 1 && words[0] != "wait")
			{
				target = Find(words[1]);
				if (target == null) return "not found: " + words[1] + "\n";
			}
			switch (words[0])
			{
				case "tap":
					// Down, up and click bubble separately, so each may stop at a different
					// ancestor.
					var tap = new PointerEventData { position = target.transform.position };
					Bubble(target, tap, ExecuteEvents.pointerDownHandler);
					Bubble(target, tap, ExecuteEvents.pointerUpHandler);
					Bubble(target, tap, ExecuteEvents.pointerClickHandler);
					break;
				case "send" when words.Length > 2:
					// The words after the method name are joined with spaces and tried as int,
					// then float, else kept as a string. "12" gives int 12, "1.5" gives float 1.5,
					// and "a b" gives "a b". With no fourth word the argument stays null.
					object arg = null;
					if (words.Length > 3)
					{
						string a = string.Join(" ", words.Skip(3));
						arg = int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n
							: float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? (object)f : a;
					}
					target.SendMessage(words[2], arg);
					break;
				case "drag" when words.Length > 3:
					// The move is split into DragSteps equal steps, with a frame after each. "drag
					// X 100 0" moves (20, 0) five times, so end-drag sees a swipe 100 pixels right
					// of where begin-drag was sent. That is above OnePageScrollView's 30-pixel
					// threshold.
					var move = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
					var drag = new PointerEventData { position = target.transform.position };
					Bubble(target, drag, ExecuteEvents.pointerDownHandler);
					Bubble(target, drag, ExecuteEvents.beginDragHandler);
					for (int i = 0; i < DragSteps; i++)
					{
						drag.delta = move / DragSteps;
						drag.position += drag.delta;
						Bubble(target, drag, ExecuteEvents.dragHandler);
						Host.Frame();
					}
					Bubble(target, drag, ExecuteEvents.endDragHandler);
					Bubble(target, drag, ExecuteEvents.pointerUpHandler);
					break;
				case "hold" when words.Length > 2:
					var hold = new PointerEventData { position = target.transform.position };
					Bubble(target, hold, ExecuteEvents.pointerDownHandler);
					// The pointer stays down while frames run for the given seconds; no click
					// follows the release.
					Host.RunSeconds(float.Parse(words[2], CultureInfo.InvariantCulture));
					Bubble(target, hold, ExecuteEvents.pointerUpHandler);
					break;
				case "wait" when words.Length > 1:
					Host.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "look" when target != null:
					// Each active object in the subtree is listed with its position to one decimal
					// place. The sprite shown comes from the first enabled Image that has one.
					foreach (var go in Tree(target).Where(g => g.activeInHierarchy))
					{
						var image = Host.ComponentsOf(go).OfType<Image>().FirstOrDefault(i => i.enabled && i.sprite != null);
						output.Append("object ").Append(Host.PathOf(go)).Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.#}, {1:0.#})", go.transform.position.x, go.transform.position.y))
							.Append(image != null ? " sprite " + image.sprite.name : "").Append('\n');
					}
					break;
				case "look":
					output.Append("scene ").Append(Host.ActiveScene).Append('\n');
					// Walks every root depth first, printing enabled texts with newlines written
					// as \n, and enabled buttons that are interactable.
					foreach (var go in Host.AllObjects().Where(g => g.transform.parent == null).SelectMany(Tree).Where(g => g.activeInHierarchy))
					{
						foreach (var text in Host.ComponentsOf(go).OfType<Text>())
							if (text.enabled) output.Append("text ").Append(Host.PathOf(go)).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
						foreach (var button in Host.ComponentsOf(go).OfType<Button>())
							if (button.enabled && button.IsInteractable()) output.Append("button ").Append(Host.PathOf(go)).Append('\n');
					}
					break;
				default:
					return "unknown command: " + line + "\n";
			}
			return output.ToString();
		}

		/// <summary>GameObject.Find, where a step may carry an index: Name[2] is the third active object of that name there.</summary>
		static GameObject Find(string path)
		{
			// Steps before the first indexed step go to GameObject.Find as one path. Each later
			// step picks among active children, or active roots if nothing precedes it, and the
			// index defaults to 0. "UI/List/Item[2]/Label" finds UI/List, then its third active
			// Item, then that Item's first active Label.
			var steps = path.Split('/');
			int first = Array.FindIndex(steps, s => s.EndsWith("]"));
			if (first < 0) return GameObject.Find(path);
			var go = first == 0 ? null : GameObject.Find(string.Join("/", steps, 0, first));
			if (first > 0 && go == null) return null;
			foreach (var step in steps.Skip(first))
			{
				int open = step.EndsWith("]") ? step.LastIndexOf('[') : step.Length;
				string name = step.Substring(0, open);
				int index = open < step.Length ? int.Parse(step.Substring(open + 1, step.Length - open - 2), CultureInfo.InvariantCulture) : 0;
				var candidates = go == null ? Host.AllObjects().Where(g => g.transform.parent == null) : go.transform.Cast<Transform>().Select(t => t.gameObject);
				go = candidates.Where(g => g.activeInHierarchy && g.name == name).ElementAtOrDefault(index);
				if (go == null) return null;
			}
			return go;
		}

		/// <summary>The object and its children, depth first in sibling order.</summary>
		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform)
				foreach (var g in Tree(child.gameObject)) yield return g;
		}

		/// <summary>Delivers a pointer event to the nearest handler from target up its parents, as the input module does.</summary>
		static void Bubble<T>(GameObject target, PointerEventData data, ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
		{
			// Execute returns true once an object has a handler of type T, so the event stops
			// there. With no handler up to the root, it is dropped.
			for (var t = target.transform; t != null; t = t.parent)
				if (ExecuteEvents.Execute(t.gameObject, data, functor)) return;
		}
	}
}
