/*
 * Holds an enemy's movement speed and health as plain values.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

	public float Movespeed;
	public float Health;

}
