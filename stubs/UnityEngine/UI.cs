// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: the widgets hold their values
// and fire their events (a click, a changed text or value) as Unity's do; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		/// <summary>The calls the designer wired in the Inspector; they run before those the code added.</summary>
		internal readonly List<Action<object>> persistentCalls = new List<Action<object>>();
		internal void InvokePersistent(object arg) { foreach (var c in persistentCalls.ToArray()) EngineHost.Guard(() => c(arg)); }
	}
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke() { InvokePersistent(null); foreach (var c in calls.ToArray()) EngineHost.Guard(() => c()); }
	}
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke(T0 arg) { InvokePersistent(arg); foreach (var c in calls.ToArray()) EngineHost.Guard(() => c(arg)); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
	}
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}
	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public FontStyle fontStyle;
		public float lineSpacing = 1;
		// the width the text asks for, at about half an em a character
		public float preferredWidth => (text ?? "").Length * fontSize * 0.5f;
		/// <summary>
		/// Counts lines only by '\n', with no wrapping or font metrics as in Unity: "a\nb" at size
		/// 14 and spacing 1 gives 28.
		/// </summary>
		public float preferredHeight => ((text ?? "").Count(c => c == '\n') + 1) * fontSize * lineSpacing;
	}

	public class Image : MaskableGraphic
	{
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		/// <summary>
		/// These are plain fields: unlike Unity, changing them neither re-clamps value nor fires
		/// onValueChanged.
		/// </summary>
		public float minValue = 0, maxValue = 1;
		public bool wholeNumbers;
		float v;
		public float value
		{
			get => v;
			set
			{
				var nv = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
				if (nv == v) return;
				v = nv;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		[Serializable]
		public class OptionData
		{
			public string text;
			public OptionData() { }
		}
		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options = new List<OptionData>();
		public Text captionText;
		int v;
		public int value
		{
			get => v;
			set
			{
				var nv = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
				if (nv == v) return;
				v = nv;
				RefreshShownValue();
				onValueChanged.Invoke(v);
			}
		}
		/// <summary>
		/// Unlike Unity's ClearOptions, this does not call RefreshShownValue, so captionText keeps
		/// its old text.
		/// </summary>
		public void ClearOptions() { options.Clear(); v = 0; }
		public void RefreshShownValue() { if (captionText != null && v < options.Count) captionText.text = options[v].text; }
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public int characterLimit;
		public Text textComponent;
		public int caretPosition;
		string t = "";
		public string text
		{
			get => t;
			set
			{
				value ??= "";
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (value == t) return;
				t = value;
				caretPosition = t.Length;
				onValueChanged.Invoke(t);
			}
		}
		public float preferredHeight => textComponent != null ? textComponent.preferredHeight : (t.Split('\n').Length) * 14f;
		/// <summary>
		/// shift is ignored here; in Unity, true extends the selection to the end.
		/// </summary>
		public void MoveTextEnd(bool shift) => caretPosition = t.Length;
		/// <summary>
		/// These bodies are empty here; in Unity they give and take the field's input focus.
		/// </summary>
		public void ActivateInputField() { }
		public void DeactivateInputField() { }
		/// <summary>What typing does: the text changes, then editing ends.</summary>
		public void Type(string value)
		{
			text = value;
			onEndEdit.Invoke(t);
		}
	}

	public class LayoutGroup : UIBehaviour { }
	public class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
	}
}
