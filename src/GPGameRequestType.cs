/*
 * Two request types numbered from 1, so the default 0 names neither.
 */
using UnityEngine;

public enum GPGameRequestType {
	TYPE_GIFT = 1,
	TYPE_WISH = 2
}
