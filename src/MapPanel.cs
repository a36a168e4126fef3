/*
 * Holds references to a PinchScale and a ConditionalDrag, with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapPanel : MonoBehaviour {
    public PinchScale pinchScale;
    public ConditionalDrag drag;
}
