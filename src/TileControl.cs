/*
 * Grows a grid of city tiles on demand as actors move through it. Start spawns the first tile from
 * a pool of the tile prefab and hands it to the enemy and the player. After that, CheckCreateExits
 * and GetRandomExitTile spawn a neighbour only for an open exit that has no linked tile yet, and
 * they link both tiles through CityTile's entrance and exit records. Portal indices 0 to 3 face
 * -z, -x, +z and +x, and a neighbour always enters through the opposite index.
 */
using UnityEngine;

public class TileControl : MonoBehaviour {
	public ProtoEnemy protoEnemy;
	public ProtoPlayer protoPlayer;
	private Transform currentTile;
	public Transform tilePrefab;
	/// <summary>
	/// Shared random source for both the exit rolls and the choice of exit.
	/// </summary>
	private System.Random randy = new System.Random();
	float testInstantiateTimer = 0f;
	/// <summary>
	/// Scratch state reused by every PickNewTileTypeAndSpawnIt call, one slot per portal: -1 for
	/// the entrance, 1 for an exit, 0 for closed.
	/// </summary>
	int[] portalTemp = new int[4];
	/// <summary>
	/// Distance between neighbouring tile centres, so each spawn offset is one tileSize along x or
	/// z.
	/// </summary>
	public float tileSize = 5f;
	// Use this for initialization
	void Start () {
		ObjectPool.CreatePool(tilePrefab);
		currentTile = tilePrefab.Spawn();
		// The first tile takes portal 0 as its entrance and has no source tile.
		currentTile.GetComponent<CityTile>().SetEntrancePortal(0, null);
		protoEnemy.SetCurrentTile(currentTile);
		protoPlayer.SetCurrentTile(currentTile);
		currentTile.GetComponent<CityTile>().EnemyHasBeenToTile();

	}
	
	/// <summary>
	/// Gives each non-entrance portal an even chance to be an exit, then shows the one child model
	/// whose name matches the resulting portal layout.
	/// </summary>
	Transform PickNewTileTypeAndSpawnIt(int entrancePortalID, Transform entranceTile, Vector3 spawnPosition) {

		Transform returnTile = tilePrefab.Spawn(spawnPosition);

		int exitCount = 0;
		for (int i=0;i<4;i++) {
			portalTemp[i] = 0;
		}
		portalTemp[entrancePortalID] = -1;

		for (int i=0;i<4;i++) {
			if (portalTemp[i] == -1)
				continue;
			portalTemp[i] = randy.Next (2);
			if (portalTemp[i] == 1)
				exitCount++;
		}
		// If no exit was rolled, this opens the portal opposite the entrance so the tile is never
		// a dead end. For example, entrance 1 forces exit 3.
		if (exitCount == 0) {
			switch (entrancePortalID){
			case 0:
				portalTemp[2] = 1;
				break;
			case 1:
				portalTemp[3] = 1;
				break;
			case 2:
				portalTemp[0] = 1;
				break;
			case 3:
				portalTemp[1] = 1;
				break;
			}
			exitCount++;
		}

		// Each nonzero portal, the entrance included since -1 is nonzero, sets one decimal digit
		// in portal order 0 to 3. Entrance 0 with exit 2 gives 1010. Every possible key has a case
		// below.
		int combinationKey = 0;
		if (portalTemp[0] != 0) {
			combinationKey+= 1000;
		}
		if (portalTemp[1] != 0) {
			combinationKey+= 100;
		}
		if (portalTemp[2] != 0) {
			combinationKey+= 10;
		}
		if (portalTemp[3] != 0) {
			combinationKey+= 1;
		}

		switch (combinationKey) {
		case 1010:
			returnTile.Find("StraightTile1010").gameObject.SetActive(true);
			break;
		case 101:
			returnTile.Find("StraightTile0101").gameObject.SetActive(true);
			break;
		case 111:
			returnTile.Find("StraightTile0111").gameObject.SetActive(true);
			break;
		case 11:
			returnTile.Find("StraightTile0011").gameObject.SetActive(true);
			break;
		case 1011:
			returnTile.Find("StraightTile1011").gameObject.SetActive(true);
			break;
		case 1001:
			returnTile.Find("StraightTile1001").gameObject.SetActive(true);
			break;
		case 1101:
			returnTile.Find("StraightTile1101").gameObject.SetActive(true);
			break;
		case 1100:
			returnTile.Find("StraightTile1100").gameObject.SetActive(true);
			break;
		case 1111:
			returnTile.Find("StraightTile1111").gameObject.SetActive(true);
			break;
		case 1110:
			returnTile.Find("StraightTile1110").gameObject.SetActive(true);
			break;
		case 110:
			returnTile.Find("StraightTile0110").gameObject.SetActive(true);
			break;
		}

		returnTile.GetComponent<CityTile>().SetEntrancePortal2ForLightmappedTiles(portalTemp, null, entrancePortalID, exitCount);
		return returnTile;
	}

