using UnityEngine;

/// <summary>
/// The five tutorials; each has its own "showTurials" flag in the saved data.
/// </summary>
public enum TutorialType { Jump, Dash, Slow, Float, Attack };
