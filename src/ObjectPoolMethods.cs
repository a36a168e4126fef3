using UnityEngine;
using System.Collections;

/// <summary>
/// One queue of inactive copies per prefab, keyed by the prefab's name; the copies carry that name
/// so Add finds their queue again.
/// </summary>
public partial class ObjectPool<T> {

	/// <summary>
	/// Makes count more copies of prefab, inactive under parentFolder.
	/// </summary>
	public void Allocate (T prefab, int count) {
		for (int i = 0; i < count; i++) {
			T item = Instantiate (prefab);
			item.name = prefab.name;
			Add (item);
		}
	}

	/// <summary>
	/// Hands out a copy of prefab, active when autoActive; makes numToAllocate more (at least one)
	/// when none is left.
	/// </summary>
	public T Get (T prefab) {
		if (!objects.ContainsKey (prefab.name) || objects[prefab.name].Count == 0)
			Allocate (prefab, Mathf.Max (1, numToAllocate));
		T item = (T)objects[prefab.name].Dequeue ();
		if (autoActive)
			item.gameObject.SetActive (true);
		return item;
	}

	/// <summary>
	/// Takes item back, inactive under parentFolder; an item already in the pool is not queued twice.
	/// </summary>
	public void Add (T item) {
		item.gameObject.SetActive (false);
		item.transform.parent = parentFolder;
		if (!objects.ContainsKey (item.name))
			objects[item.name] = new Queue ();
		if (!objects[item.name].Contains (item))
			objects[item.name].Enqueue (item);
	}
}
