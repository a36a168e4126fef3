/*
 * Two achievement kinds: standard as 0, incremental as 1.
 */
using UnityEngine;

public enum GPAchievementType {
	TYPE_STANDARD = 0,
	TYPE_INCREMENTAL = 1
}
