/*
 * Pools MaxObjects inactive copies of Cho under this object at Start, then every spawnTime seconds
 * moves the next copy in round-robin order to a random spawn point with a random yaw and activates
 * it; OnDestroy destroys the pool.
 */
using UnityEngine;

/// <summary>
/// Spawns model gameobj.
/// </summary>
public class Random_Spawn : MonoBehaviour {
	public Transform[] spawnPoints;
	public float spawnTime;
	public int MaxObjects;
	public GameObject Cho;
	private GameObject[] mSpawns;
	private int  mCurrent;

	void Start () 
	{ 
		mCurrent = 0;
		if(mSpawns==null){
			mSpawns = new GameObject[MaxObjects];
		}

		for(int i = 0; i < MaxObjects; ++i){
			GameObject spawn = GameObject.Instantiate(Cho, Vector3.zero, Quaternion.identity) as GameObject;
			spawn.name = "Butterfly" + i;
			spawn.transform.SetParent(this.transform);
			spawn.SetActive(false);
			mSpawns[i] = spawn;
		}

		InvokeRepeating("spawnCho", spawnTime, spawnTime); //invoke repeatedly after a given time
	}

	void OnDestroy(){
		if (mSpawns != null) {
			for (int i = 0; i < mSpawns.Length; ++i) {
				Destroy (mSpawns [i]);
			}
		}
		mSpawns = null;
	}
	
	void spawnCho()
	{
		GameObject spawn = mSpawns [mCurrent];
		spawn.transform.position = spawnPoints[Random.Range(0, spawnPoints.Length)].position; //random location for spawning
		spawn.transform.rotation = Quaternion.Euler(new Vector3(0, Random.Range(0f, 360f), 0)); //random rotation for spawning

		if (spawn.activeInHierarchy == false) {
			spawn.SetActive (true);
		}
		// Wraps the index, so with MaxObjects 3 the copies reused are 0, 1, 2, 0, and the oldest
		// one is teleported.
		mCurrent++;
		if (mCurrent >= MaxObjects) {
			mCurrent = 0;
		}
	}
}
