using UnityEngine;

public class BossSpawner : Actor
{
    /// <summary>
    /// A running reference to the sole alien boss in the game.
    /// </summary>
    public static AlienBoss Boss { get; private set; }


    public BossParts bossBodyParts;

    /// <summary>
    /// How long the boss spawner waits before spawning the boss and destroying itself.
    /// </summary>
    [Tooltip("How long the boss spawner waits before spawning the boss and destroying itself.")]
    public float spawnWaitTime;

    /// <summary>
    /// The minimum and maximum values of the speed applied to aliens as they spawn. These numbers should be greater than 0.
    /// </summary>
    [Tooltip("The minimum and maximum values of the speed applied to aliens as they spawn. These numbers should be greater than 0.")]
    public Vector2 spawnSpeedRange;


    protected override void Start()
    {
        base.Start();
        MakeInvincible();
        StartCoroutine(Spawn());
    }


    private void SpawnBoss()
    {
        AlienBoss boss = bossBodyParts.CreateBoss();
        boss.transform.position = transform.position;
        Vector2 forceDirection = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
        forceDirection.Normalize();
        boss.Rbody.velocity = forceDirection * Manager.RandomFloatFromRange(spawnSpeedRange);
        Boss = boss;
    }


    private System.Collections.IEnumerator Spawn()
    {
        yield return new WaitForSeconds(spawnWaitTime);
        SpawnBoss();
        Kill();
    }


    [System.Serializable]
    public class BossParts
    {
        [Tooltip("A game object that serves as the base for an alien boss. Its sprites are simply set to the appropriate generated ones.")]
        public GameObject alienBossBase;

        public GameObject[] torsos;
        public GameObject[] heads;
        public GameObject[] legs;

        private GameObject[] GeneratePartCombination()
        {
            return new GameObject[3] { torsos[Random.Range(0, torsos.Length)], heads[Random.Range(0, heads.Length)], legs[Random.Range(0, legs.Length)] };
        }

        public AlienBoss CreateBoss()
        {
            var alienScript = Instantiate(alienBossBase, alienBossBase.transform.position, Quaternion.identity).GetComponent<AlienBoss>();
            var parts = GeneratePartCombination();
            alienScript.Build(parts[0].GetComponent<Torso>(), parts[1].GetComponent<Head>(), parts[2].GetComponent<Legs>());
            return alienScript;
        }
    }
}
