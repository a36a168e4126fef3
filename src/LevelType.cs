using UnityEngine;

/// <summary>
/// Kind of map node; it picks the text of the level panel.
/// </summary>
public enum LevelType { Normal, Cinematic, SpecialBoss };
