// Stand-in for the Unity engine: the UI event system (written for this project, not Unity's code).
// An event goes to the nearest object at or above its target that handles it; a raycast finds the
// UI graphics under a screen point, topmost first.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }

		public InputButton button;
		public int clickCount = 1;
		public GameObject pointerDrag;
		public Vector2 position;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }

		void OnEnable() { if (current == null) current = this; }
		void OnDisable() { if (current == this) current = null; }

		public bool IsPointerOverGameObject() { return Raycast(Input.mousePosition).Count > 0; }

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (GameObject go in Raycast(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = go });
		}

		// UI graphics under the point that take raycasts, the last drawn first.
		internal static List<GameObject> Raycast(Vector2 point)
		{
			List<GameObject> hits = new List<GameObject>();
			foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
				foreach (Graphic g in canvas.GetComponentsInChildren<Graphic>())
				{
					if (!g.raycastTarget || !g.isActiveAndEnabled || !(g.transform is RectTransform rt)) continue;
					if (rt.ScreenRect().Contains(point)) hits.Add(g.gameObject);
				}
			hits.Reverse();
			return hits;
		}

		// The nearest object at or above the target that handles the event.
		internal static GameObject HandlerOf<T>(GameObject target) where T : IEventSystemHandler
		{
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
			return null;
		}

		static List<T> Handlers<T>(GameObject go)
		{
			List<T> handlers = new List<T>();
			foreach (Component c in go.components)
				if (c is T h && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
			return handlers;
		}

		// Sends the event to the handlers on that nearest object and returns it (null when none).
		internal static GameObject Execute<T>(GameObject target, Action<T> send) where T : IEventSystemHandler
		{
			GameObject handler = HandlerOf<T>(target);
			if (handler == null) return null;
			foreach (T h in Handlers<T>(handler))
			{
				try { send(h); }
				catch (Exception e)
				{
					Runtime.Report(e);
				}
			}
			return handler;
		}
	}
}
