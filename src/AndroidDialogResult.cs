/*
 * Six dialog outcomes, from YES at 0 to CLOSED at 5.
 */
using UnityEngine;

public enum AndroidDialogResult {
	YES = 0,
	NO = 1,
	RATED = 2,
	REMIND = 3,
	DECLINED = 4,
	CLOSED = 5
}
