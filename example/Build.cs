using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Makes scene objects as the Unity editor would hold them: objects, UI rects, labels, buttons
	/// wired to the methods they call, windows and blank placeholder sprites.
	/// </summary>
	static class Build
	{
		public static GameObject Object(string name, Transform parent, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		public static GameObject Object(string name, Transform parent, Vector3 position, params Type[] components)
		{
			GameObject go = Object(name, parent, components);
			go.transform.localPosition = position;
			return go;
		}

		/// <summary>
		/// A UI object at x, y from its parent's centre.
		/// </summary>
		public static RectTransform Rect(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
		{
			Type[] types = new Type[components.Length + 1];
			types[0] = typeof(RectTransform);
			components.CopyTo(types, 1);
			RectTransform rt = (RectTransform)Object(name, parent, types).transform;
			rt.localPosition = new Vector3(x, y, 0);
			rt.sizeDelta = new Vector2(w, h);
			return rt;
		}

		public static Text Label(string name, Transform parent, float x, float y, string text, float w = 200, float h = 22)
		{
			Text label = Rect(name, parent, x, y, w, h, typeof(Text)).GetComponent<Text>();
			label.text = text;
			label.raycastTarget = false;
			return label;
		}

		public static Image Image(string name, Transform parent, float x, float y, float w, float h, Sprite sprite = null)
		{
			Image image = Rect(name, parent, x, y, w, h, typeof(Image)).GetComponent<Image>();
			image.sprite = sprite;
			return image;
		}

		/// <summary>
		/// A button with a "Text" label whose click calls method on target, with arg when given.
		/// </summary>
		public static Button Button(string name, Transform parent, float x, float y, string label, UnityEngine.Object target, string method, object arg = null, float w = 120, float h = 30)
		{
			Button button = Rect(name, parent, x, y, w, h, typeof(Image), typeof(Button)).GetComponent<Button>();
			Label("Text", button.transform, 0, 0, label, w, h);
			if (target != null) Call(button.onClick, target, method, arg);
			return button;
		}

		public static void Call(UnityEventBase e, UnityEngine.Object target, string method, object arg = null)
		{
			if (arg == null) e.AddPersistentListener(target, method);
			else e.AddPersistentListener(target, method, arg);
		}

		/// <summary>
		/// A window: background, a "HeaderText" that drags it, and a close button.
		/// </summary>
		public static WindowScript Window(string name, Transform parent, float x, float y, float w, float h, string header, bool active)
		{
			RectTransform rt = Rect(name, parent, x, y, w, h, typeof(Image), typeof(WindowScript));
			Label("HeaderText", rt, 0, h / 2 - 14, header, w - 60, 24).gameObject.AddComponent<DragWindow>();
			WindowScript window = rt.GetComponent<WindowScript>();
			Button("CloseButton", rt, w / 2 - 16, h / 2 - 14, "X", window, "CloseWindow", null, 24, 24);
			rt.gameObject.SetActive(active);
			return window;
		}

		/// <summary>
		/// SlotsPanel/Slots of a window with its slots filled and typed, as the scene holds them.
		/// </summary>
		public static SlotsScript Slots(WindowScript window, InventorySlotType type, int count, int columns, float top)
		{
			RectTransform panel = Rect("SlotsPanel", window.transform, 0, top, columns * 44, 44 * ((count + columns - 1) / columns));
			SlotsScript slots = Rect("Slots", panel, 0, 0, panel.sizeDelta.x, panel.sizeDelta.y, typeof(SlotsScript)).GetComponent<SlotsScript>();
			slots.slotsType = type;
			slots.slots = new InventorySlot[count];
			for (int i = 0; i < count; i++)
			{
				float x = (i % columns - (columns - 1) / 2f) * 44, y = panel.sizeDelta.y / 2 - 22 - i / columns * 44;
				slots.slots[i] = Slot("Slot" + i, slots.transform, x, y, type);
			}
			return slots;
		}

		public static InventorySlot Slot(string name, Transform parent, float x, float y, InventorySlotType type)
		{
			InventorySlot slot = Rect(name, parent, x, y, 42, 42, typeof(Image), typeof(InventorySlot)).GetComponent<InventorySlot>();
			slot.slotType = type;
			Image("Highlight", slot.transform, 0, 0, 42, 42).raycastTarget = false;
			return slot;
		}

		/// <summary>
		/// An item from Resources placed in a slot, as one put there in the editor.
		/// </summary>
		public static UIItem Item(string resource, InventorySlot slot)
		{
			GameObject prefab = Resources.Load<GameObject>(resource);
			UIItem item = UnityEngine.Object.Instantiate(prefab).GetComponent<UIItem>();
			item.prefabName = prefab.name;
			item.transform.SetParent(slot.transform, false);
			return item;
		}

		public static Sprite Sprite(string name)
		{
			Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(8, 8), new UnityEngine.Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
		}

		public static AudioClip Clip(string name)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			return clip;
		}

		/// <summary>
		/// Sets a [SerializeField] field that the script keeps private, as the inspector does.
		/// </summary>
		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}

		public static T Asset<T>(string name) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			asset.name = name;
			return asset;
		}
	}
}
