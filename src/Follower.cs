using UnityEngine;
using UnityStandardAssets._2D;

public class Follower : MonoBehaviour {

	public GameObject player;
	public bool centredX;
	public Vector2 offset;
	public bool StopFollow = true;

	// Update is called once per frame
	void Update () {
		// The lookup runs even while following is stopped, so the player is found before following
		// starts.
		if (player == null) {
			player = GameObject.Find("Player");
		}
		if (StopFollow)
			return;
		float x;
		if (!centredX) {
			x = transform.position.x;
		} else {
			// Centred mode pins x to world zero, with offset.x added.
			x = offset.x;
		}
		transform.position = new Vector3 (x, player.gameObject.transform.position.y+offset.y, transform.position.z);
	}
}
