// Stand-in for the Unity engine: UI components and their events (written for this project, not
// Unity's code). Nothing is drawn; texts, sprites, colours and values are kept for the host to show.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	// A call set up in the scene: the target object, its method's name and an optional fixed
	// argument. Instantiate copies it and points the target at the clone.
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public bool hasArgument;
		public float floatArgument;
		public int intArgument;
		public bool boolArgument;
		public string stringArgument;
		public Object objectArgument;
		public int argumentKind;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void AddPersistentListener(Object target, string methodName)
		{
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
		}

		public void AddPersistentListener(Object target, string methodName, object argument)
		{
			PersistentCall call = new PersistentCall { target = target, methodName = methodName, hasArgument = true };
			switch (argument)
			{
				case int i: call.intArgument = i; call.argumentKind = 1; break;
				case float f: call.floatArgument = f; call.argumentKind = 2; break;
				case bool b: call.boolArgument = b; call.argumentKind = 3; break;
				case string s: call.stringArgument = s; call.argumentKind = 4; break;
				default: call.objectArgument = (Object)argument; call.argumentKind = 5; break;
			}
			persistentCalls.Add(call);
		}

		protected void InvokePersistent(object[] dynamicArgs)
		{
			foreach (PersistentCall call in new List<PersistentCall>(persistentCalls))
			{
				if (call.target == null) continue;
				object[] args = call.hasArgument ? new[] { Argument(call) } : dynamicArgs;
				MethodInfo method = Find(call.target.GetType(), call.methodName, args);
				if (method == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
				try
				{
					method.Invoke(call.target, method.GetParameters().Length == 0 ? null : args);
				}
				catch (TargetInvocationException e)
				{
					Runtime.Report(e.InnerException);
				}
			}
		}

		static object Argument(PersistentCall call)
		{
			switch (call.argumentKind)
			{
				case 1: return call.intArgument;
				case 2: return call.floatArgument;
				case 3: return call.boolArgument;
				case 4: return call.stringArgument;
				default: return call.objectArgument;
			}
		}

		static MethodInfo Find(Type type, string name, object[] args)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (m.Name != name) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) none = m;
				else if (ps.Length == 1 && args.Length == 1 && (args[0] == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(args[0])))
					return m;
			}
			return none;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] List<Action> listeners = new List<Action>();

		public void AddListener(Action call) { (listeners ??= new List<Action>()).Add(call); }

		public void Invoke()
		{
			InvokePersistent(new object[0]);
			if (listeners != null) foreach (Action a in new List<Action>(listeners)) a();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] List<Action<T0>> listeners = new List<Action<T0>>();

		public void AddListener(Action<T0> call) { (listeners ??= new List<Action<T0>>()).Add(call); }

		public void Invoke(T0 arg)
		{
			InvokePersistent(new object[] { arg });
			if (listeners != null) foreach (Action<T0> a in new List<Action<T0>>(listeners)) a(arg);
		}
	}
}

namespace UnityEngine.UI
{
	public class Canvas : MonoBehaviour { }

	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}

	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		/// <summary>
		/// Enclosing canvas groups are not consulted in this stub, unlike Unity, where a parent
		/// CanvasGroup with interactable turned off also blocks the selectable.
		/// </summary>
		internal bool Usable { get { return interactable && isActiveAndEnabled; } }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && Usable) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && Usable) isOn = !isOn;
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = string.Empty;
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value) return;
				m_Text = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable] public class OptionData { public string text; }
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		public Text captionText;
		public List<OptionData> options = new List<OptionData>();
		[SerializeField] int m_Value;
		public DropdownEvent onValueChanged = new DropdownEvent();

		public int value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
				if (m_Value == value) return;
				m_Value = value;
				RefreshShownValue();
				onValueChanged.Invoke(value);
			}
		}

		public void ClearOptions()
		{
			options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		public void AddOptions(List<string> texts)
		{
			foreach (string t in texts) options.Add(new OptionData { text = t });
			RefreshShownValue();
		}

		public void RefreshShownValue()
		{
			if (captionText != null) captionText.text = m_Value < options.Count ? options[m_Value].text : string.Empty;
		}
	}

	// Dragging sets the value from where the pointer is along the slider's width.
	public class Slider : Selectable, IDragHandler, IBeginDragHandler
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		public float minValue;
		public float maxValue = 1f;
		[SerializeField] float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (m_Value == value) return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}

		public void OnBeginDrag(PointerEventData eventData) { OnDrag(eventData); }

		public void OnDrag(PointerEventData eventData)
		{
			if (!Usable) return;
			Rect r = ((RectTransform)transform).ScreenRect();
			// The value is a linear map of the pointer's x across the whole rect in this stub,
			// unlike Unity, whose slider measures within its handle or fill area and follows its
			// direction and whole-numbers settings.
			value = Mathf.Lerp(minValue, maxValue, r.width > 0 ? (eventData.position.x - r.xMin) / r.width : 0);
		}
	}
}
