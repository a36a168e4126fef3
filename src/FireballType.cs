/*
 * Two fireball kinds, Fire and Frost, defaulting to 0 and 1.
 */
using UnityEngine;

public enum FireballType { Fire, Frost };
