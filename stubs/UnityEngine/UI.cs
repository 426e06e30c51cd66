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
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		public abstract int GetListenerCount();
		/// <summary>The calls the designer wired in the Inspector; they run before those the code added.</summary>
		internal readonly List<Action<object>> persistentCalls = new List<Action<object>>();
		internal void InvokePersistent(object arg) { foreach (var c in persistentCalls.ToArray()) EngineHost.Guard(() => c(arg)); }
	}
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke() { InvokePersistent(null); foreach (var c in calls.ToArray()) EngineHost.Guard(() => c()); }
		public override int GetListenerCount() => calls.Count;
	}
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke(T0 arg) { InvokePersistent(arg); foreach (var c in calls.ToArray()) EngineHost.Guard(() => c(arg)); }
		public override int GetListenerCount() => calls.Count;
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public GameObject pointerPress;
		public int clickCount = 1;
	}
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public class UIBehaviour : MonoBehaviour { }
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current => FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject go) => currentSelectedGameObject = go;
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int pointerId) => false;
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;
		public RectTransform rectTransform => (RectTransform)transform;
		public virtual void SetAllDirty() { }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color.a = alpha;
	}
	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public Font font;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public float lineSpacing = 1;
		// the width the text asks for, at about half an em a character
		public float preferredWidth => (text ?? "").Length * fontSize * 0.5f;
		public float preferredHeight => ((text ?? "").Count(c => c == '\n') + 1) * fontSize * lineSpacing;
	}
	public class Font : Object { }

	public enum ImageType { Simple, Sliced, Tiled, Filled }
	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public Sprite overrideSprite;
		public float fillAmount = 1;
		public bool preserveAspect;
		public Image.Type type;
		public enum Type { Simple, Sliced, Tiled, Filled }
	}
	public class RawImage : MaskableGraphic { public Texture texture; }

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public bool IsInteractable() => interactable && enabled;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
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
			public Sprite image;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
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
		public void ClearOptions() { options.Clear(); v = 0; }
		public void AddOptions(List<string> list) => options.AddRange(list.Select(s => new OptionData(s)));
		public void AddOptions(List<OptionData> list) => options.AddRange(list);
		public void AddOptions(List<Sprite> list) => options.AddRange(list.Select(s => new OptionData(s)));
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
		public Graphic placeholder;
		public int caretPosition;
		public bool isFocused { get; private set; }
		public bool readOnly;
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
		public float preferredWidth => textComponent != null ? textComponent.preferredWidth : t.Length * 7f;
		public void MoveTextEnd(bool shift) => caretPosition = t.Length;
		public void MoveTextStart(bool shift) => caretPosition = 0;
		public void ActivateInputField() => isFocused = true;
		public void DeactivateInputField() => isFocused = false;
		public void Select() => isFocused = true;
		/// <summary>What typing does: the text changes, then editing ends.</summary>
		public void Type(string value)
		{
			isFocused = true;
			text = value;
			isFocused = false;
			onEndEdit.Invoke(t);
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Vector2 normalizedPosition;
		public float verticalNormalizedPosition = 1;
		public float horizontalNormalizedPosition;
		public bool vertical = true, horizontal;
	}
	public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
	public class LayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); }
	public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; public bool childForceExpandWidth = true, childForceExpandHeight = true; }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
		public int constraintCount;
	}
	public class LayoutElement : UIBehaviour { public float preferredWidth = -1, preferredHeight = -1, minWidth = -1, minHeight = -1; }
	public class ContentSizeFitter : UIBehaviour { }
	public class CanvasScaler : UIBehaviour { public Vector2 referenceResolution = new Vector2(750, 1334); public float matchWidthOrHeight; }
	public class GraphicRaycaster : UIBehaviour { }
	public static class LayoutRebuilder { public static void ForceRebuildLayoutImmediate(RectTransform rect) { } }
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public class RectOffset { public int left, right, top, bottom; }
}
