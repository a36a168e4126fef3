using UnityEngine;

/// <summary>
/// Which tween TweenOnPlay or TutorialTweener plays.
/// </summary>
public enum TweenType { Color, Alpha, Move, PathMove, Scale, PathScale };
