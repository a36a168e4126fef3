// This script allows you to scale an object based on multiple finger pinches
using UnityEngine;
using Lean;

[RequireComponent(typeof(LeanSelectable))]
public class PinchScale : MonoBehaviour
{
    public float minScale;
    public float maxScale;
    

    public float currentScale = 1;
    private Vector3 defaultPosition;

    private MapPanel map;

    public Vector2 zoomTarget;
    
    void Awake()
    {
        map = GetComponent<MapPanel>();
    }

    /// <summary>
    /// Runs every frame, pinch or not, and refreshes the drag bounds each time.
    /// </summary>
    protected virtual void LateUpdate()
    {
        // Get the pinch scale of this frame
        float pinchScale = LeanTouch.PinchScale;

        // Inside the range, any pinch is applied around the fingers' center. At or past a bound,
        // only a pinch back toward the range is applied, with no center point.
        if (currentScale < maxScale && currentScale > minScale)
        {
            // Multiple the object's scale with the pinch scale
            LeanTouch.ScaleObjectRelative(transform, pinchScale, LeanTouch.GetCenterOfFingers(), null);

            // currentScale is the product of the applied factors, e.g. 1 × 1.1 × 1.1 = 1.21. One
            // step can carry it past a bound, and the branches below then allow only the way back.
            currentScale *= pinchScale;
        }
        else if (currentScale <= minScale && pinchScale > 1)
        {
            LeanTouch.ScaleObject(transform, pinchScale);
            currentScale *= pinchScale;
        }
        else if (currentScale >= maxScale && pinchScale < 1)
        {
            LeanTouch.ScaleObject(transform, pinchScale);
            currentScale *= pinchScale;
        }

        // update drag constraints
        map.drag.UpdateConstraints();
    }
}
