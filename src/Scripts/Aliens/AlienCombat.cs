/*
 * Gives an alien a firing loop. Awake draws rateOfFire once from rateOfFireRange, so aliens fire
 * out of step. While the alien's target is within range, the Fire coroutine picks a random shot
 * each cycle, uses the primary shot when that one reports it did not fire, and then waits
 * rateOfFire seconds.
 */
using UnityEngine;

public class AlienCombat : Combat
{
    [Tooltip("The max and min values for the alien's rate of fire. Used to randomize the alien's rate of fire to stop all aliens with the same fire rate from firing at the same time.")]
    public Vector2 rateOfFireRange;

    [Tooltip("The range at which the alien will start shooting at the player.")]
    public float range;

    /// <summary>
    /// False when the sibling Alien has no target; otherwise compares the straight-line distance,
    /// with exactly range counting as in range.
    /// </summary>
    public bool WithinRange
    {
        get
        {
            if (AlienScript.Target != null)
                return Vector2.Distance(AlienScript.Target.transform.position, transform.position) <= range;
            else
                return false;
        }
    }

    /// <summary>
    /// Looks the Alien component up again on every access.
    /// </summary>
    private Alien AlienScript
    {
        get
        {
            return GetComponent<Alien>();
        }
    }


    protected override void Awake()
    {
        base.Awake();
        rateOfFire = Manager.RandomFloatFromRange(rateOfFireRange);
    }


    protected override void Start()
    {
        base.Start();
    }


    public System.Collections.IEnumerator Fire()
    {
        while (true)
        {
            if (WithinRange)
            {
                // Integer Random.Range excludes its upper bound, so any index in shots can be
                // picked.
                int rand = Random.Range(0, shots.Count);
                if (!shots[rand].Shoot())
                    PrimaryShot?.Shoot();
            }
            yield return new WaitForSeconds(rateOfFire);
        }
    }
}
