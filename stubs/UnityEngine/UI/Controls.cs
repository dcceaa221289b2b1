// Stand-in for Unity's UnityEngine.UI controls and layout: Selectable, Button, Slider, Dropdown,
// InputField, ScrollRect, LayoutElement, VerticalLayoutGroup, RectMask2D. Values and events behave as in
// Unity; there is no rendering, layout pass or built-in pointer handling beyond Button's click (controls take presses).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public bool interactable = true;
		public Graphic targetGraphic;

		/// <summary>The target graphic as an Image. A blank placeholder stands for a prefab control,
		/// whose target graphic is its own Image.</summary>
		public Image image
		{
			get { if (targetGraphic == null && gameObject.isBlank) targetGraphic = GetComponent<Image>(); return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }
		public virtual bool IsInteractable() { return interactable; }
		// A control takes the presses on it (Unity shows them as its pressed state), so they do not reach handlers above it.
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) onClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public float minValue = 0f, maxValue = 1f;
		public bool wholeNumbers;
		[SerializeField] private float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		/// <summary>Clamped to minValue..maxValue (rounded with wholeNumbers); a change fires onValueChanged.</summary>
		public float value
		{
			get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public Sprite image;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
		}

		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		[SerializeField] private Text m_CaptionText;
		public List<OptionData> options = new List<OptionData>();
		[SerializeField] private int m_Value;
		public DropdownEvent onValueChanged = new DropdownEvent();

		/// <summary>The caption label; on a blank placeholder, its child "Label" as in Unity's default dropdown.</summary>
		public Text captionText
		{
			get { if (m_CaptionText == null && gameObject.isBlank) m_CaptionText = transform.Find("Label").GetComponent<Text>(); return m_CaptionText; }
			set { m_CaptionText = value; }
		}

		/// <summary>Ignored while there are no options; otherwise clamped to an option index, then shown.</summary>
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}

		public void RefreshShownValue()
		{
			if (captionText != null) captionText.text = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text ?? "" : "";
		}
	}

	public class InputField : Selectable
	{
		[SerializeField] private string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public Vector2 velocity { get; set; }
		public void StopMovement() { velocity = Vector2.zero; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public float minWidth = -1f, minHeight = -1f;
	}

	[RequireComponent(typeof(RectTransform))]
	public class VerticalLayoutGroup : UIBehaviour { }

	[RequireComponent(typeof(RectTransform))]
	public class RectMask2D : UIBehaviour { }
}
