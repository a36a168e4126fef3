/*
 * Spans are declared longest first, yet explicit values run from TODAY 0 to ALL_TIME 2.
 */
using UnityEngine;

public enum GPBoardTimeSpan {
    ALL_TIME = 2,
    WEEK = 1,
    TODAY = 0
}
