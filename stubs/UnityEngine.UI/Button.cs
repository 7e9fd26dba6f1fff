// Stand-in for UnityEngine.UI's Selectable and Button: interactable flag and an onClick event that Press() raises as a click does.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool IsInteractable()
		{
			return m_Interactable && enabled && gameObject.activeInHierarchy;
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		// A click: raises onClick if the button is active and interactable; an exception in a listener is logged.
		public bool Press()
		{
			if (!IsInteractable())
			{
				return false;
			}
			try
			{
				m_OnClick.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return true;
		}
	}
}
