using UnityEngine;

/// <summary>
/// Which tween TweenOnEnable plays each time it is enabled.
/// </summary>
public enum TweenOnEnableType { Move, TextColor };
