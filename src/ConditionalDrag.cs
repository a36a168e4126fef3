using UnityEngine;
using UnityEngine.UI;
using Lean;

public class ConditionalDrag : MonoBehaviour
{
    private MapPanel map;
    public float dragThreshold;
    public Vector2 min; 
    public Vector2 max;


    public float minX;
    public float minY;

    public float widthFactor;
    public float heightFactor;

    // these are subtracted from constraints to move up/right
    public float xConstraintModifier;
    public float yConstraintModifier;

    public RectTransform rt;

    public Button[] mapButtons;

	// Use this for initialization
	void Awake () 
	{
	    // map is read by UpdateConstraints and by the button lookup below, so it must be fetched
	    // first.
	    map = GetComponent<MapPanel>();
	    mapButtons = map.GetComponentsInChildren<Button>();
	    UpdateConstraints();


        // disables / enables map buttons based on finger up / finger down touch
        LeanTouch.OnDrag = DisableButtons;
        // Both hooks are set with "=", so each holds only this object's handler until something
        // else reassigns it.
        LeanTouch.OnFingerUp = EnableButtons;
	}

    // if dragged pass threshold, disable entire map panel
    private void DisableButtons(Vector2 pos)
    {
        // Only the length of pos counts, so a move in any direction past dragThreshold disables
        // the buttons until a finger lifts.
        if(Vector2.Distance(Vector2.zero, pos) > dragThreshold)
        {
            ToggleButtons(false);
        }
    }

    // toggle all buttons back on finger up
    private void EnableButtons(LeanFinger finger)
    {
        ToggleButtons(true);
    }

    // enable or disable map buttons
    private void ToggleButtons(bool state)
    {
        foreach(Button btn in mapButtons)
        {
            btn.interactable = state;
        }
    }
	
    protected virtual void LateUpdate()
    {
        // Only one-finger input moves the panel; two-finger input goes to PinchScale.
        if (LeanTouch.Fingers.Count == 1)
        {
            LeanTouch.MoveObject(transform,  LeanTouch.DragDelta, min, max);
        }
    }

    /// <summary>
    /// The bounds are symmetric around zero and grow with pinch scale. PinchScale.LateUpdate calls
    /// this every frame.
    /// </summary>
    public void UpdateConstraints()
    {

        float height = rt.rect.height;
        float width = rt.rect.width;
        // Example: width 1000, widthFactor 0.5, xConstraintModifier -100 and scale 2.2 give (500 -
        // 100) * 1 = 400, so x is limited to -400..400.
        float calcWidth = (width * widthFactor + xConstraintModifier)*(map.pinchScale.currentScale/2.2f);
        float calcHeight = (height * heightFactor + yConstraintModifier) *(map.pinchScale.currentScale/2.2f);

        min = new Vector2(-calcWidth, -calcHeight);
        max = new Vector2(calcWidth, calcHeight);

    }
}
