// Stand-in for Unity's UI (UnityEngine.UI) and event interfaces (UnityEngine.EventSystems): Text, Image, RawImage,
// Button, Toggle kept as plain records. Plain own code; nothing is drawn and no event system picks pointers.

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public Material material;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
		// Layout element values: an image asks for no flexible space.
		public float flexibleWidth { get { return -1f; } }
		public float flexibleHeight { get { return -1f; } }
	}

	public class RawImage : Graphic { }

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable { }

	public class Toggle : Selectable { public bool isOn; }
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position, delta, pressPosition;
	}
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
