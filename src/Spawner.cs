/*
 * Spawns spine rows on both walls, barriers between rows, checkpoints with chance coins, and
 * background tiles as the spawner moves down. lastSpawnedYLeft and lastSpawnedYRight mark the
 * lowest y already used. FixedUpdate spawns once the spawner is far enough below them, and each
 * spawn pushes them further down. Start must run first to cache the sprite heights.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {
	public GameObject[] SymSpines;
	public GameObject[] LeftSpines;
	public GameObject[] RightSpines;
	public float SpineProbability = 0.5f; // Trigger spawn spine (probability)
	public float SpawnMinDistance = 5f; // spawner must pass this distance to trigger spawn
	public int MaxSpinesInARow = 2; // how many spines in a row max
	private float spineheight;
	private float barrierheight;
	public static float spineSpawnPosX = 2.8f; // temp, for 5,6,7dpi.
	public static float asymSpineSpawnPosX = 2.99f; // temp, for 5,6,7dpi.
	private float lastSpawnedYLeft;
	private float lastSpawnedYRight;
	private int spawnedSpinesInARowLeft;
	private int spawnedSpinesInARowRight;
	public GameObject LeftWall;
	public GameObject RightWall;
	public GameObject Player;
	public GameObject Coin;
	public GameObject CheckPoint;
	public GameObject Barrier;
	public GameObject MovingBarrier;
	public float BarrierProbability = 0.3f;
	public float MovingBarrierProbability = 0.8f;
	public GameObject Background;
	private float bgHeight;
	public float CoinSpawnProbability; // Probability of spawning a coin after spike spawn, for this level ish.
	/// <summary>
	/// Set when a checkpoint spawns and cleared at the start of each FixedUpdate, so no barrier
	/// spawns in the same tick as a checkpoint.
	/// </summary>
	private bool cpSpawned;
	private bool barrierSpawned;
	public GameObject lastBgObject;
	public Color32 SpineColor;
	
	void Start () {
		if (Player == null)
			Player = GameObject.Find("Player");
			
		lastSpawnedYLeft = lastSpawnedYRight = transform.position.y;
		spineheight = SymSpines[0].GetComponent<SpriteRenderer>().bounds.size.y / 2;
		barrierheight = MovingBarrier.GetComponent<SpriteRenderer>().bounds.size.y / 2;
		bgHeight = Background.transform.localScale.y;
		lastBgObject = GameObject.Find("Background (2)"); //First background in the scene
	}
	
	void Update () {
		
		
	}
	
	void FixedUpdate () {
		cpSpawned = false;
		
		if (lastSpawnedYLeft - transform.position.y > SpawnMinDistance) //Spawn Spikes when out of previous distance
			spawnSpines();
		
		// A barrier needs only SpawnMinDistance/1.2 of clearance (about 4.17 with the default 5),
		// so it can land in the gap before the next spine row.
		if (!barrierSpawned && !cpSpawned)
			if (lastSpawnedYLeft - transform.position.y > SpawnMinDistance/1.2f)
				if (lastSpawnedYRight - transform.position.y > SpawnMinDistance/1.2f)
					spawnBarrier();
	}
	
	void spawnBarrier() {
		// One roll per spine row: a failed roll is not tried again before the next row.
		barrierSpawned = true;
		if (Random.value > BarrierProbability)
			return;
		
		Vector3 pos = new Vector3(0, transform.position.y, 0);
		if (Random.value <= MovingBarrierProbability) {
			var pref = Instantiate(MovingBarrier, pos, Quaternion.identity) as GameObject;
			pref.GetComponent<SpriteRenderer>().color = SpineColor;
		} else {
			Instantiate(Barrier, pos, Quaternion.identity);
		}
		
		// Moving both marks down past the barrier delays the next spine row until the spawner has
		// cleared it.
		lastSpawnedYLeft -= barrierheight + 0.1f; // +gap
		lastSpawnedYRight -= barrierheight + 0.1f; // +gap
	}

	void spawnSpines() {
		// After MaxSpinesInARow consecutive rows, this call falls to the else branch, which resets
		// the count.
		if (spawnedSpinesInARowLeft < MaxSpinesInARow && Random.value <= SpineProbability) {
			GameObject leftSpine, rightSpine;
			Quaternion rot;
			float x;
			
			// One index spans both pools: values below SymSpines.Length pick a symmetric prefab,
			// and the rest index LeftSpines and RightSpines at the same position, so those two
			// arrays must line up.
			int i = Random.Range(0, SymSpines.Length + LeftSpines.Length);
			
			if (i < SymSpines.Length) {
				leftSpine = rightSpine = SymSpines[i];
				rot = Quaternion.AngleAxis(180, Vector3.forward);
				x = spineSpawnPosX;
			} else {
				i -= SymSpines.Length;
				leftSpine = LeftSpines[i];
				rightSpine = RightSpines[i];
				rot = Quaternion.identity;
				x = asymSpineSpawnPosX;
			}
			
			Vector3 pos = new Vector3(LeftWall.transform.position.x + x, transform.position.y, 0);
			pos.y -= spineheight;
			var pref = Instantiate(leftSpine, pos, Quaternion.identity) as GameObject;
			pref.GetComponent<SpriteRenderer>().color = SpineColor;
			pos.x = RightWall.transform.position.x - x;
			pref = Instantiate(rightSpine, pos, rot) as GameObject;
			pref.tag = "RightSpine";
			
			spawnedSpinesInARowLeft++;
			// With the spawner at y 0 and spineheight 0.5, the spines sit at -0.5 and the mark
			// becomes -1, the spine's bottom edge. The checkpoint then goes 0.75 lower, at -1.75.
			lastSpawnedYLeft = pref.transform.position.y - spineheight; // gap for barrier
			barrierSpawned = false;
			spawnCoin(new Vector3(0, lastSpawnedYLeft, 0));
			pref.GetComponent<SpriteRenderer>().color = SpineColor;
		} else {
			// A failed roll marks the current y, so the next try waits another SpawnMinDistance.
			lastSpawnedYLeft = transform.position.y;
			spawnedSpinesInARowLeft = 0;
		} 
	}
	
	void spawnCoin (Vector3 pos) {
		pos.y -= 0.75f; // shift down a bit (height of a coin + gap)
		cpSpawned = true;
		// Every spine row gets a checkpoint; only the coin is random.
		Instantiate(CheckPoint, pos, Quaternion.identity);
		
		if (Random.value <= CoinSpawnProbability)
			Instantiate(Coin, pos, Quaternion.identity);
	}
	
	
	
	public void PrespawnBackground () {
		// Three tiles are stacked downward from y 15.18 at z 3. The lowest becomes lastBgObject,
		// which spawnBgTile extends.
		Vector3 pos = new Vector3(0, 15.18f, 3);
		float bgHeight = Background.transform.localScale.y; 
		
		for (int i = 0; i < 3; i++) {
			lastBgObject = Instantiate(Background, pos, Quaternion.identity) as GameObject;
			pos.y -= bgHeight;
		}
	}
	
	public void spawnBgTile() {
		Vector3 pos = new Vector3(0, lastBgObject.transform.position.y - bgHeight, 3);
		lastBgObject = Instantiate(Background, pos, Quaternion.identity) as GameObject;
	}
	
	public void prepareLevel() { // First spines spawn stack
		cpSpawned = false;
		// A mark of 100 lets the first step at y 3 pass the distance test at once.
		lastSpawnedYLeft = lastSpawnedYRight = 100; // Hax for no space above
		float start = 3, end = -12;
		
		// Steps the spawner from y 3 down to -11 in whole units, 15 positions, and leaves it
		// there.
		for (float i = start; i > end; i--) {
			transform.position = new Vector3(transform.position.x, i, transform.position.z);
			if (lastSpawnedYLeft - transform.position.y > SpawnMinDistance)
				if (lastSpawnedYRight - transform.position.y > SpawnMinDistance)
					spawnSpines();
		}
	}
}
