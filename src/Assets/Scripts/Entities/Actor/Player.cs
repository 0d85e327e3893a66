/*
 * A player-controlled actor that caches its combat and movement components in Awake, owns a quest
 * log, and raises the static OnPlayerDeath event after the base death logic. Initialize returns
 * the player to a living, active, colliding state and refills its gun, shots and heat. Revive
 * reuses Initialize for a dead player and then adds three seconds of invincibility.
 */
using UnityEngine;
using XInputDotNetPure;

public class Player : Actor {
    /// <summary>
    /// Static, so one subscription hears the death of any player instance, and each subscriber has
    /// to unsubscribe itself.
    /// </summary>
    public static event DeathAction OnPlayerDeath;

    public PlayerIndex playerIndex;
    private QuestLog questLog = new QuestLog();

    public QuestLog QuestLog
    {
        get { return questLog; }
    }
    public PlayerCombat Combat { get; private set; }
    public PlayerMove Movement { get; private set; }

    public virtual PlayerIndex PlayerIndex
    {
        get { return playerIndex; }
    }

    protected override void Awake()
    {
        base.Awake();
        Combat = GetComponent<PlayerCombat>();
        Movement = GetComponent<PlayerMove>();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void Initialize()
    {
        base.Initialize();
        gameObject.SetActive(true);
        Collider.enabled = true;
        Anim.SetBool("isDead", false);
        MakeVincible();

        // Repair everything personal.
        Combat.RestoreDefaultPrimary();
        foreach (Combat.Shot shot in Combat.Shots)
        {
            shot.RefillAmmo();
        }
        Combat.CoolGun(Combat.MaxGunHeat);
    }

    public void Revive()
    {
        // A living player is left untouched, so extra Revive calls do nothing.
        if (isDead)
        {
            Initialize();
            MakeInvincibleFor(3f);
        }
    }

    /// <summary>
    /// Gives a quest to the player.
    /// </summary>
    /// <param name="q">Quest to give.</param>
    public void GiveQuest(Quest q)
    {
        QuestLog.AddQuest(q);
    }

    protected override void Death()
    {
        base.Death();
        // Raised after base.Death finishes; the null check covers the case of no subscribers.
        if (OnPlayerDeath != null) OnPlayerDeath();
    }
}
