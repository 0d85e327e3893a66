/*
 * Tank alien that carries a fixed cargo of other aliens and releases it once. Awake fills
 * actualCargo with maxNumToTransport prefabs picked at random from potentialCargo, and draws a
 * timeout from timeoutRange. OnEnable starts the timeout coroutine and the firing loop. Update
 * calls Deploy once the tank is within minimum distance of its target, and TimeoutDeploy calls it
 * after the timeout. Whichever comes first deploys; hasDeployed makes any later call do nothing.
 */
using System.Collections;
using UnityEngine;

public class AlienTank : Alien
{
    [Tooltip("The maximum number of aliens the tank can transport.")]
    public int maxNumToTransport;


    [Tooltip("Tanks are essentially transport ships. These are the prefabs that represent all the different kinds of aliens the tank can spawn when he opens to drop his load.")]
    public GameObject[] potentialCargo;


    [Tooltip("If the tank can't get close enough to the player after a given time, he'll deploy his cargo without needing to be near the player. This is the range of values in seconds that that value can be.")]
    public Vector2 timeoutRange;


    [Tooltip("When the cargo is deployed, their given a random speed and direction so they don't spawn on top of one another. This determines that speed.")]
    public float cargoPushSpeed;


    private GameObject[] actualCargo;
    private bool hasDeployed;
    private float timeout;


    protected override void Awake()
    {
        base.Awake();
        // maxNumToTransport must not be negative, because a negative array size throws; zero gives
        // an empty cargo.
        actualCargo = new GameObject[maxNumToTransport];
        for (int i = 0; i < actualCargo.Length; i ++)
        {
            actualCargo[i] = potentialCargo[Random.Range(0, potentialCargo.Length)];
        }
        timeout = Manager.RandomFloatFromRange(timeoutRange);
    }


    /// <summary>
    /// Every enable starts a new pair of coroutines.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutines();
    }


    protected override void Start()
    {
        base.Start();
    }


    protected override void Update()
    {
        base.Update();
        if (IsWithinMinimumDistanceFromTarget)
        {
            Deploy();
        }
    }


    private void StartCoroutines()
    {
        StartCoroutine(TimeoutDeploy());
        StartCoroutine(Combat.Fire());
    }


    public void Deploy()
    {
        if (!hasDeployed)
        {
            hasDeployed = true;
            Anim.SetTrigger("deploy");
            foreach (GameObject cargo in actualCargo)
            {
                Alien alien = Instantiate(cargo, transform.position, Quaternion.identity).GetComponent<Alien>();
                // The direction vector is not normalized, so cargo speed ranges from 0 up to about
                // 1.41 times cargoPushSpeed, for example along the diagonal (1, 1).
                alien.Rbody.velocity = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)) * cargoPushSpeed;
            }
        }
    }


    private System.Collections.IEnumerator TimeoutDeploy()
    {
        yield return new WaitForSeconds(timeout);
        Deploy();
    }
}
