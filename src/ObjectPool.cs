using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ObjectPool<T> : MonoBehaviour where T : Component {
	private Dictionary<string, Queue> objects;
	public bool autoActive = true;
	public Transform parentFolder;
	public static ObjectPool<T> instance;
	public int numToAllocate = 5;
		
	/// <summary>
	/// objects is created empty just above, so this loop body never runs here.
	/// </summary>
	void Awake () {
		objects = new Dictionary<string, Queue>();
		instance = this;
		foreach(string s in objects.Keys) {
			foreach(T t in objects[s]) {
				Allocate(t, numToAllocate);
			}
		}
	}
}
