/*
 * Destroys every object that touches this trigger or collider, except the player. When a destroyed
 * object is tagged Background, it asks the spawner for a new background tile.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour {

	public GameObject player;
	public Spawner spawner;

	// Use this for initialization
	void Start () {
		if (player == null) {
			player = GameObject.Find ("Player");
		}
	}
	
	// Update is called once per frame
	void Update () {

	}

	void handleCollision(GameObject col){
		if (col.gameObject == player) {
			return;
		}

		// Unity defers Destroy until the end of the frame, so reading the tag afterwards still
		// works.
		Destroy(col.gameObject);

		if (col.gameObject.tag == "Background") {
			spawner.spawnBgTile();
		}
	}

	void OnTriggerEnter2D(Collider2D col) {
		handleCollision(col.gameObject);
	}

	void OnCollisionEnter2D(Collision2D col){
		handleCollision(col.gameObject);
	}
}
