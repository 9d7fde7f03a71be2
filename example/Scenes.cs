/*
 * Registers builders for the "TitleScreen" and "Prototype" scenes in Engine.scenes, and each
 * builder makes its GameObjects in code. Behaviour creates each object with an AudioSource plus
 * the requested component. Prototype links the player, enemy, tile control, tile prefab and
 * explosion prefab to each other. Fill then gives any public Transform, UILabel or AudioClip field
 * still left null a new object named after the field.
 */
using System.Reflection;
using UnityEngine;

// The scenes "TitleScreen" and "Prototype", built in code as the Unity editor's scenes hold them.
public static class Scenes {
	/// <summary>
	/// These eleven patterns are every four-digit pattern with at least two sides open. CityTile
	/// never asks for any other, because its entrance side and at least one exit are always
	/// nonzero.
	/// </summary>
	static readonly string[] tileShapes = { "1010", "0101", "0111", "0011", "1011", "1001", "1101", "1100", "1111", "1110", "0110" };

	public static void Register() {
		Engine.scenes["TitleScreen"] = TitleScreen;
		Engine.scenes["Prototype"] = Prototype;
	}

	static void TitleScreen() {
		Music();
		Fill(Behaviour<TitleScreen>("TitleScreen"));
	}

	static void Prototype() {
		Music();
		new GameObject("Main Camera").AddComponent<Camera>();

		ProtoPlayer player = Behaviour<ProtoPlayer>("player");
		player.transform.position = new Vector3(0f, 0f, -2f);
		GameObject model = new GameObject("playerDroneModel");
		model.AddComponent<Renderer>();
		model.transform.parent = player.transform;
		player.playerDroneModel = model.transform;

		ProtoEnemy enemy = Behaviour<ProtoEnemy>("enemy");
		enemy.transform.position = new Vector3(0f, 0f, -1f);

		TileControl tileControl = Behaviour<TileControl>("tileControl");
		tileControl.tileSize = 5f;
		GameObject tile = new GameObject("tilePrefab");
		tile.AddComponent<CityTile>();
		foreach (string shape in tileShapes) {
			GameObject child = new GameObject("StraightTile" + shape);
			// Each pattern child starts inactive, and CityTile switches on only the child whose
			// name matches its own open sides.
			child.SetActive(false);
			child.transform.parent = tile.transform;
		}
		Engine.Prefab(tile);
		GameObject explosion = new GameObject("explosionPrefab");
		Engine.Prefab(explosion);

		tileControl.tilePrefab = tile.transform;
		tileControl.protoEnemy = enemy;
		tileControl.protoPlayer = player;
		enemy.tileControl = tileControl;
		player.tileControl = tileControl;
		player.transformEnemy = enemy.transform;
		player.explosionPrefab = explosion.transform;
		// Fill runs last, so it does not replace the references set above; only fields still null
		// get placeholder objects.
		Fill(player);
	}

	static void Music() {
		Fill(Behaviour<MusicDDOL>("MusicDDOL"));
	}

	/// <summary>
	/// Every behaviour's object gets an AudioSource before its component T is added.
	/// </summary>
	static T Behaviour<T>(string name) where T : Component, new() {
		GameObject go = new GameObject(name);
		go.AddComponent<AudioSource>();
		return go.AddComponent<T>();
	}

	// Every public Transform, UILabel or AudioClip field left empty gets an object (or clip) of its name.
	static void Fill(Component behaviour) {
		foreach (FieldInfo field in behaviour.GetType().GetFields()) {
			// A field that already holds a value is kept. Public fields of any type other than the
			// three checked below are also left untouched.
			if (field.GetValue(behaviour) != null)
				continue;
			if (field.FieldType == typeof(Transform))
				field.SetValue(behaviour, new GameObject(field.Name).transform);
			else if (field.FieldType == typeof(UILabel))
				field.SetValue(behaviour, new GameObject(field.Name).AddComponent<UILabel>());
			else if (field.FieldType == typeof(AudioClip))
				field.SetValue(behaviour, new AudioClip(field.Name));
		}
	}
}
