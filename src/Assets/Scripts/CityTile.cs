/*
 * Models one road tile with four sides, each marked as an entrance (-1), an exit (1) or a wall
 * (0). SetEntrancePortal picks the exits at random for the side the road enters by. It stores the
 * pattern and the neighbour on the entrance side, and clears any earlier exits so the tile can be
 * reused. It then shows the child object named after which sides are open. Callers record
 * neighbours with SetExitTile and list exits through GetNumExits and GetExitID.
 */
using UnityEngine;

public class CityTile : MonoBehaviour {
	/// <summary>
	/// One shared generator serves all tiles.
	/// </summary>
	private static System.Random randy = new System.Random();
	private int[] portalInfo = new int[4]; //per side: -1 entrance, 1 exit, 0 wall
	private Transform[] exitTiles = new Transform[4];
	private int entrancePortalID;
	private int numExits;
	private bool enemyHasBeenToTile;

	public void SetEntrancePortal(int entrancePortalID, Transform entranceTile) {
		int[] portals = new int[4];
		int exitCount = 0;
		for (int i=0;i<4;i++) {
			if (i == entrancePortalID) {
				portals[i] = -1;
				continue;
			}
			// Each non-entrance side becomes an exit with chance one half. For example, with
			// entrance 1, rolls of 0 on sides 0, 2 and 3 leave exitCount at 0, so side (1+2)%4 = 3
			// is opened, which gives pattern "0101".
			portals[i] = randy.Next (2);
			exitCount += portals[i];
		}
		//no exit came up: the road goes straight on
		if (exitCount == 0) {
			portals[(entrancePortalID+2)%4] = 1;
			exitCount++;
		}

		SetEntrancePortal2ForLightmappedTiles(portals, entranceTile, entrancePortalID, exitCount);
		// A child with exactly this name must exist under the tile, and it must be chosen only
		// after the portals are stored above.
		transform.Find(GraphicsChildTileName()).gameObject.SetActive(true);
	}

	public void SetEntrancePortal2ForLightmappedTiles(int[] portals, Transform entranceTile, int entrancePortalID, int numExits) {
		//a pooled tile comes back: forget its old exits and the enemy's visit
		for (int i=0;i<4;i++) {
			portalInfo[i] = portals[i];
			exitTiles[i] = null;
		}
		// The side the road came in by points back to the previous tile, so GetExitTile(entrance)
		// returns that tile.
		exitTiles[entrancePortalID] = entranceTile;
		this.entrancePortalID = entrancePortalID;
		this.numExits = numExits;
		enemyHasBeenToTile = false;
	}

	private string GraphicsChildTileName() {
		string name = "StraightTile";
		for (int i=0;i<4;i++) {
			// Entrance and exit both write "1", so the name records only which sides are open. For
			// example, {-1,1,0,1} gives "StraightTile1101".
			name += portalInfo[i] != 0 ? "1" : "0";
		}
		return name;
	}

	public void TurnOffGraphicsChildTile() {
		// Must be called before the portals change, because the child is looked up from the
		// current pattern.
		transform.Find(GraphicsChildTileName()).gameObject.SetActive(false);
	}

	public int GetEntrancePortalID() {
		return entrancePortalID;
	}

	public int GetPortalInfo(int portalID) {
		return portalInfo[portalID];
	}

	public int GetNumExits() {
		return numExits;
	}

	//the n-th exit side, counting from 0 in side order
	public int GetExitID(int n) {
		// For portalInfo {-1,1,0,1}: n=0 returns 1, n=1 returns 3, and n=2 or more finds no exit
		// and returns -1.
		for (int i=0;i<4;i++) {
			if (portalInfo[i] == 1 && n-- == 0)
				return i;
		}
		return -1;
	}

	public Transform GetExitTile(int portalID) {
		return exitTiles[portalID];
	}

	public void SetExitTile(int portalID, Transform tile) {
		exitTiles[portalID] = tile;
	}

	public bool AllExitTilesExist() {
		for (int i=0;i<4;i++) {
			// Walls and the entrance are not checked; only exit sides need a linked tile.
			if (portalInfo[i] == 1 && exitTiles[i] == null)
				return false;
		}
		return true;
	}

	public void EnemyHasBeenToTile() {
		enemyHasBeenToTile = true;
	}

	public bool HasEnemyBeenToTile() {
		return enemyHasBeenToTile;
	}
}
