// Plain stand-in for the engine: UI components keep their state and events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		UnityAction a;
		public void AddListener(UnityAction call) => a += call;
		public void RemoveAllListeners() => a = null;
		public void Invoke() => a?.Invoke();
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
	public interface ISelectHandler { void OnSelect(BaseEventData eventData); }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		void OnEnable() => current = this;
		public void SetSelectedGameObject(GameObject selected)
		{
			// Sends OnSelect to the new object only; Unity also sends OnDeselect to the one
			// selected before.
			currentSelectedGameObject = selected;
			if (selected) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData(this));
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Selectable FindSelectableOnUp() => Next(-1);
		public Selectable FindSelectableOnDown() => Next(1);
		public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
		/// <summary>
		/// Steps through siblings in hierarchy order, skipping inactive ones; Unity follows the
		/// navigation settings, by default choosing by position.
		/// </summary>
		Selectable Next(int d)
		{
			var k = transform.parent0?.kids;
			if (k != null)
				for (int i = k.IndexOf(transform) + d; i >= 0 && i < k.Count; i += d)
					if (k[i].GetComponent<Selectable>() is Selectable s && s.isActiveAndEnabled) return s;
			return null;
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new();
	}

	public class Toggle : Selectable
	{
		/// <summary>
		/// Setting it raises no change event and ignores toggle groups, unlike Unity's Toggle.
		/// </summary>
		public bool isOn { get; set; }
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
		public virtual void OnPointerClick(PointerEventData eventData) => Select();
	}

	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public Vector2 spacing { get; set; }
		public int constraintCount { get; set; } = 2;
	}
}
