// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): the
// components keep their values (text, colour, sprite, interactable, slider value). Nothing is drawn
// and nothing clicks: a button's onClick only takes listeners (the host taps the handlers).

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		[SerializeField] int m_SortingOrder;
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public Camera worldCamera;
		/// <summary>
		/// Empty in this stub; Unity's Canvas.ForceUpdateCanvases rebuilds the layout and geometry
		/// of every canvas at once.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		/// <summary>
		/// Drops the listener in this stub, unlike Unity, where it is kept and called each time the
		/// event is invoked, as on a button click.
		/// </summary>
		public void AddListener(UnityAction call) { }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Sprite m_OverrideSprite;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Sprite overrideSprite { get { return m_OverrideSprite ?? m_Sprite; } set { m_OverrideSprite = value; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : Events.UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	/// <summary>Value is kept between minValue and maxValue, as Unity's slider does.</summary>
	public class Slider : Selectable
	{
		[SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
		public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); } }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
	}

	public class Outline : Behaviour { }
}
