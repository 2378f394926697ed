// Stand-in for the Unity engine: what the host program uses to do Unity's part (written for this
// project, not Unity's code). It registers scene builders, runs the frames, feeds the input and
// points the UI events at objects.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The current scene ends and the named one is built once the frame is over.
		public static void LoadScene(string sceneName) { EngineHost.pendingScene = sceneName; }
	}
}

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
		static float fixedTimeOwed;
		internal static string pendingScene;

		public static List<Exception> Exceptions { get { return Runtime.exceptions; } }

		public static void RegisterScene(string name, Action build) { builders[name] = build; }

		// Ends the current scene's objects and builds the named one; its objects wake once all are
		// made, in creation order.
		public static void LoadScene(string name)
		{
			if (!builders.TryGetValue(name, out Action build)) throw new ArgumentException("No scene named " + name);
			pendingScene = null;
			Runtime.Clear();
			Physics2D.Clear();
			Runtime.suspended++;
			try { build(); }
			finally { Runtime.suspended--; }
			Runtime.WakeAll(Runtime.SceneObjects());
		}

		// Ends the scene and forgets the input, the time, the screen and quality settings and the errors, for a fresh start.
		public static void Reset()
		{
			Runtime.Clear();
			Physics2D.Clear();
			Runtime.exceptions.Clear();
			Input.held.Clear();
			Input.pressed.Clear();
			Input.pointer = Vector3.zero;
			releaseAfterFrame.Clear();
			pendingScene = null;
			fixedTimeOwed = 0;
			Time.timeScale = 1f;
			Screen.SetResolution(1600, 900, false);
			QualitySettings.SetQualityLevel(2);
		}

		// A prefab made by a scene builder: an asset outside the scene.
		public static void MakePrefab(GameObject go) { Runtime.MakeAsset(go); }

		public static void AddShader(string name) { Shader.Add(name); }

		// The values set on a material, by property name, for the host to show.
		public static Dictionary<string, float> MaterialFloats(Material material)
		{
			Dictionary<string, float> values = new Dictionary<string, float>();
			foreach (KeyValuePair<int, float> p in material.floats) values[Shader.PropertyName(p.Key)] = p.Value;
			return values;
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down && Input.held.Add(key)) Input.pressed.Add(key);
			if (!down) Input.held.Remove(key);
		}

		// Down for the next frame only.
		public static void PressKey(KeyCode key)
		{
			SetKey(key, true);
			releaseAfterFrame.Add(key);
		}

		public static Vector3 MousePosition { get { return Input.pointer; } set { Input.pointer = value; } }

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			Runtime.Broadcast("Start");
			fixedTimeOwed += Time.deltaTime;
			while (fixedTimeOwed >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedTimeOwed -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					Runtime.Broadcast("FixedUpdate");
					Physics2D.Step(Time.fixedDeltaTime);
					foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(Time.fixedDeltaTime);
				}
				finally { Time.inFixedStep = false; }
			}
			Runtime.Broadcast("Update");
			Runtime.Broadcast("LateUpdate");
			foreach (KeyCode key in Input.pressed)
			{
				if (key >= KeyCode.Mouse0) continue;
				Event.current = new Event { type = EventType.KeyDown, keyCode = key };
				Runtime.Broadcast("OnGUI");
			}
			Event.current = null;
			Runtime.FlushDestroyed();
			Input.pressed.Clear();
			foreach (KeyCode key in releaseAfterFrame) Input.held.Remove(key);
			releaseAfterFrame.Clear();
			if (pendingScene != null) LoadScene(pendingScene);
		}

		public static List<GameObject> Roots()
		{
			return Runtime.SceneObjects().FindAll(go => go.transform.parent == null);
		}

		// Where the object is on the screen: a UI rect's centre, or a world object's position.
		public static Vector2 ScreenPoint(GameObject go)
		{
			if (go.transform is RectTransform rt) return rt.ScreenRect().center;
			Camera cam = Camera.main;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
		}

		static PointerEventData Pointer(Vector2 at, PointerEventData.InputButton button, int clicks)
		{
			Input.pointer = at;
			return new PointerEventData(EventSystem.current) { position = at, button = button, clickCount = clicks };
		}

		public static GameObject Click(GameObject target, PointerEventData.InputButton button, int clicks)
		{
			PointerEventData data = Pointer(ScreenPoint(target), button, clicks);
			return EventSystem.Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
		}

		public static GameObject Hover(GameObject target)
		{
			PointerEventData data = Pointer(ScreenPoint(target), PointerEventData.InputButton.Left, 0);
			return EventSystem.Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
		}

		public static GameObject Unhover(GameObject target)
		{
			PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.pointer };
			return EventSystem.Execute<IPointerExitHandler>(target, h => h.OnPointerExit(data));
		}

		// Drags the object to the target object, or to a screen point when there is none, and drops
		// it on what is there.
		public static GameObject Drag(GameObject source, GameObject target, Vector2 point)
		{
			PointerEventData data = Pointer(ScreenPoint(source), PointerEventData.InputButton.Left, 1);
			data.pointerDrag = EventSystem.HandlerOf<IDragHandler>(source) ?? EventSystem.HandlerOf<IBeginDragHandler>(source);
			if (data.pointerDrag == null) return null;
			EventSystem.Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
			Vector2 end = target != null ? ScreenPoint(target) : point;
			Input.pointer = end;
			data.position = end;
			EventSystem.Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
			if (target == null)
			{
				List<GameObject> hits = EventSystem.Raycast(end);
				target = hits.Count > 0 ? hits[0] : null;
			}
			GameObject dropped = EventSystem.Execute<IDropHandler>(target, h => h.OnDrop(data));
			EventSystem.Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
			return dropped;
		}
	}
}
