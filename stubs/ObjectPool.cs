// Stand-in for the object pool script (ObjectPool): keeps, per prefab, the recycled instances for the next Spawn.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool {
	static Dictionary<Transform, Stack<Transform>> recycled = new Dictionary<Transform, Stack<Transform>>();
	static Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

	public static void CreatePool(Transform prefab) {
		recycled[prefab] = new Stack<Transform>();
	}

	public static Transform Spawn(this Transform prefab) {
		return prefab.Spawn(Vector3.zero);
	}

	public static Transform Spawn(this Transform prefab, Vector3 position) {
		if (recycled[prefab].Count == 0) {
			Transform obj = (Transform)Object.Instantiate(prefab, position, Quaternion.identity);
			prefabOf[obj] = prefab;
			return obj;
		}
		Transform reused = recycled[prefab].Pop();
		reused.position = position;
		reused.gameObject.SetActive(true);
		return reused;
	}

	public static void Recycle(this Transform obj) {
		obj.gameObject.SetActive(false);
		recycled[prefabOf[obj]].Push(obj);
	}
}
