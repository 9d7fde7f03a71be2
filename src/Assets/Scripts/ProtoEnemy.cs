using UnityEngine;

public class ProtoEnemy : MonoBehaviour {
	public TileControl tileControl;
	private static Vector3[] headingByEntrance = { new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 0, -1), new Vector3(-1, 0, 0) };
	private Transform currentTile;
	private Vector3 heading = Vector3.forward;
	private float speed;
	private bool moving;

	//the tile it heads for, from that tile's entrance
	public void SetCurrentTile(Transform tile) {
		currentTile = tile;
		heading = headingByEntrance[tile.GetComponent<CityTile>().GetEntrancePortalID()];
	}

	public void SetSpeed(float newSpeed) {
		speed = newSpeed;
	}

	public void Move(bool move) {
		moving = move;
	}

	public Vector3 GetHeading() {
		return heading;
	}

	// Update is called once per frame
	void Update () {
		if (!moving)
			return;

		float step = speed*Time.deltaTime;
		if (Vector3.Dot(currentTile.position - transform.position, heading) > step) {
			transform.position = transform.position + step*heading;
			return;
		}

		//at the center: take a random road on
		transform.position = currentTile.position;
		SetCurrentTile(tileControl.GetRandomExitTile(currentTile));
		transform.rotation = Quaternion.LookRotation(heading);
	}
}
