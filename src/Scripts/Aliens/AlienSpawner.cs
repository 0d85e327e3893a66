using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlienSpawner : Actor
{
    public static event DeathAction OnSpawnerDeath;

    /// <summary>
    /// The prefabs of all the aliens that this spawner can spawn.
    /// </summary>
    [Tooltip("The prefabs of all the aliens that this spawner can spawn.")]
    public GameObject[] aliens;

    /// <summary>
    /// How long, in seconds, the spawner waits before spawning.
    /// </summary>
    [Tooltip("How long, in seconds, the spawner waits before spawning.")]
    public float spawnWaitTime;

    /// <summary>
    /// The maximum number of aliens that can be spawned at once. At spawn time, a number of aliens between 1-maxAliensPerSpawn are spawned.
    /// </summary>
    [Tooltip("The maximum number of aliens that can be spawned at once. At spawn time, a number of aliens between 1-maxAliensPerSpawn are spawned.")]
    public uint maxAliensPerSpawn;


    /// <summary>
    /// The minimum and maximum values of the speed applied to aliens as they spawn. These numbers should be greater than 0.
    /// </summary>
    [Tooltip("The minimum and maximum values of the speed applied to aliens as they spawn. These numbers should be greater than 0.")]
    public Vector2 spawnSpeedRange;


    /// <summary>
    /// A list containing a running reference to all alien spawners currently in the game.
    /// </summary>
    public static List<AlienSpawner> Spawners { get; private set; } = new List<AlienSpawner>();

    public bool CanSpawn { get; private set; } = true;
    public static bool AllCanSpawn { get; private set; } = true;

    public static int NumSpawners { get { return Spawners.Count; } }



    protected override void Awake()
    {
        base.Awake();
        Spawners.Add(this);
    }


    protected override void Start()
    {
        base.Start();
        StartCoroutine("Spawn");
    }


    protected override void Death()
    {
        base.Death();
        OnSpawnerDeath?.Invoke();
        Spawners.Remove(this);
    }


    private System.Collections.IEnumerator Spawn()
    {
        while (!isDead)
        {
            yield return new WaitForSeconds(spawnWaitTime);
            if (CanSpawn && AllCanSpawn)
            {
                int numAlien = Random.Range(1, (int)maxAliensPerSpawn + 1);
                for (int i = 0; i < numAlien; i ++)
                {
                    Alien alien = Instantiate(aliens[Random.Range(0, aliens.Length)], transform.position, Quaternion.identity).GetComponent<Alien>();
                    Vector2 forceDirection = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
                    forceDirection.Normalize();
                    alien.Rbody.velocity = forceDirection * Manager.RandomFloatFromRange(spawnSpeedRange);
                }
            }
        }
    }


    public void PreventSpawning()
    {
        CanSpawn = false;
    }


    public void AllowSpawning()
    {
        CanSpawn = true;
    }


    public static void PreventAllSpawning()
    {
        AllCanSpawn = false;
    }


    public static void AllowAllSpawning()
    {
        AllCanSpawn = true;
    }


    internal static void DestroyAllSpawners()
    {
        foreach (AlienSpawner spawner in Spawners)
        {
            if (spawner != null)
                Destroy(spawner.gameObject);
        }
        Spawners.Clear();
    }
}
