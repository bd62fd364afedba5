// Stand-in for the engine's UI controls (UnityEngine.UI): they keep their values and fire their
// events (Button.onClick on a click, Toggle/Slider/InputField onValueChanged when the value changes).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }

		public Sprite pressedSprite { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		bool m_Interactable = true;
		Image m_Image;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public SpriteState spriteState { get; set; }

		// A control made in the editor carries its Image; one is added when the object has none.
		public Image image
		{
			get
			{
				if (!m_Image)
				{
					m_Image = GetComponent<Image>();
				}
				if (!m_Image)
				{
					m_Image = gameObject.AddComponent<Image>();
				}
				return m_Image;
			}
			set { m_Image = value; }
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent {}

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// The pointer button is not checked here. Unity's Button reacts to left clicks only.
			if (IsActive() && interactable)
			{
				m_OnClick.Invoke();
			}
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> {}

		bool m_IsOn;
		ToggleGroup m_Group;
		ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public ToggleGroup group
		{
			get { return m_Group; }
			set { m_Group = value; }
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
				{
					return;
				}
				m_IsOn = value;
				if (value && m_Group)
				{
					m_Group.NotifyToggleOn(this);
				}
				m_OnValueChanged.Invoke(value);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// As with Button, any pointer button flips the toggle here. Unity's Toggle reacts to
			// left clicks only.
			if (IsActive() && interactable)
			{
				isOn = !isOn;
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		// The other active toggles of this group are turned off.
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in FindObjectsOfType<Toggle>())
			{
				if (other.group == this && other != toggle)
				{
					other.isOn = false;
				}
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> {}

		float m_MaxValue = 1f;
		float m_Value;
		SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				m_MaxValue = value;
				Set(m_Value);
			}
		}

		public float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		void Set(float input)
		{
			input = Mathf.Clamp(input, 0f, m_MaxValue);
			if (input == m_Value)
			{
				return;
			}
			m_Value = input;
			m_OnValueChanged.Invoke(input);
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> {}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> {}

		string m_Text = string.Empty;
		Graphic m_Placeholder;
		SubmitEvent m_OnEndEdit = new SubmitEvent();
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		/// <summary>
		/// Nothing in this stub invokes onEndEdit. Unity fires it when editing of the field ends.
		/// </summary>
		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (value == m_Text)
				{
					return;
				}
				m_Text = value;
				m_OnValueChanged.Invoke(value);
			}
		}

		// A field made in the editor has a "Placeholder" child with a Text; one is made when missing.
		public Graphic placeholder
		{
			get
			{
				// Unity's getter creates nothing and gives null when no placeholder is set.
				if (!m_Placeholder)
				{
					GameObject child = new GameObject("Placeholder");
					child.transform.SetParent(transform, false);
					m_Placeholder = child.AddComponent<Text>();
				}
				return m_Placeholder;
			}
			set { m_Placeholder = value; }
		}
	}
}
