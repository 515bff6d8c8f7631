// Stand-in for the Unity engine: UI components keep their state and draw nothing; a click is onClick.Invoke().
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color m_Color = Color.white;

		public Color color
		{
			get { return this.m_Color; }
			set { this.m_Color = value; }
		}
	}

	public class Text : Graphic
	{
		private string m_Text = string.Empty;

		public string text
		{
			get { return this.m_Text; }
			set { this.m_Text = value ?? string.Empty; }
		}
	}

	public class Image : Graphic
	{
		private Sprite m_Sprite;

		public Sprite sprite
		{
			get { return this.m_Sprite; }
			set { this.m_Sprite = value; }
		}
	}

	public class Button : UIBehaviour
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick => this.m_OnClick;
	}

	public class Toggle : UIBehaviour
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool m_IsOn;
		private ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged => this.m_OnValueChanged;

		public bool isOn
		{
			get { return this.m_IsOn; }
			set
			{
				if (this.m_IsOn != value)
				{
					this.m_IsOn = value;
					this.m_OnValueChanged.Invoke(value);
				}
			}
		}
	}

	public class InputField : UIBehaviour
	{
		private string m_Text = string.Empty;

		public string text
		{
			get { return this.m_Text; }
			set { this.m_Text = value ?? string.Empty; }
		}
	}
}
