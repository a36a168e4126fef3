/*
 * Left, Right or Random, taking default values 0, 1 and 2.
 */
using UnityEngine;

public enum Direction { Left, Right, Random };
