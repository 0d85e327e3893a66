using UnityEngine;
using System.Collections;

public class AlienBaby : Alien
{
    [Tooltip("The range of values, in seconds, that the baby will wait before metamorphosing.")]
    public Vector2 timeUntilMetamorphoseRange;

    [Tooltip("The range of values, in seconds, that the baby will metamorphose before turning into a " +
        "different alien.")]
    public Vector2 metamorphoseTimeRange;

    [Tooltip("The prefabs of all the other kinds of aliens this baby can become after metamorphosis.")]
    public GameObject[] possibleMetamorphoseResults;

    float timeUntilMetamorphose;
	float metamorphoseTime;

    bool isMetamorphosing = false;

    Alien spawn;

    protected override void Awake()
    {
        base.Awake();
        timeUntilMetamorphose = Manager.RandomFloatFromRange(timeUntilMetamorphoseRange);
        metamorphoseTime = Manager.RandomFloatFromRange(metamorphoseTimeRange);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutines();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        if (isMetamorphosing == true)
        {
            transform.localRotation = Quaternion.identity;
        }
    }

    void StartCoroutines()
    {
        StartCoroutine(Metamorphose());
    }

    // Babies don't chase the player when alerted
    protected override void AlertedActions()
    {
    }
	
	// Override of OnCollidesWithPlayer to disable dealing damage to the player while this baby is stuck
	// "meditating." (Primarily used this way to avoid odd bugs where the player would somehow instantly die
	// upon intermeteration with this baby despite the metamorphose code accounting for that/trying to)
	protected override void OnCollidesWithPlayer(Collision2D other)
	{
		if (isMetamorphosing == false)
		{
			base.OnCollidesWithPlayer(other);
		}
	}
    
    // Becomes one of the possible aliens at random
    IEnumerator Metamorphose()
    {
        yield return new WaitForSeconds(timeUntilMetamorphose);

        // What to do while we're getting ready to be better than ourselves
        {
            isMetamorphosing = true;
            Anim.SetTrigger("metamorphose");

            MakeInvincible();
            AllowMovement(false);
            Collider.isTrigger = false;

            Rbody.constraints = RigidbodyConstraints2D.FreezeAll;
        }

        yield return new WaitForSeconds(metamorphoseTime);

        // Spawning of the results
        {
            GameObject chosenResult = possibleMetamorphoseResults[Random.Range(0, possibleMetamorphoseResults.Length)];
            spawn = Instantiate(chosenResult, transform.position, Quaternion.identity).GetComponent<Alien>();
            spawn.AllowMovement(false);
        }
        

        MakeVincible();
        Kill();
    }
	
	void FreezeSpawn()
	{
		spawn.AllowMovement(false);
	}

    void UnfreezeSpawn()
    {
        if (spawn != null) spawn.AllowMovement(true);
    }
}
