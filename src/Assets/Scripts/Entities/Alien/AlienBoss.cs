// Yet another monstrosity in a set of monstrosities.  Possibly the monstrostiest of all.

using UnityEngine;

public class AlienBoss : Alien
{
    public static event DeathAction OnBossDeath;

    public string Name
    {
        get;
        private set;
    }

    public Torso Torso
    {
        get; private set;
    }

    public Head Head
    {
        get; private set;
    }

    public Legs Legs
    {
        get; private set;
    }

    SpriteRenderer TorsoRenderer
    {
        get { return Torso.GetComponent<SpriteRenderer>(); }
    }

    SpriteRenderer HeadRenderer
    {
        get { return Head.GetComponent<SpriteRenderer>(); }
    }

    SpriteRenderer LegsRenderer
    {
        get { return Legs.GetComponent<SpriteRenderer>(); }
    }

    protected override void Awake()
    {
        base.Awake();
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

    // The boss doesn't actually have any default stat values - everything gets completely generated from
    // the parts.
    public override void Initialize()
    {
        base.Initialize();

        Torso = transform.Find("Torso").GetComponent<Torso>();
        Head = transform.Find("Head").GetComponent<Head>();
        Legs = transform.Find("Legs").GetComponent<Legs>();

        EstablishReferences();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    void StartCoroutines()
    {
        StartCoroutine(Combat.Fire());
    }
	
	protected override void Death()
    {
        base.Death();

        if (OnBossDeath != null)
        {
            OnBossDeath();
        }
    }

    // Similar logic to the Stitches class' building logic, but this involves insane logic and modifies the
    // AlienBoss' variables/Combat shots and rate of fire and everything
    #region Build
    // Build a boss from given sprites/stats
    public void Build(Torso torso, Head head, Legs legs)
    {
        GameObject t = Instantiate(torso.gameObject, transform, false);
        GameObject h = Instantiate(head.gameObject, transform, false);
        GameObject l = Instantiate(legs.gameObject, transform, false);

        t.name = "Torso";
        h.name = "Head";
        l.name = "Legs";

        Torso = t.GetComponent<Torso>();
        Head = h.GetComponent<Head>();
        Legs = l.GetComponent<Legs>();

        TorsoRenderer.sprite = Torso.Sprite;
        HeadRenderer.sprite = Head.Sprite;
        LegsRenderer.sprite = Legs.Sprite;
        TorsoRenderer.sortingOrder = -1;
        LegsRenderer.sortingOrder = -2;

        maxHealth = Torso.maxHealth;
        maxArmor = Torso.maxArmor;
        healthRegen = Torso.healthRegen;
        armorRegen = Torso.armorRegen;
        
        minimumDistanceFromPlayer = Head.minimumDistanceFromPlayer;
        alertDistance = Head.alertDistance;

        Combat.range = Head.range;
        
        foreach (Combat.Shot s in Head.shots)
        {
            Combat.AddShot(s);
        }

        Combat.rateOfFireRange = Legs.rateOfFireRange;
        moveSpeed = Legs.moveSpeed;

        Name = GenerateRandomName();

        Initialize();
    }

    string GenerateRandomName()
    {
        int option = Random.Range(0, 2);

        return Manager.Files.BossNamePrefixes[Random.Range(0, Manager.Files.BossNamePrefixes.Length)] +
            ((option == 0) ? "\'" : "-") + Manager.Files.BossNameSuffixes[Random.Range(0, Manager.Files.BossNameSuffixes.Length)]; 
    }
    #endregion
}
