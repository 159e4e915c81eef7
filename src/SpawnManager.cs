/*
 * Holds the satellite list shared by all satellites and spawns satellites and asteroids from pools
 * of 10. Every spawnRate seconds, Spawner tries one of each, skipping a type whose count has
 * reached its cap. Satellites lower numSats when recycled. A spawn point is a random entry of
 * spawnLocs, rerolled once if CheckSpawn fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpawnManager : MonoBehaviour {
    static SpawnManager _instance;
    public GameObject satPrefab;
    public GameObject asterPrefab;
    public Transform[] spawnLocs;
    /// <summary>
    /// Static, so it outlives this instance; satellites add themselves in Awake.
    /// </summary>
    public static List<GameObject> activeSats = new List<GameObject>();
    public Transform[] astSpawns;
    public int spawnRate;
    public float spawnX;
    public float spawnYmax;
    public float spawnYmin;
    public int maxSats;
    public int numSats;
    public int maxAsts;
    public int numAsts;
    
    //static reference to the spawn manager instance
    public static SpawnManager instance
{
    get
    {
        // Found on first access and cached after that.
        if (_instance == null)
            _instance = FindObjectOfType<SpawnManager>();

        return _instance;
    }
}
	// Use this for initialization
	void Start () {
        satPrefab.CreatePool(10);
        asterPrefab.CreatePool(10);
        numSats = 0;
        StartCoroutine("Spawner");
        
	}
	
	void Update () {
	}

    //spawner coroutine
    IEnumerator Spawner()
    {
        while(true)
        {
            SpawnSat();
            SpawnAst();
            // spawnRate is whole seconds; 2 gives one attempt per type every 2 s.
            yield return new WaitForSeconds(spawnRate);
        }          
    }

    void SpawnSat()
    {
        if(numSats < maxSats) 
        {
            GameObject sat = satPrefab.Spawn(GetSpawnLoc());
            // The name uses the count before the increment, so the first satellite is "SatPrefab
            // 0". Names can repeat once numSats drops.
            sat.name = "SatPrefab " + numSats;
            numSats++;
        }
        
    }

    void SpawnAst()
    {
        if(numAsts < maxAsts)
        {
           asterPrefab.Spawn(astSpawns[Random.Range(0, astSpawns.Length)]);
            numAsts++;
        }
        
        
    }

    public void SatDead()
    {
        numSats--;
    }

    Vector2 GetSpawnLoc()
    {
        int randLoc = Random.Range(0, spawnLocs.Length);
        if(CheckSpawn(spawnLocs[randLoc]))
        {
            return new Vector2(spawnLocs[randLoc].position.x, spawnLocs[randLoc].position.y);
        }
        else
        {
            int secondLoc = Random.Range(0, spawnLocs.Length);
            // The second pick is returned unchecked and may equal the first.
            return new Vector2(spawnLocs[secondLoc].position.x, spawnLocs[secondLoc].position.y);
        }
    }

    bool CheckSpawn(Transform loc)
    {
        // The check fails when a radius-5 3D sphere cast along a default Ray hits any collider.
        if(Physics.SphereCastAll(new Ray(), 5f).Length > 0)
        {
            return false;
        }
        return true;
    }
}