	/// <summary>
	/// Unlike GetRandomExitTile, this does not mark the new tiles as visited. currentTile ends up
	/// pointing at the last tile spawned.
	/// </summary>
	public void CheckCreateExits(Transform tile) {

		//spawn new tiles for each valid connection (everywhere, straight connections, and left/right adjacents)
		for (int i=0;i<4;i++) {
			if (tile.GetComponent<CityTile>().GetPortalInfo(i) == 1 && tile.GetComponent<CityTile>().GetExitTile(i) == null) {
				Vector3 spawnPosition = Vector3.zero;
				int entrancePortalID = 0;
				switch (i) {
				case 0:
					// Exit 0 leads to -z, so the new tile enters through its portal 2.
					spawnPosition = tile.position + tileSize*new Vector3 (0,0,-1);
					entrancePortalID = 2;
					break;
				case 1:
					spawnPosition = tile.position + tileSize*new Vector3 (-1,0,0);
					entrancePortalID = 3;
					break;
				case 2:
					spawnPosition = tile.position + tileSize*new Vector3 (0,0,1);
					entrancePortalID = 0;
					break;
				case 3:
					spawnPosition = tile.position + tileSize*new Vector3 (1,0,0);
					entrancePortalID = 1;
					break;
				}

				currentTile = tilePrefab.Spawn(spawnPosition);
				currentTile.GetComponent<CityTile>().SetEntrancePortal(entrancePortalID, tile);
				tile.GetComponent<CityTile>().SetExitTile(i,currentTile);
			}
		}
	}
#region CALLED FROM OTHER CLASSES	

	public Transform GetRandomExitTile(Transform tile) {
		CityTile cityTile = tile.GetComponent<CityTile>();
		int numExits = cityTile.GetNumExits();

		// Picks one of the tile's exits with equal odds. GetExitID turns that index into a portal
		// index.
		int rand = randy.Next (numExits);
		int exitID = tile.GetComponent<CityTile>().GetExitID(rand);

		//if we haven't created the exit, create it
		if (cityTile.GetExitTile(exitID) == null) {
			Vector3 spawnPosition = Vector3.zero;
			int entrancePortalID = 0;
			switch (exitID) {
			case 0:
				spawnPosition = tile.position + tileSize*new Vector3 (0,0,-1);
				entrancePortalID = 2;
				break;
			case 1:
				spawnPosition = tile.position + tileSize*new Vector3 (-1,0,0);
				entrancePortalID = 3;
				break;
			case 2:
				spawnPosition = tile.position + tileSize*new Vector3 (0,0,1);
				entrancePortalID = 0;
				break;
			case 3:
				spawnPosition = tile.position + tileSize*new Vector3 (1,0,0);
				entrancePortalID = 1;
				break;
			}
			
			Transform newTile = tilePrefab.Spawn(spawnPosition);
			newTile.GetComponent<CityTile> ().SetEntrancePortal (entrancePortalID, tile);
			// Both branches mark the returned tile as visited.
			newTile.GetComponent<CityTile> ().EnemyHasBeenToTile ();
			cityTile.SetExitTile (exitID, newTile);
			
			return newTile;
		} else {
			Transform returnTile = cityTile.GetExitTile(exitID);
			returnTile.GetComponent<CityTile>().EnemyHasBeenToTile();
			return returnTile;
		}
	}
#endregion

	// Update is called once per frame
	void Update () {
	
	}
}
