// Stand-in for Unity's uGUI (UnityEngine.UI, see README): Graphic, Text, Image, RawImage, Selectable, Button,
// Slider and CanvasScaler as data on components. Nothing is drawn; Button and Slider keep their events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		private Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Image : MaskableGraphic { }

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public bool interactable = true;

		public virtual bool IsInteractable() { return interactable; }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// A click fires onClick only on an active, interactable button.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) onClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		private float m_Value;
		public float minValue = 0f, maxValue = 1f;
		public bool wholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();

		/// Clamped to minValue..maxValue (rounded with wholeNumbers); a change fires onValueChanged.
		public virtual float value
		{
			get { return m_Value; }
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

	public class CanvasScaler : UIBehaviour
	{
		public float matchWidthOrHeight;
	}
}
