using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Alien : Actor
{
    public static event DeathAction OnAlienDeath;

    // There are three alien states: Waiting, Searching, Alerted
    // The aliens in this game are likely to remain in what this function called "Search" (waiting, moving a
    // little) because we don't have waypoints (kind of a thing for real games), so it'd be difficult.  Also
    // because I'm lazy.
    public enum State
    {
        Waiting,
        Searching,
        Alerted
    }

    [Tooltip("The closest the alien will ever attempt to get to the player before stopping.")]
    public float minimumDistanceFromPlayer;

    [Tooltip("A relatively arbitrary number that represents how quickly the alien moves.")]
    public float moveSpeed;
    
    [Tooltip("The maximum distance away the player the alien can be and still be alerted to the player's " +
        "presence.")]
    public float alertDistance;
    
    [Tooltip("What this alien should rest at (this value should mostly be Waiting or Patrolling).")]
    public State defaultState;

    public new AlienCombat Combat
    {
        get;
        private set;
    }

    public static List<Alien> Aliens
    {
        get;
        private set;
    } = new List<Alien>();

    public static int NumAliens
    {
        get { return Aliens.Count; }
    }

    public Player Target
    {
        get;
        private set;
    }

    public bool IsWithinMinimumDistanceFromTarget
    {
        get
        {
            if (Target != null)
            {
                return Vector3.Distance(transform.position, Target.transform.position) <= minimumDistanceFromPlayer;
            }

            return false;
        }
    }

    public bool TargetWithinAlertDistance
    {
        get
        {
            if (Target != null)
            {
                return Vector3.Distance(transform.position, Target.transform.position) <= alertDistance;
            }

            return false;
        }
    }

    public State CurrentState
    {
        get;
        protected set;
    }

    public LayerMask enemyLayer;

    protected override void EstablishReferences()
    {
        base.EstablishReferences();

        Combat = GetComponent<AlienCombat>();
    }

    protected override void Awake()
	{
		base.Awake();
        // Entries are added on Awake and removed in Death. DestroyAllAliens also clears the list.
        Aliens.Add(this);
	}

    protected override void OnEnable()
    {
        base.OnEnable();
        // base.OnEnable has already started regeneration and augment checks. This adds target
        // search.
        StartCoroutines();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        CurrentState = defaultState;
		
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // Once alerted, this class never moves the state back.
        if (TargetWithinAlertDistance == true)
        {
            CurrentState = State.Alerted;
        }

        switch (CurrentState)
        {
            case State.Waiting:
                break;

            case State.Searching:
                break;

            case State.Alerted:
                AlertedActions();

                if (Target != null)
                {
                    LookAtPoint(Target.transform.position);
                }
                break;
        }
    }

    void StartCoroutines()
    {
        StartCoroutine(LocateTarget());
    }
	
	public override void Initialize() {
        base.Initialize();
        // Combat was fetched in Awake, and base.Start calls Initialize, so it is already set here.
        Combat.rateOfFire = Manager.RandomFloatFromRange(Combat.rateOfFireRange);

        // Rewards scale with toughness using integer division. Health 100 and armor 50 give 75
        // credits and 18 metal.
        credits = (maxHealth + maxArmor) / 2;
        metal = credits / 4;
    }

    public IEnumerator LocateTarget()
    {
        float updateWaitTime = 0.1f;

        while (true)
        {
            // If we don't have a target, check to see if there is one
            if (Target == null || Target.IsDead == true)
            {
                // This re-searches only when there is no target or it has died. If the found
                // collider has no Player, Target stays null.
                Target = Physics2D.OverlapCircle(transform.position, alertDistance, enemyLayer)?.GetComponent<Player>();
            }

            yield return new WaitForSeconds(updateWaitTime);
        }
    }

    // Attempt to move toward the given target unless we're within our minimum distance to it.  This should be
    // overridden to allow each different breed of alien move in a different way
    protected virtual void MoveToTarget()
    {
        if (Target != null)
        {
            Vector2 direction = new Vector2
                (
                    Target.transform.position.x - transform.position.x,
                    Target.transform.position.y - transform.position.y
                );

            direction.Normalize();

            direction *= moveSpeed * Time.deltaTime;

            // This adds to velocity every frame rather than setting it. The alien accelerates,
            // with no cap here.
            Rbody.velocity += direction;
        }
    }

    // In here are all the actions the alien should take while in it's valid alert state.  These are expected
    // to be overridden when new alians are created based on the enemy map
    protected virtual void AlertedActions()
    {
        if (IsWithinMinimumDistanceFromTarget == false)
        {
            MoveToTarget();
        }
    }

    // What happens if the player bumps into this alien
    protected virtual void OnCollidesWithPlayer(Collision2D other)
    {
        Player player = other.gameObject.GetComponent<Player>();
        // Damage is half this alien's max health, so 40 gives 20, through the player's armor. The
        // alien then dies.
        player.Hurt(MaxHealth / 2);
		
        Kill();
    }

    protected void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Buddy")
        {
            OnCollidesWithPlayer(other);
        }
    }

    protected override void Death()
    {
        base.Death();

        if (OnAlienDeath != null)
        {
            OnAlienDeath();
        }

        Aliens.Remove(this);

        // The player receives everything this alien holds. Transfers are skipped if the player is
        // null.
        GiveCreditsTo(Manager.Game.Player, credits);
        GiveMetalTo(Manager.Game.Player, metal);
    }
    
    void OnDisable()
    {
        // This also stops the base coroutines, including Die, so a disabled alien does not finish
        // dying.
        StopAllCoroutines();
    }
	
	// Destroy every single alien in the aliens list
	internal static void DestroyAllAliens()
	{
		foreach (Alien a in Aliens)
		{
			// Destroyed aliens compare equal to null, so stale entries are skipped.
			if (a != null)
			{
				Destroy(a.gameObject);
			}
		}

		Aliens.Clear();
	}
}
