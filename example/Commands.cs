/*
 * Drives the game from a text script and reads the screen back as text. RunScript feeds each line
 * to Run, which strips comments, splits the line into words and passes them to Execute. Execute
 * maps the first word to an EngineHost call and then advances the engine. Objects are named by
 * slash paths that Find resolves. The show command prints an object and its visible subtree
 * through Describe, one line per object, to the writer given to the constructor. Argument errors
 * are reported on that same writer, and the script carries on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Runs the command script: one command a line, '#' starts a comment. Each command runs one
	/// frame after it acts; frames, wait and hold run their own frames.
	/// </summary>
	public class Commands
	{
		/// <summary>
		/// Receives both the show listings and the '!' error lines, in script order.
		/// </summary>
		readonly TextWriter output;

		public Commands(TextWriter output)
		{
			this.output = output;
		}

		/// <summary>
		/// Reads until the end of input; a failing line does not stop the lines after it, because
		/// Run reports argument errors itself.
		/// </summary>
		public void RunScript(TextReader script)
		{
			string line;
			while ((line = script.ReadLine()) != null) Run(line);
		}

		public void Run(string line)
		{
			int hash = line.IndexOf('#');
			// A '#' starts a comment only at the start of the line or after whitespace, so a path
			// step such as Panel/#2 keeps its '#'.
			if (hash >= 0 && (hash == 0 || char.IsWhiteSpace(line[hash - 1]))) line = line.Substring(0, hash);
			line = line.Trim();
			if (line.Length == 0) return;
			// Null separators split on any whitespace, and dropping empty entries makes a run of
			// spaces count as one.
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// rest is everything after the command word with its inner spacing kept; the type
			// command reads its text from it.
			string rest = line.Substring(words[0].Length).Trim();
			// Argument, format and index errors, such as a missing word reached as w[2] or a
			// number that does not parse, are printed as '! line: message' and the script goes on;
			// any other exception type reaches the caller.
			try
			{
				Execute(words, rest);
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
			{
				output.WriteLine("! " + line + ": " + e.Message);
			}
		}

		/// <summary>
		/// Commands that break get exactly one Frame at the end, so their effect is rendered before
		/// the next line runs. Commands that return handle their own frames, and hold releases its
		/// key without a further frame.
		/// </summary>
		void Execute(string[] w, string rest)
		{
			switch (w[0])
			{
				case "scene":
					EngineHost.LoadScene(w[1]);
					EngineHost.Frame();
					return;
				case "seed":
					UnityEngine.Random.InitState(Int(w[1]));
					break;
				case "frames":
					Frames(Int(w[1]));
					return;
				case "wait":
					// Seconds become frames at the current unscaled frame time: wait 0.5 at 1/60 s
					// per frame runs 30 frames.
					Frames(Mathf.RoundToInt(Float(w[1]) / Time.unscaledDeltaTime));
					return;
				case "key":
					EngineHost.PressKey(Key(w[1]));
					break;
				case "hold":
					EngineHost.SetKey(Key(w[1]), true);
					// The key stays down through every counted frame and is released only after
					// them.
					Frames(Int(w[2]));
					EngineHost.SetKey(Key(w[1]), false);
					return;
				case "mouse":
					EngineHost.MousePosition = new Vector3(Float(w[1]), Float(w[2]), 0);
					break;
				case "aim":
					// Sets the pointer to the screen point of a world position, as seen by the
					// camera tagged MainCamera.
					EngineHost.MousePosition = Camera.main.WorldToScreenPoint(new Vector3(Float(w[1]), Float(w[2]), 0));
					break;
				case "click":
					// When those words are left out, the button defaults to left and the count to
					// 1.
					Click(Find(w[1]), w.Length > 2 ? w[2] : "left", w.Length > 3 ? Int(w[3]) : 1);
					break;
				case "hover":
					EngineHost.Hover(Find(w[1]));
					break;
				case "unhover":
					EngineHost.Unhover(Find(w[1]));
					break;
				case "drag":
					// With four words, the second and third are an offset; otherwise the second
					// word is a target path and the offset is zero.
					if (w.Length > 3) EngineHost.Drag(Find(w[1]), null, new Vector2(Float(w[2]), Float(w[3])));
					else EngineHost.Drag(Find(w[1]), Find(w[2]), Vector2.zero);
					break;
				case "type":
					// The text is the rest of the line after the path, so 'type Canvas/Name Sir
					// Bob' enters 'Sir Bob' with its space.
					Find(w[1]).GetComponent<InputField>().text = rest.Substring(w[1].Length).Trim();
					break;
				case "select":
					Find(w[1]).GetComponent<Dropdown>().value = Int(w[2]);
					break;
				case "toggle":
					// Flips the current state rather than setting it, so running toggle twice
					// restores the starting state.
					Toggle toggle = Find(w[1]).GetComponent<Toggle>();
					toggle.isOn = !toggle.isOn;
					break;
				case "show":
					Show(Find(w[1]), w[1]);
					break;
				default:
					throw new ArgumentException("unknown command");
			}
			EngineHost.Frame();
		}

		static void Frames(int count)
		{
			for (int i = 0; i < count; i++) EngineHost.Frame();
		}

		/// <summary>
		/// Invariant culture keeps '0.5' meaning one half whatever the machine's locale.
		/// </summary>
		static int Int(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
		static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static KeyCode Key(string name)
		{
			// Key names are matched with case, as the KeyCode members are spelled.
			if (!Enum.TryParse(name, out KeyCode key)) throw new ArgumentException("no key " + name);
			return key;
		}

		static void Click(GameObject target, string button, int count)
		{
			PointerEventData.InputButton b;
			// Mouse button names ignore case, so Right and right both parse.
			if (!Enum.TryParse(button, true, out b)) throw new ArgumentException("no mouse button " + button);
			EngineHost.Click(target, b, count);
		}

		/// <summary>
		/// Names from a scene root joined by '/'; "#N" is the Nth child.
		/// </summary>
		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			Transform t = null;
			foreach (GameObject root in EngineHost.Roots())
				if (root.name == parts[0] && (t == null || root.activeSelf && !t.gameObject.activeSelf)) t = root.transform;
			for (int i = 1; i < parts.Length && t != null; i++)
			{
				if (parts[i].StartsWith("#"))
				{
					int n = Int(parts[i].Substring(1));
					// An index past the last child yields null, which ends the walk and reports
					// 'nothing at' the path.
					t = n < t.childCount ? t.GetChild(n) : null;
				}
				else t = t.Find(parts[i]);
			}
			if (t == null) throw new ArgumentException("nothing at " + path);
			return t.gameObject;
		}

		void Show(GameObject go, string path)
		{
			// The named object is always described with its position, even when it shows nothing
			// else, and is marked hidden when it or any parent is inactive.
			output.WriteLine(path + Describe(go, true) + (go.activeInHierarchy ? "" : " (hidden)"));
			ShowChildren(go.transform, "  ", "");
		}

		// Objects that show nothing themselves are folded into their children's paths.
		void ShowChildren(Transform parent, string indent, string path)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				// Inactive children and their whole subtrees are left out.
				if (!child.gameObject.activeSelf) continue;
				string described = Describe(child.gameObject, false);
				// Example: a child Row with nothing to show and a grandchild Label with text
				// prints as 'Row/Label text=...' at Row's indent.
				if (described.Length == 0) ShowChildren(child, indent, path + child.name + "/");
				else
				{
					output.WriteLine(indent + path + child.name + described);
					ShowChildren(child, indent + "  ", "");
				}
			}
		}

		/// <summary>
		/// What the screen shows of one object: texts, sprites and colours, item names, fields and
		/// buttons, world positions, tiles and particles.
		/// </summary>
		static string Describe(GameObject go, bool always)
		{
			StringBuilder s = new StringBuilder();
			// An item's own Image is its icon, so the image part below is skipped for items.
			UIItem item = go.GetComponent<UIItem>();
			if (item != null)
			{
				s.Append(" item=\"" + item.itemName + "\" " + item.itemQuality + " " + item.itemType + " price=" + item.price);
				if (item.isStackable) s.Append(" count=" + item.count);
			}
			Text text = go.GetComponent<Text>();
			// Line breaks are escaped so that each object stays on one output line.
			if (text != null && text.enabled) s.Append(" text=\"" + text.text.Replace("\r\n", "\\n").Replace("\n", "\\n") + "\"" + Colour(text.color));
			Image image = go.GetComponent<Image>();
			if (image != null && image.sprite != null && item == null) s.Append(" image=" + (image.sprite.name.Length > 0 ? image.sprite.name : "drawn") + Colour(image.color));
			RawImage raw = go.GetComponent<RawImage>();
			// Counts the texture's pixels whose alpha is below full.
			if (raw != null && raw.texture is Texture2D tex) s.Append(" fog cleared=" + Cleared(tex));
			InputField field = go.GetComponent<InputField>();
			if (field != null) s.Append(" field=\"" + field.text + "\"");
			Dropdown dropdown = go.GetComponent<Dropdown>();
			// A value outside the options prints the index and the count without a caption.
			if (dropdown != null) s.Append(" option=" + dropdown.value + (dropdown.value < dropdown.options.Count ? ":\"" + dropdown.options[dropdown.value].text + "\"" : "") + " of " + dropdown.options.Count);
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null) s.Append(toggle.isOn ? " on" : " off");
			UnityEngine.UI.Slider slider = go.GetComponent<UnityEngine.UI.Slider>();
			if (slider != null) s.Append(" value=" + Num(slider.value));
			Button button = go.GetComponent<Button>();
			if (button != null) s.Append(button.interactable ? " button" : " button(off)");
			SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
			if (sprite != null) s.Append(" sprite=" + (sprite.sprite != null ? sprite.sprite.name : "none") + Colour(sprite.color) + (sprite.flipX ? " flipped" : ""));
			Renderer renderer = go.GetComponent<Renderer>();
			if (renderer != null && renderer.sharedMaterial != null)
				foreach (KeyValuePair<string, float> p in EngineHost.MaterialFloats(renderer.sharedMaterial)) s.Append(" " + p.Key + "=" + Num(p.Value));
			Tilemap map = go.GetComponent<Tilemap>();
			if (map != null) s.Append(" tiles=" + map.tileCount);
			ParticleSystem particles = go.GetComponent<ParticleSystem>();
			if (particles != null && particles.emitted > 0) s.Append(" emitted=" + particles.emitted);
			AudioSource audio = go.GetComponent<AudioSource>();
			if (audio != null && audio.played.Count > 0) s.Append(" played=" + string.Join(",", audio.played.ConvertAll(c => c != null ? c.name : "none")));
			Rigidbody body = go.GetComponent<Rigidbody>();
			if (body != null) s.Append(" spin=" + Num(body.angularVelocity.x));
			// Non-UI objects report their world position when always is set or when they have a
			// sprite or a 2D collider; UI objects report a screen point only when always is set.
			if (!(go.transform is RectTransform) && (always || sprite != null || go.GetComponent<Collider2D>() != null))
				s.Append(" at " + go.transform.position);
			else if (always && go.transform is RectTransform) s.Append(" at " + EngineHost.ScreenPoint(go));
			return s.ToString();
		}

		static string Colour(Color c)
		{
			// White is the default colour and is left out to keep lines short.
			return c == Color.white ? "" : " colour=" + Num(c.r) + "," + Num(c.g) + "," + Num(c.b) + "," + Num(c.a);
		}

		/// <summary>
		/// Negative zero is mapped to zero so both print alike; '0.##' keeps at most two decimals,
		/// so 1.234 prints 1.23 and 0.5 prints 0.5.
		/// </summary>
		static string Num(float f) { return (f == 0 ? 0f : f).ToString("0.##", CultureInfo.InvariantCulture); }

		static int Cleared(Texture2D tex)
		{
			int n = 0;
			foreach (Color32 c in tex.GetPixels32()) if (c.a < 255) n++;
			return n;
		}
	}
}
