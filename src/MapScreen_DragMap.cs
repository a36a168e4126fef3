/*
 * Lets the player drag the map image with the pointer, keeping it inside a range around the
 * camera. Drag start records the image and pointer positions. Each drag frame moves the image by
 * the pointer's travel since then. Drag end can snap it back. Starting a drag or clicking hides
 * the level info panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapScreen_DragMap : MonoBehaviour, IBeginDragHandler, IDragHandler , IEndDragHandler , IPointerClickHandler {


	Vector3 startPosition;
	Vector3 startMousePosition;
	
	public bool shouldReturn;

	public GameObject LevelInfo;

	public GameObject cam;


	
	void Start () 
	{
	
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (this.LevelInfo.activeInHierarchy)
			this.LevelInfo.SetActive (false);

		startPosition = transform.position;
		
		// The pointer position comes from Input, not eventData, and every offset in OnDrag is
		// measured from this point.
		startMousePosition = Input.mousePosition;
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		Vector3 mousePosition = Input.mousePosition;
		Vector3 offset = mousePosition - startMousePosition;


		Vector3 dragPosition = this.startPosition + offset;
		// The y range is camera y ± (half image height − orthographic size); for example, height
		// 20 and size 5 allow camera y ± 5.
		dragPosition.y = Mathf.Clamp (dragPosition.y, ((cam.transform.position.y - ((this.transform.GetComponent<Image> ().rectTransform.rect.height / 2f) - cam.GetComponent<Camera> ().orthographicSize))), ((cam.transform.position.y + ((this.transform.GetComponent<Image> ().rectTransform.rect.height / 2f) - cam.GetComponent<Camera> ().orthographicSize))));
		// The x range is camera x ± (half image width − 1.75 × orthographic size).
		dragPosition.x = Mathf.Clamp (dragPosition.x, ((cam.transform.position.x - ((this.transform.GetComponent<Image> ().rectTransform.rect.width / 2f)  - cam.GetComponent<Camera> ().orthographicSize* 1.75f))), ((cam.transform.position.x + ((this.transform.GetComponent<Image> ().rectTransform.rect.width / 2f)  - cam.GetComponent<Camera> ().orthographicSize* 1.75f))));
		transform.position = dragPosition;



	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		// With shouldReturn, the image goes back to where this drag began, no matter how far it
		// was dragged.
		if (this.shouldReturn)
			transform.position = startPosition;
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		if (this.LevelInfo.activeInHierarchy)
			this.LevelInfo.SetActive (false);
	}
}
