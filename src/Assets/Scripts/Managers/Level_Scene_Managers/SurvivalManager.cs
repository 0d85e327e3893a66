/*
 * Runs survival mode as an endless series of waves of enemy spawners, with a boss spawner added on
 * every fifth wave. Update polls IsWaveComplete and starts SpawnWave, which revives dead players,
 * advances Wave and places spawners one per frame. Spawners above the on-screen cap wait in
 * numSpawnersToSpawn and are released one per spawner death. Static death events feed the counters
 * and the boss and buddy flags. A second coroutine rolls for power-ups once a second, and the game
 * freezes with a summary panel when no player is alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SurvivalManager : LevelManager {
    public int maxNumberOfAliensAtOnce;

    public GameObject spawnerPrefab;
    public GameObject bossSpawnerPrefab;
    public Vector2 spawnersPerWaveBaseRange;
    public int maxNumberOfSpawnersAtOnce;
    public GameObject[] powerUpPrefabs;
    [Tooltip("After a certain interval, the manager will decide if it's going to roll to spawn a power up. This is the chance that the roll will evaluate to true on spawning. This is a value of 0-100 with 0 being no chance, and 100 being guaranteed.")]
    public float chanceToSpawnPowerUp;
    public int maxNumberOfPowerUpsAtOnce;

    private int numTotalSpawnersInWave = 0;
    /// <summary>
    /// Spawners of the current wave not yet placed; MakeSpawner takes from it and OnSpawnerDeath
    /// draws on it to replace destroyed spawners.
    /// </summary>
    private int numSpawnersToSpawn = 0; // Number of enemy spawners the next wave has.
    private bool bossKilled = false;
    private bool buddyDead = false;

    public int Wave { get; private set; } // NOTE: Waves are 1-indexed, not 0-indexed.
    public bool IsWaveComplete { get { return (Alien.NumAliens == 0 && AlienSpawner.NumSpawners == 0 && (IsBossWave ? bossKilled : true)); } }
    /// <summary>
    /// Example: a wave of 7 with a cap of 4 places 4 and holds 3; after one spawner dies a
    /// replacement comes from the pool, leaving 2 held and 4 alive, so 7 - 2 - 4 = 1 destroyed.
    /// </summary>
    public int NumSpawnersDestroyed { get { return numTotalSpawnersInWave - numSpawnersToSpawn - AlienSpawner.NumSpawners; } }
    public int ThreatsRemaining { get { return numTotalSpawnersInWave + Alien.NumAliens; } }
    public int TotalNumSpawnersDestroyed { get; private set; }
    public int TotalNumEnemiesKilled { get; private set; }
    public float WaveProgress { get { return (float)NumSpawnersDestroyed / ThreatsRemaining; } }
    public float WaveProgressPercentage { get { return WaveProgress * 100f; } }
    /// <summary>
    /// Checked after SpawnWave increments Wave, so waves 5, 10, 15 and so on are boss waves.
    /// </summary>
    public bool IsBossWave { get { return Wave % 5 == 0; } }
	
    internal void Initialize()
    {
        AlienSpawner.DestroyAllSpawners();
        Alien.DestroyAllAliens();
        PowerUp.DestroyAllPowerUps();

        bossKilled = false;
        Wave = 0;
        TotalNumSpawnersDestroyed = 0;
        TotalNumEnemiesKilled = 0;

        StartCoroutine(SpawnWave(DetermineNumSpawnersToSpawn()));
    }

    void Awake() {
		
	}

    protected override void OnEnable()
    {
        base.OnEnable();
        Player.OnPlayerDeath += OnPlayerDeath;
        Alien.OnAlienDeath += OnEnemyDeath;
        AlienBoss.OnBossDeath += OnBossDeath;
		AlienSpawner.OnSpawnerDeath += OnSpawnerDeath;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.OnPlayerDeath -= OnPlayerDeath;
        Alien.OnAlienDeath -= OnEnemyDeath;
        AlienBoss.OnBossDeath -= OnBossDeath;
        AlienSpawner.OnSpawnerDeath -= OnSpawnerDeath;
    }

    void Start () {
        StartCoroutine(SpawnPowerUps());
        Initialize();
    }

    void Update() {
        // Buddy not dead from players death, but other circumstances (like exploding)
        if (Manager.Game.Buddy)
        {
            Manager.Game.CameraFollow.KeepInBounds(Manager.Game.Buddy.transform);

            if (buddyDead && !Manager.Game.Buddy.IsDead)
            {
                Manager.Game.Buddy.Kill();
            }
        }
        
        // Checked every frame, so the next wave starts as soon as the aliens, the spawners and, on
        // boss waves, the boss are gone.
        if (IsWaveComplete)
        {
            StartCoroutine(SpawnWave(DetermineNumSpawnersToSpawn()));
        }
		
        // Pauses every spawner at the alien limit and resumes them once the count is below it.
        if (Alien.NumAliens >= maxNumberOfAliensAtOnce)
        {
            AlienSpawner.PreventAllSpawning();
        }
        else
        {
            AlienSpawner.AllowAllSpawning();
        }
    }

    IEnumerator SpawnWave(int numSpawnersToSpawn)
    {
        ReviveDeadPlayers();

        numTotalSpawnersInWave = numSpawnersToSpawn;
        // Cleared for each new wave so a boss killed earlier cannot complete this one.
        bossKilled = false;
        Wave++;

        if (IsBossWave)
        {
            // Boss waves ignore the rolled count: pool and total are both set to the cap, so every
            // spawner is placed at once and OnSpawnerDeath finds the pool empty.
            numTotalSpawnersInWave = this.numSpawnersToSpawn = maxNumberOfSpawnersAtOnce;
            for (int i = 0; i < maxNumberOfSpawnersAtOnce; i++)
            {
                MakeSpawner();
                yield return null;
            }
            MakeBossSpawner();
        }
        else
        {
            // Places at most maxNumberOfSpawnersAtOnce now; the rest stay in the field pool for
            // OnSpawnerDeath to release.
            for (int i = 0; i < (numSpawnersToSpawn <= maxNumberOfSpawnersAtOnce ? numSpawnersToSpawn : maxNumberOfSpawnersAtOnce); i++)
            {
                MakeSpawner();
                yield return null;
            }
        }
    }

    private void ReviveDeadPlayers()
    {
        Vector3 spawnPosition = Camera.main.ViewportToWorldPoint(new Vector2(0.5f, 0.5f));
        spawnPosition.Set(spawnPosition.x, spawnPosition.y, 0);

        buddyDead = false;
        if (Manager.Game.Player != null && Manager.Game.Player.IsDead)
        {
            Manager.Game.Player.Revive();
            Manager.Game.Player.transform.position = spawnPosition;
        }
        if (Manager.Game.Buddy != null && Manager.Game.Buddy.IsDead)
        {
            Manager.Game.Buddy.Revive();
            Manager.Game.Buddy.transform.position = spawnPosition;
        }
    }

    IEnumerator SpawnPowerUps()
    {
        float updateTime = 1f;
        while (true)
        {
            yield return new WaitForSeconds(updateTime);
            // Random.Range with ints excludes the upper bound, giving a roll of 1 to 100; a chance
            // of 25 spawns on rolls 1 to 25, 0 never spawns and 100 always does.
            bool spawn = chanceToSpawnPowerUp >= Random.Range(1, 101);
            if (spawn) MakePowerUp();
        }
    }

    public void RestartGame()
    {
        Manager.Game.Unfreeze();
        Manager.Game.Player.Initialize();
        Manager.Game.Player.transform.position = Vector3.zero;
        Initialize();
    }

    private int DetermineNumSpawnersToSpawn()
    {
		// Runs before SpawnWave increments Wave, so it uses the previous wave number: with a base
		// range of (2, 5) and Wave 3, the result is 2 to 4 plus 1, that is 3 to 5.
		numSpawnersToSpawn = Manager.RandomIntFromRange(spawnersPerWaveBaseRange) + (Wave / 2);
		return numSpawnersToSpawn;
    }

    private void MakeSpawner()
    {
        if (numSpawnersToSpawn > 0)
        {
            Instantiate(spawnerPrefab, Manager.Game.CameraFollow.GetRandomPositionWithinViewport(), spawnerPrefab.transform.localRotation);
            numSpawnersToSpawn--;
        }
    }

    private void MakeBossSpawner()
    {
        Instantiate(bossSpawnerPrefab, Manager.Game.CameraFollow.GetRandomPositionWithinViewport(), bossSpawnerPrefab.transform.localRotation);
    }

    private void MakePowerUp()
    {
        if (PowerUp.NumPowerUps < maxNumberOfPowerUpsAtOnce)
        {
            int random = Random.Range(0, powerUpPrefabs.Length);
			Instantiate(powerUpPrefabs[random], Manager.Game.CameraFollow.GetRandomPositionWithinViewport(), powerUpPrefabs[random].transform.localRotation);
        }
    }

    // Event handlers

    internal void OnSpawnerDeath()
    {
        TotalNumSpawnersDestroyed++;
        MakeSpawner();
    }

    internal void OnEnemyDeath()
    {
        TotalNumEnemiesKilled++;
    }

    internal void OnBossDeath()
    {
        bossKilled = true;
    }

    internal void OnPlayerDeath()
    {
        if (Manager.Game.Buddy != null)
        {
            // Records the buddy's state at a player's death so Update keeps it dead until the next
            // wave's revive clears the flag.
            buddyDead = Manager.Game.Buddy.IsDead;
        }
        if (Manager.Game.NumPlayersAlive == 0)
        {
            Manager.Game.Freeze();
            Manager.UI.MakePanel("survival summary");
        }
    }
}
