/*
 * Shared base for every combatant: it holds health and armor plus their regeneration, takes
 * damage, plays the death sequence, and keeps credit, metal, augment and inventory state. Awake
 * gathers component references, OnEnable starts the regeneration and augment-checking loops, and
 * Start fills health and armor and attaches health bars. Each frame, Update keeps floating bars in
 * sync and launches the Die coroutine once when the Health setter has marked the actor dead.
 * Augments feed back through AugmentField, while Hurt, Heal and Shield are the outside entry
 * points for changing health and armor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public abstract class Actor : MonoBehaviour {

    public delegate void DeathAction();

    /// <summary>
    /// The static event fires for any actor's death and the per-instance OnDeath only for this one;
    /// Death raises them in that order.
    /// </summary>
    public static event DeathAction OnActorDeath;
    public event DeathAction OnDeath;

    public Rigidbody2D Rbody
    {
        get;
        protected set;
    }

    public Collider2D Collider
    {
        get;
        protected set;
    }

    public Animator Anim
    {
        get
        {
            // Takes the first Animator found by EstablishReferences, so the actor needs at least
            // one Animator in its hierarchy or this indexing throws.
            return Anims[0];
        }
    }

    public Animator[] Anims
    {
        get;
        protected set;
    }

    public new SpriteRenderer Renderer
    {
        get
        {
            // Same rule as Anim: the first SpriteRenderer under this object, and an empty array
            // throws here.
            return Renderers[0];
        }
    }

    public SpriteRenderer[] Renderers
    {
        get;
        protected set;
    }

    // I'm pretty sure that this was meant to get the position of something like a head, but I gave up with it
    public Vector2 PositionOfSpriteTip
    {
        // Renderer.bounds is a world-space box, so this is the vector (0, sprite height), not a
        // point on the sprite.
        get { return new Vector2
            (
                0f,
                Renderer.bounds.size.y
            );
        }
    }

	public Vector2 LocalPositionOfSpriteBounds
    {
        get { return Renderer.bounds.size; }
    }

    public Vector2 WorldPositionOfSpriteBounds
    {
        // Adds the full bounds size to the pivot position, for example pivot (2, 3) with size (1,
        // 4) gives (3, 7).
        get { return (Vector2)transform.position + (Vector2)Renderer.bounds.size; }
    }

    // Like the sprite ones, but for the collider
    public Vector2 PositionOfColliderTip
    {
        get
        {
            return new Vector2
            (
                0f,
                Collider.bounds.size.y
            );
        }
    }

    public Vector2 LocalPositionOfColliderBounds
    {
        get { return Collider.bounds.size; }
    }

    public Vector2 WorldPositionOfColliderBounds
    {
        get { return (Vector2)transform.position + (Vector2)Collider.bounds.size; }
    }

    public bool IsAPlayer
    {
        // Both "Player" and "Buddy" tags count as players, which decides floating bars versus the
        // HUD slider and deactivation versus destruction on death.
        get { return tag == "Player" || tag == "Buddy"; }
    }

    public string actorName;

    public int maxHealth;

    public int maxArmor;

    public Color healthBarColor;

    protected int credits;

    protected int metal;

    protected float health;
	
    protected float armor;

    protected float healthRegen;

    protected float armorRegen;

    protected bool isDead;

    protected bool isInvincible;

    protected Slider healthBar;

    protected Slider armorBar;

    protected bool movementAllowed = true;

    protected AugmentList augments = new AugmentList();

    protected Inventory inventory = new Inventory();

    public string ActorName
    {
        get { return actorName; }
    }

    public int Credits
    {
        get { return credits; }
    }

    public int Metal
    {
        get { return metal; }
    }

    /// <summary>
    /// All writes through this setter clamp to [0, maxHealth] and latch isDead once health reaches
    /// 0; nothing here clears isDead again except Initialize.
    /// </summary>
    public float Health
    {
        get { return health; }
        private set
        {
            health = value;

            if (health > maxHealth)
            {
                health = maxHealth;
            }

            else if (health <= 0f)
            {
                isDead = true;
                health = 0f;
            }
        }
    }

    public float HealthGainPerSecond
    {
        get
        {
            // healthRegen is a fraction of max health per second, so 0.02 with maxHealth 100 gives
            // 2 health per second.
            return healthRegen * maxHealth;
        }
    }

    public int MaxHealth
    {
        get { return maxHealth; }
        private set { maxHealth = value; }
    }

    public int MaxArmor
    {
        get { return maxArmor; }
        private set { maxArmor = value; }
    }

    public float ArmorGainPerSecond
    {
        get
        {
            return armorRegen * maxArmor;
        }
    }

    public float Armor
    {
        get { return armor; }
        private set
        {
            armor = value;

            // Unlike Health, reaching zero armor has no side effect; the value is only clamped to
            // [0, maxArmor].
            if (armor > maxArmor)
            {
                armor = maxArmor;
            }
            
            else if (armor < 0f)
            {
                armor = 0f;
            }
        }
    }

    public float HealthRegen
    {
        get { return healthRegen; }
        private set
        {
            healthRegen = value;
        }
    }

    public float ArmorRegen
    {
        get { return armorRegen; }
        private set
        {
            armorRegen = value;
        }
    }

    public bool IsDead
    {
        get { return isDead; }
    }

    public bool IsInvincible
    {
        get { return isInvincible; }
    }

    public bool MovementAllowed
    {
        get { return movementAllowed; }
        private set
        {
            // Without a Rigidbody2D the request is dropped and movementAllowed keeps its old
            // value.
            if (Rbody != null)
            {
                movementAllowed = value;

                if (value == true)
                {
                    Rbody.constraints = RigidbodyConstraints2D.None;
                }

                else
                {
                    Rbody.constraints = RigidbodyConstraints2D.FreezeAll;
                }
            }
        }
    }

    public AugmentList Augments
    {
        get { return augments; }
    }

    public Inventory Inventory
    {
        get { return inventory; }
    }

    Vector2 FloatingBarPosition
    {
        // Screen point one sprite-height below the actor's pivot, used to place the floating bars
        // each frame.
        get { return Camera.main.WorldToScreenPoint(new Vector2(transform.position.x, transform.position.y - LocalPositionOfSpriteBounds.y)); }
    }

    /// <summary>
    /// Set once Die has started so Update does not start a second death coroutine while the
    /// animation plays.
    /// </summary>
    bool isDying;

    // Get references to this actor's Rigidbody2D, its SpriteRenderers, its BoxCollider2D, and its Animators
    protected virtual void EstablishReferences()
    {
        // Only a BoxCollider2D is picked up, so any other collider type leaves Collider null.
        Rbody = GetComponent<Rigidbody2D>();
        Renderers = GetComponentsInChildren<SpriteRenderer>();
        Collider = GetComponent<BoxCollider2D>();
        Anims = GetComponentsInChildren<Animator>();
    }

    protected virtual void Awake()
    {
        EstablishReferences();
    }

    protected virtual void OnEnable()
    {
        // Runs on every enable, so a player that was deactivated on death and enabled again gets
        // fresh regeneration and augment loops.
        StartCoroutines();
    }

    // Use this for initialization
    protected virtual void Start()
    {
        // Health and armor must be filled before the bars read them below.
        Initialize();

        if (IsAPlayer == false)
        {
            healthBar = Manager.UI.PaintOnCanvas(Manager.UI.FloatingHealthBarPrefab, FloatingBarPosition, Quaternion.identity).GetComponent<Slider>();
            healthBar.maxValue = maxHealth;
            healthBar.value = health;

            armorBar = Manager.UI.PaintOnCanvas(Manager.UI.FloatingArmorBarPrefab, FloatingBarPosition, Quaternion.identity).GetComponent<Slider>();
            armorBar.maxValue = maxArmor;
            armorBar.value = armor;
        }

        else
        {
            // Players use one shared HUD slider found by name and get no armor bar, which is why
            // Update and OnDestroy skip bar work for them.
            healthBar = GameObject.Find("Sldr_Health").GetComponent<Slider>();
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (IsAPlayer == false)
        {
            healthBar.maxValue = maxHealth;
            healthBar.value = health;
            healthBar.transform.position = FloatingBarPosition;

            armorBar.maxValue = maxArmor;
            armorBar.value = armor;
            armorBar.transform.position = FloatingBarPosition;
        }
		
		// The Health setter only flags death; the death sequence itself starts here on the next
		// frame.
		if (isDead == true && isDying == false)
        {
            StartCoroutine(Die());
        }
		
		if (MovementAllowed == false)
        {
            // Zeroing velocity every frame backs up the FreezeAll constraint set by
            // MovementAllowed.
            Rbody.velocity = Vector3.zero;
        }
    }

    // Start all of this actor's Coroutines
    void StartCoroutines()
    {
        StartCoroutine(Regenerate());
        StartCoroutine(UpdateAugments());
    }
	
	public virtual void Initialize()
    {
        health = maxHealth;
        armor = maxArmor;
        isDead = false;
        isDying = false;
    }

    public void AllowMovement(int boolean)
    {
        // Only 1 counts as true; every other integer disables movement.
        MovementAllowed = boolean == 1;
    }

    public void AllowMovement(bool value)
    {
        MovementAllowed = value;
    }
    
    public void InteractWith(IInteractable interactable)
    {
        // Items receive the interacting actor, while every other interactable is called without
        // arguments.
        if (interactable is Item)
        {
            (interactable as Item).Interact(this);
        }

        else
        {
            interactable.Interact();
        }
    }

    protected virtual void Death()
    {
        if (OnActorDeath != null)
        {
            OnActorDeath();
        }
        
        if (OnDeath != null)
        {
            OnDeath();
        }
    }

	// The actor's death event
    IEnumerator Die()
    {
        // No immortal shit for you
        Collider.enabled = false;

        // Ond drop the augments
        augments.EndAll();

        // Oh and also death moves are always 100% effective and are always superior to normal moves
        MakeInvincible();

        isDying = true;

        foreach (Animator a in Anims)
        {
            a.SetBool("isDead", true);
        }

        // First waits for the animator to enter a state tagged "Die", since the isDead flag may
        // take frames to trigger a transition.
        while (Anim.GetCurrentAnimatorStateInfo(0).IsTag("Die") == false)
		{
			yield return null;
		}

        // Then waits until that state has played once through (normalizedTime reaches 1) or the
        // animator leaves it.
        while (Anim.GetCurrentAnimatorStateInfo(0).IsTag("Die") == true && Anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            yield return null;
        }

        // Revived while dying (a new wave): the death is called off.
        if (isDead == false) { yield break; }

        Death();

        // Non-players are destroyed, which also removes their floating bars through OnDestroy;
        // players are only deactivated so they can be enabled again.
        if (IsAPlayer == false)
        {
            Destroy(gameObject);
        }

        else
        {
            gameObject.SetActive(false);
        }
    }

    // To be honest, this function is a little badly named
    IEnumerator Regenerate()
    {
        // Each tick adds a tenth of the per-second rate, for example 2 health per second gives 0.2
        // per tick.
        float updateWaitTime = 0.1f;

        while (true)
        {
            if (isDead == false)
            {
                // Going through the setters clamps the gain at the maximum values.
                Health += HealthGainPerSecond * updateWaitTime;
                Armor += ArmorGainPerSecond * updateWaitTime;
            }

            yield return new WaitForSeconds(updateWaitTime);
        }
    }

    // The same thing could be said about this function
    IEnumerator UpdateAugments()
    {
        float updateTime = 0f;

        while (true)
        {
            // With a zero wait, Check runs again after each yield, so augment expiry is checked
            // about once per frame.
            augments.Check();

            yield return new WaitForSeconds(updateTime);
        }
    }

    // Get rid of all HUD components if this object belongs to an enemy (player HUD components are handled
    // by the Status class)
    protected virtual void OnDestroy()
    {
        // Both bars must exist, so players, whose armorBar stays null, never destroy the shared
        // HUD slider here.
        if (IsAPlayer == false && healthBar != null && armorBar != null)
        {
            Destroy(armorBar.gameObject);
            Destroy(healthBar.gameObject);
        }
    }

    // Public methods

    public void Kill()
    {
        // -1 is the kill code in Hurt: health is set straight to 0 without any invincibility
        // check.
        Hurt(-1);
    }

    public void Heal(int amount)
    {
        if (amount > 0)
        {
            Health += amount;
        }

        else
        {
            // -1 means refill to maximum; zero and other negative amounts do nothing.
            if (amount == -1)
            {
                health = maxHealth;
            }
        }
    }

    public void Shield(int amount)
    {
        if (amount > 0)
        {
            Armor += amount;
        }

        else
        {
            if (amount == -1)
            {
                // Same codes as Heal: positive adds with clamping, -1 refills, anything else is
                // ignored.
                armor = maxArmor;
            }
        }
    }

    public void Hurt(int amount)
    {
        if (amount > 0)
        {
            if (isInvincible == false)
            {
                // Armor absorbs the hit first and any overflow burns health, for example armor 10
                // taking 15 ends with armor 0 and 5 health lost.
                armor -= amount;

                // "Hey self. If something hurts us, we take armor damage AND lose some health if we go over"
                float burn = (armor < 0f) ? -armor : 0f;

                if (armor < 0f)
                {
                    armor = 0f;
                }

                Health -= burn;

                // Each damaging hit plays one flash, darkening for 0.05 s and then restoring.
                StartCoroutine(Flash(1));
            }
        }

        else
        {
            if (amount == -1)
            {
                Health = 0f;
            }
        }
    }

    // Rotate the actor to face the given point!  (In standard 360 degree rotations)
    public void LookAtPoint(Vector3 point)
	{
		Vector3 difference = point - transform.position;
        // Subtracting 90 degrees makes the transform's up axis point at the target, so a point
        // straight to the right (angle 0) gives a rotation of -90.
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(rotationZ - 90f, Vector3.forward);
	}
    
    // Rotate the actor to face a direction!  (Primarily used for keyboard rotation)
    public void LookInDirection(Vector2 dir)
    {
        float rotationZ = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(rotationZ - 90f, Vector3.forward);
    }

    public void GiveCredits(int amount)
    {
        if (amount >= 0)
        {
            credits += amount;
        }
    }

    public void GiveMetal(int amount)
    {
        if (amount >= 0)
        {
            metal += amount;
        }
    }

    public void GiveCreditsTo(Actor target, int amount)
    {
        // A transfer only happens when the giver holds enough; otherwise neither side changes.
        if (amount > 0 && amount <= credits && target != null)
        {
            credits -= amount;
            target.credits += amount;
        }
    }

    public void GiveMetalTo(Actor target, int amount)
    {
        if (amount > 0 && amount <= metal && target != null)
        {
            metal -= amount;
            target.metal += amount;
        }
    }

    internal void MakeInvincible()
    {
        // While set, positive Hurt amounts are ignored, but Kill still works.
        isInvincible = true;

        if (IsAPlayer == false)
        {
            if (healthBar != null)
            {
                // Non-players show invincibility by greying their health bar fill; MakeVincible
                // restores healthBarColor.
                healthBar.fillRect.GetComponent<Image>().color = new Color(150f / 255f, 150f / 255f, 150f / 255f);
            }
        }
    }

    internal void MakeInvincibleFor(float seconds)
    {
        // Both coroutines run for the same duration, so the fade pulsing lasts as long as the
        // invincibility.
        StartCoroutine(MakeInvincibleFor_Coroutine(seconds));
        StartCoroutine(PingFade(seconds));
    }

    IEnumerator MakeInvincibleFor_Coroutine(float seconds)
    {
        MakeInvincible();
        yield return new WaitForSeconds(seconds);
        MakeVincible();
    }

    internal void MakeVincible()
    {
        isInvincible = false;

        if (IsAPlayer == false)
        {
            if (healthBar != null)
            {
                healthBar.fillRect.GetComponent<Image>().color = healthBarColor;
            }
        }
    }

    // Use this for flashing the actor's sprites (used when the actor gets hurt)
    protected IEnumerator Flash(int numFlashes)
    {
        float alphaChange = 0.2f;
        float flashWaitTime = 0.05f;

        bool darken = true;

        // Each flash takes two steps, dim then restore, so Flash(1) lasts about 0.1 s.
        for (int i = 0; i < numFlashes * 2; i++)
        {
            if (darken == true)
            {
                foreach (SpriteRenderer r in Renderers)
                {
                    r.color = new Color(r.color.r, r.color.g, r.color.b, 1f-alphaChange);
                }
            }

            else
            {
                foreach (SpriteRenderer r in Renderers)
                {
                    r.color = new Color(r.color.r, r.color.g, r.color.b, 1f);
                }
            }

            darken = !darken;

            yield return new WaitForSeconds(flashWaitTime);
        }

        // Full opacity is forced at the end so the sprites never stay dimmed.
        foreach (SpriteRenderer r in Renderers)
        {
            r.color = new Color(r.color.r, r.color.g, r.color.b, 1f);
        }
    }

    // Like Flash(), but is less jagged and flickery
    protected IEnumerator PingFade(float seconds)
    {
        float alphaChange = 0.9f;
        float fadeSpeed = 10f;
        float leniency = 0.05f;

        bool darken = true;

        // The fade runs per frame until this timer reports Finished.
        CountdownTimer t = new CountdownTimer(seconds);
        t.Start();

        while (t.Finished == false)
        {
            t.Update();

            if (darken == true)
            {
                foreach (SpriteRenderer r in Renderers)
                {
                    r.color = new Color(r.color.r, r.color.g, r.color.b, Mathf.Lerp(r.color.a, 1f-alphaChange, (fadeSpeed * Time.deltaTime)));

                    // Alpha eases toward 0.1 and turns back once any renderer is within 0.05 of
                    // it; the brightening branch turns back at 0.95.
                    if (r.color.a <= 1f - alphaChange + leniency)
                    {
                        darken = false;
                    }
                }
            }

            else
            {
                foreach (SpriteRenderer r in Renderers)
                {
                    r.color = new Color(r.color.r, r.color.g, r.color.b, Mathf.Lerp(r.color.a, 1f, (fadeSpeed * Time.deltaTime)));

                    if (r.color.a >= 1f-leniency)
                    {
                        darken = true;
                    }
                }
            }

            yield return null;
        }

        foreach (SpriteRenderer r in Renderers)
        {
            r.color = new Color(r.color.r, r.color.g, r.color.b, 1f);
        }
    }

    // Called whenever an augment updates
    internal void AugmentField(Augment.Target targetField, float mod)
    {
        // Adds mod to the chosen stat; max values truncate to int, so a mod of 2.7 adds 2.
        switch(targetField)
        {
            case Augment.Target.ArmorRegen:
                ArmorRegen += mod;
                break;

            case Augment.Target.HealthRegen:
                healthRegen += mod;
                break;

            case Augment.Target.MaxArmor:
                MaxArmor += (int)mod;
                break;

            case Augment.Target.MaxHealth:
                MaxHealth += (int)mod;
                break;

            case Augment.Target.MoveSpeed:
                // Move speed and fire rate live in subclass-specific places, so other actor types
                // ignore these targets.
                if (this is Alien)
                {
                    (this as Alien).moveSpeed += mod;
                }

                else if (this is Player)
                {
                    (this as Player).Movement.moveSpeed += mod;
                }
                break;

            case Augment.Target.RateOfFire:
                if (this is Alien)
                {
                    (this as Alien).Combat.rateOfFire += mod;
                }

                else if (this is Player)
                {
                    (this as Player).Combat.rateOfFire += mod;
                }
                break;

            case Augment.Target.Health:
                // Positive mods heal through the clamping setter; zero or negative ones go through
                // Hurt, where Hurt(0) does nothing.
                if (mod > 0)
                {
                    Health += mod;
                }

                else
                {
                    Hurt((int)-mod);
                }
                break;

            case Augment.Target.Armor:
                if (mod > 0)
                {
                    Armor += mod;
                }

                else
                {
                    // A negative armor mod is applied as ordinary damage, so it eats armor first
                    // and then health.
                    Hurt((int)-mod);
                }
                break;
        }
    }

    public void GiveAugment(Augment augment)
    {
        // Health and armor augments apply once through Check and are not kept in the augment list.
        if (augment.TargetField == Augment.Target.Health || augment.TargetField == Augment.Target.Armor)
        {
            augment.Check();
        }

        else
        {
           augments.Add(augment);
        }
    }

    public void GiveAugmentFromInspector(Augment augment)
    {
        // Builds a new augment bound to this actor from the inspector augment's desired values,
        // then handles it like GiveAugment.
        Augment a = new Augment(augment.desiredTarget, this, augment.desiredMod, augment.desiredDuration, augment.desiredIcon, augment.desiredName);

        if (a.TargetField == Augment.Target.Health || a.TargetField == Augment.Target.Armor)
        {
            a.Check();
        }

        else
        {
            augments.Add(a);
        }
    }

    public void GiveItem(Item.ItemData item)
    {
        inventory.AddItem(item);
    }
}
