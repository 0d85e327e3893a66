// The play scenes (survival, story), their HUD and the gameplay prefabs, as the Unity project holds them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;
using static Combat.Shot.ShotType;

public static partial class Prefabs
{
    /// <summary>
    /// These prefab references are filled by MakeGameplay and read by the scene builders: Survival
    /// hands Spawner, BossSpawner and PowerUps to its manager, and MakePlayer and Story take their
    /// bullets from here.
    /// </summary>
    public static GameObject Buddy, PlayerBullet, AlienBullet, SlowBullet, Blast,
        AlienNormal, AlienSpeeder, AlienTank, AlienBaby, Spawner, BossSpawner, BossBase;
    public static GameObject[] PowerUps, Torsos, Heads, Legs;

    /// <summary>
    /// The order of the steps matters. Each field is assigned the prefab reference held at that
    /// moment, so an object built too early would store null. That is why Blast comes before
    /// SlowBullet, the bullets come before Buddy and the aliens, and the body parts come before the
    /// boss spawner.
    /// </summary>
    static void MakeGameplay()
    {
        // Blast is a half-second particle effect with OneShotParticleSystem attached. SlowBullet
        // spawns it when it is destroyed after applying its augment.
        var ps = Host.Prefab("Blast").AddComponent<ParticleSystem>();
        ps.duration = 0.5f;
        ps.gameObject.AddComponent<OneShotParticleSystem>();
        Blast = ps.gameObject;

        // Bullet arguments are damage, speed and lifetime. A player bullet does 5 damage at speed
        // 12 for 2; an alien bullet does 5 at speed 6 for 3. Each is placed on its own side's
        // bullet layer so Layers() can filter it.
        PlayerBullet = Scenes.Bullet<global::Bullet>("PlayerBullet", Scenes.PlayerBullets, 5, 12f, 2).gameObject;
        AlienBullet = Scenes.Bullet<global::Bullet>("AlienBullet", Scenes.AlienBullets, 5, 6f, 3).gameObject;
        // The slow bullet is weaker (3 damage, speed 5) but applies its augment on hit: -2 move
        // speed for 4 seconds, named "Slowed".
        var slow = Scenes.Bullet<AugmentedBullet>("SlowBullet", Scenes.AlienBullets, 3, 5f, 3);
        slow.whenToApplyAugments = AugmentedBullet.WhenToApplyAugments.OnHit;
        // Layer mask with only the Players bit set, 1 << 8 = 256, so the slow augment applies to
        // players alone.
        slow.applicableLayers = 1 << Scenes.Players;
        slow.augmentsToApply = new[] { Scenes.Aug(Augment.Target.MoveSpeed, -2f, 4f, "Slowed") };
        slow.destroysAfterApplication = true;
        slow.objectToSpawnOnDestroyFromApplication = Blast;
        SlowBullet = slow.gameObject;

        // The buddy is made as a prefab with PlayerIndex.Two, so MakePlayer tags it "Buddy" and
        // names it "Buddy". Its shots take Prefabs.PlayerBullet, which must already be set by this
        // point.
        Buddy = Scenes.MakePlayer(Host.Prefab("Buddy"), PlayerIndex.Two);

        // Aliens refer to each other (cargo, metamorphose results): make the objects first.
        AlienNormal = Host.Prefab("AlienNormal"); AlienSpeeder = Host.Prefab("AlienSpeeder");
        AlienTank = Host.Prefab("AlienTank"); AlienBaby = Host.Prefab("AlienBaby");
        // MakeAlien arguments after the object are size, health, armor, speed, minimum distance,
        // alert distance, range and shots. The normal alien is 0.8 in size with 10 health and no
        // armor. It moves at 2, keeps 3 from the player, is alerted at 7 and fires within 6.
        Scenes.MakeAlien<global::AlienNormal>(AlienNormal, 0.8f, 10, 0, 2f, 3f, 7f, 6f, Scenes.Shoot(Normal, 1, AlienBullet));
        // The speeder's minimum distance of 0 lets it close all the way in, and its only shot
        // fires slow bullets. It waits one second before each charge.
        var speeder = Scenes.MakeAlien<global::AlienSpeeder>(AlienSpeeder, 0.6f, 6, 0, 6f, 0f, 8f, 5f, Scenes.Shoot(Normal, 1, SlowBullet));
        speeder.secondsToPrepareForCharge = 1f;
        // The tank has 30 health and 10 armor but moves at 1. It carries two shots: a single alien
        // bullet and a three-bullet buckshot of slow bullets.
        var tank = Scenes.MakeAlien<global::AlienTank>(AlienTank, 1.4f, 30, 10, 1f, 3f, 8f, 6f,
            Scenes.Shoot(Normal, 1, AlienBullet), Scenes.Shoot(Buckshot, 3, SlowBullet));
        tank.maxNumToTransport = 2;
        // The cargo can be normal or baby aliens, at most two at a time. Both prefab objects
        // already exist even though AlienBaby is configured further down.
        tank.potentialCargo = new[] { AlienNormal, AlienBaby };
        tank.timeoutRange = new Vector2(5f, 8f);
        tank.cargoPushSpeed = 2f;
        // Gives the tank's animator a half-second "Deploy" state, on top of the Idle and Die
        // states that Body added.
        AlienTank.GetComponent<Animator>().AddState("Deploy", "deploy", null, 0.5f);
        // The baby is the smallest alien (0.5 in size, 5 health). MakeAlien gives its Die state
        // the "UnfreezeSpawn" event.
        var baby = Scenes.MakeAlien<global::AlienBaby>(AlienBaby, 0.5f, 5, 0, 1f, 1f, 5f, 4f, Scenes.Shoot(Normal, 1, AlienBullet));
        baby.timeUntilMetamorphoseRange = new Vector2(3f, 5f);
        baby.metamorphoseTimeRange = new Vector2(1f, 2f);
        // A baby can turn into any of the three other kinds, including the tank. That is why all
        // four objects had to exist before any were configured.
        baby.possibleMetamorphoseResults = new[] { AlienNormal, AlienSpeeder, AlienTank };
        AlienBaby.GetComponent<Animator>().AddState("Metamorphose", "metamorphose", null, 2f);

        // The spawner is a 1.2-sized body on the Spawners layer with 15 health and no armor.
        var spawner = Scenes.Body(Host.Prefab("AlienSpawner"), 1.2f, Scenes.Spawners).AddComponent<AlienSpawner>();
        Scenes.Stats(spawner, "Spawner", 15, 0);
        // AlienNormal fills two of the five entries; each of the other three kinds fills one.
        spawner.aliens = new[] { AlienNormal, AlienNormal, AlienSpeeder, AlienTank, AlienBaby };
        spawner.spawnWaitTime = 3f;
        spawner.maxAliensPerSpawn = 2;
        spawner.spawnSpeedRange = new Vector2(1f, 2f);
        Spawner = spawner.gameObject;

        // The boss: a base whose torso, head and legs are picked from these parts.
        BossBase = Scenes.Body(Host.Prefab("AlienBoss"), 1.6f, Scenes.Aliens, false);
        // off the field: the boss is moved to its spawner once built
        BossBase.transform.position = new Vector3(0, 1000, 0); // off the field: the boss is moved to its spawner once built
        var boss = BossBase.AddComponent<AlienBoss>();
        Scenes.Stats(boss, "Boss", 1, 0);
        boss.enemyLayer = 1 << Scenes.Players;
        // The base starts with an empty shot list. Each head below holds its own two shots.
        BossBase.AddComponent<AlienCombat>().shots = new List<Combat.Shot>();
        // The heavy torso has 150 health and 50 armor and regenerates armor. The light torso has
        // 100 health and 20 armor and regenerates health instead.
        Torsos = new[] { Scenes.Part<Torso>("TorsoHeavy", 1.6f, t => { t.maxHealth = 150; t.maxArmor = 50; t.armorRegen = 0.01f; }),
            Scenes.Part<Torso>("TorsoLight", 1.4f, t => { t.maxHealth = 100; t.maxArmor = 20; t.healthRegen = 0.01f; }) };
        // The gunner head keeps 4 away and fires within 8: a single bullet, or a 12-bullet
        // Explosion. The shotgun head keeps 3 away and fires within 6: a 5-bullet buckshot, or one
        // slow bullet.
        Heads = new[] {
            Scenes.Part<Head>("HeadGunner", 0.8f, h => { h.minimumDistanceFromPlayer = 4f; h.alertDistance = 12f; h.range = 8f;
                h.shots = new[] { Scenes.Shoot(Normal, 1, AlienBullet), Scenes.Shoot(Explosion, 12, AlienBullet) }; }),
            Scenes.Part<Head>("HeadShotgun", 0.8f, h => { h.minimumDistanceFromPlayer = 3f; h.alertDistance = 12f; h.range = 6f;
                h.shots = new[] { Scenes.Shoot(Buckshot, 5, AlienBullet), Scenes.Shoot(Normal, 1, SlowBullet) }; }) };
        // The fast legs move at 2 with a rate-of-fire range of 1 to 1.5. The slow legs move at 1
        // with a range of 0.6 to 1.
        Legs = new[] { Scenes.Part<Legs>("LegsFast", 1.2f, l => { l.moveSpeed = 2f; l.rateOfFireRange = new Vector2(1f, 1.5f); }),
            Scenes.Part<Legs>("LegsSlow", 1.2f, l => { l.moveSpeed = 1f; l.rateOfFireRange = new Vector2(0.6f, 1f); }) };

        var bs = Scenes.Body(Host.Prefab("BossSpawner"), 1.5f, Scenes.Spawners).AddComponent<global::BossSpawner>();
        Scenes.Stats(bs, "Boss Spawner", 1, 0);
        bs.spawnWaitTime = 2f;
        bs.spawnSpeedRange = new Vector2(0.5f, 1f);
        // The boss spawner gets the base and all three part arrays, so any pairing of two torsos,
        // two heads and two legs is available to it.
        bs.bossBodyParts = new global::BossSpawner.BossParts { alienBossBase = BossBase, torsos = Torsos, heads = Heads, legs = Legs };
        BossSpawner = bs.gameObject;

        // Aug takes target, modifier, duration and name. The health power-up raises max health by
        // 25 for 12 seconds and adds 30 health with a duration of 0. With an empty name, the
        // augment's icon is named after the target, such as "AugMaxHealth".
        PowerUps = new[] {
            Scenes.PowerUp("PowerUpHealth", Scenes.Aug(Augment.Target.MaxHealth, 25f, 12f, ""), Scenes.Aug(Augment.Target.Health, 30f, 0f, "")),
            Scenes.PowerUp("PowerUpRegen", Scenes.Aug(Augment.Target.Health, 40f, 8f, "Regeneration")),
            Scenes.PowerUp("PowerUpArmor", Scenes.Aug(Augment.Target.MaxArmor, 25f, 12f, ""), Scenes.Aug(Augment.Target.Armor, 25f, 0f, "")),
            Scenes.PowerUp("PowerUpRapidFire", Scenes.Aug(Augment.Target.RateOfFire, -0.1f, 10f, "Rapid Fire")),
            Scenes.PowerUp("PowerUpSpeed", Scenes.Aug(Augment.Target.MoveSpeed, 3f, 10f, "Speed Boost")) };
    }
}

public static partial class Scenes
{
    /// <summary>
    /// These numbers must match the project's layer slots. Layers() and every enemy or applicable
    /// mask here, such as 1 &lt;&lt; Players = 256, are built from them.
    /// </summary>
    public const int Players = 8, Aliens = 9, PlayerBullets = 10, AlienBullets = 11, PowerUps = 12, Spawners = 13, NPCs = 14;

    // The project's collision matrix: what each layer passes through.
    static void Layers()
    {
        // Each pair stops colliding with the other. Bullets pass their own side, their own kind
        // and each other. Aliens pass aliens and spawners. Alien bullets pass spawners, while
        // player bullets still hit them. Of these layers, power-ups still meet only Players. NPCs
        // block bodies but let both kinds of bullet through.
        foreach (var (a, b) in new[] { (PlayerBullets, Players), (AlienBullets, Aliens), (PlayerBullets, PlayerBullets),
            (AlienBullets, AlienBullets), (PlayerBullets, AlienBullets), (Aliens, Aliens), (Aliens, Spawners), (AlienBullets, Spawners),
            (Spawners, Spawners), (PowerUps, Aliens), (PowerUps, PlayerBullets), (PowerUps, AlienBullets), (PowerUps, Spawners),
            (PowerUps, PowerUps), (PowerUps, NPCs), (NPCs, PlayerBullets), (NPCs, AlienBullets) })
            Physics2D.IgnoreLayerCollision(a, b);
    }

    // What both play scenes start with: the common objects, the collision matrix, the camera's follow style, the HUD and the player.
    static void Level(GameManager.GameMode mode, CameraFollow.FollowStyle style)
    {
        // Common returns the canvas that Hud builds into, so the HUD can only come after it. The
        // player object is made last, with PlayerIndex.One.
        var canvas = Common(mode);
        Layers();
        Follow(style);
        Hud(canvas);
        MakePlayer(Obj("Player"), PlayerIndex.One);
    }

    static void Survival()
    {
        // Survival keeps the camera immobile. Its manager allows at most 12 aliens, 3 spawners and
        // 2 power-ups at once, with a base of 1 to 3 spawners per wave.
        Level(GameManager.GameMode.Survival, CameraFollow.FollowStyle.Immobile);
        var sm = Obj("SurvivalManager", null, "LevelManager").AddComponent<SurvivalManager>();
        sm.maxNumberOfAliensAtOnce = 12;
        sm.spawnerPrefab = Prefabs.Spawner;
        sm.bossSpawnerPrefab = Prefabs.BossSpawner;
        sm.spawnersPerWaveBaseRange = new Vector2(1, 3);
        sm.maxNumberOfSpawnersAtOnce = 3;
        sm.powerUpPrefabs = Prefabs.PowerUps;
        sm.chanceToSpawnPowerUp = 10f;
        sm.maxNumberOfPowerUpsAtOnce = 2;
    }

    static void Story()
    {
        // Story uses the threshold camera and a plain LevelManager. Its elder, crystal and alien
        // all feed the "first_contact" quest.
        Level(GameManager.GameMode.Story, CameraFollow.FollowStyle.Threshold);
        Obj("LevelManager", null, "LevelManager").AddComponent<LevelManager>();

        var elder = Body(Obj("Elder"), 0.6f, NPCs).AddComponent<NPC>();
        Stats(elder, "Elder", 50, 0);
        elder.dialogueFileName = "elder";
        // FreezeAll keeps the elder's body from being pushed by collisions.
        elder.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        elder.transform.position = new Vector3(2.5f, 0f);

        var crystal = Obj("Crystal");
        crystal.transform.position = new Vector3(-3f, 0f);
        // The same sprite serves as the crystal's scene art and as the item's sprite in its data.
        var art = new Sprite("Crystal", 0.4f, 0.4f);
        crystal.AddComponent<SpriteRenderer>().sprite = art;
        crystal.AddComponent<Item>().data = new Item.ItemData { id = "crystal", itemName = "Crystal", isQuestItem = true, itemSprite = art };
        Affector(crystal, QuestAffector.WhenToAffect.OnInteract, "foundCrystal = true");

        // Unlike the prefab alien (alert distance 7), this one is alerted only at 5. Its death
        // adds 1 to aliensKilled.
        var alien = MakeAlien<AlienNormal>(Obj("Alien"), 0.8f, 10, 0, 2f, 3f, 5f, 6f, Shoot(Normal, 1, Prefabs.AlienBullet));
        alien.transform.position = new Vector3(10f, 0f);
        Affector(alien.gameObject, QuestAffector.WhenToAffect.OnDeath, "aliensKilled += 1");
    }

    /// <summary>
    /// Attaches a QuestAffector that applies the change text to the "first_contact" quest at the
    /// chosen moment, such as on interaction or on death.
    /// </summary>
    static void Affector(GameObject go, QuestAffector.WhenToAffect when, string change)
    {
        var qa = go.AddComponent<QuestAffector>();
        qa.whenToAffect = when;
        qa.questSystemName = "first_contact";
        qa.variableAffectString = change;
    }

    static void Follow(CameraFollow.FollowStyle style)
    {
        // Only the bounds of the chosen style are used in play, but all three are filled in. The
        // margins are 0.3 of the viewport for threshold, 0.05 for immobile and 0.02 for
        // multiplayer. The background is parented to the camera.
        var cf = Cam.AddComponent<CameraFollow>();
        cf.followStyle = style;
        cf.followSpeed = 5f;
        cf.thresholdBounds = new CameraFollow.ViewportBounds(0.3f, 0.3f, 0.3f, 0.3f);
        cf.immobileBounds = new CameraFollow.ViewportBounds(0.05f, 0.05f, 0.05f, 0.05f);
        cf.multiplayerBounds = new CameraFollow.ViewportBounds(0.02f, 0.02f, 0.02f, 0.02f);
        Background(Cam.transform);
    }

    // A physical body: sprite, rigidbody, box collider and an animator whose "Die" state ends an actor's death.
    public static GameObject Body(GameObject go, float size, int layer, bool art = true, params string[] dieEvents)
    {
        // The collider is 80% of the sprite's side: a 0.8 body gets a 0.64 by 0.64 box. Drag is 2
        // unless the caller changes it, as MakePlayer does with 5. The dieEvents are handed to the
        // "Die" state.
        go.layer = layer;
        if (art) go.AddComponent<SpriteRenderer>().sprite = new Sprite(go.name, size, size);
        go.AddComponent<Rigidbody2D>().drag = 2f;
        go.AddComponent<BoxCollider2D>().size = new Vector2(size * 0.8f, size * 0.8f);
        var anim = go.AddComponent<Animator>();
        anim.AddState("Idle", null, null, 1f);
        anim.AddState("Die", "isDead", "Die", 0.5f, dieEvents);
        return go;
    }

    public static void Stats(Actor a, string name, int health, int armor)
    {
        // Every actor built here shares the same dark red health bar colour.
        a.actorName = name;
        a.maxHealth = health;
        a.maxArmor = armor;
        a.healthBarColor = new Color(0.8f, 0.1f, 0.1f);
    }

    /// <summary>
    /// A maxAmmo of -1 is the default used for the unlimited normal shots.
    /// </summary>
    public static Combat.Shot Shoot(Combat.Shot.ShotType type, int bullets, GameObject bullet, int maxAmmo = -1, Sprite icon = null) =>
        new Combat.Shot(type, bullets, maxAmmo, bullet, icon, false, null);

    // An inspector augment: Unity's serializer fills the fields without running a constructor.
    public static Augment Aug(Augment.Target target, float mod, float duration, string name)
    {
        // GetUninitializedObject skips every constructor and field initializer, so only the four
        // desired fields and the icon are set. The icon is "Aug" plus the name without spaces, so
        // "Rapid Fire" becomes "AugRapidFire".
        var a = (Augment)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Augment));
        a.desiredTarget = target; a.desiredMod = mod; a.desiredDuration = duration; a.desiredName = name;
        a.desiredIcon = new Sprite("Aug" + (name == "" ? target.ToString() : name.Replace(" ", "")), 0.3f, 0.3f);
        return a;
    }

    // The player (scene object) or the buddy (prefab).
    public static GameObject MakePlayer(GameObject go, PlayerIndex index)
    {
        // PlayerIndex.One gives the "Player" tag and the name "Hero"; any other index gives
        // "Buddy". Both get 100 health, 50 armor, move speed 5 and drag 5.
        var one = index == PlayerIndex.One;
        go.tag = one ? "Player" : "Buddy";
        Body(go, 0.8f, Players).GetComponent<Rigidbody2D>().drag = 5f;
        var p = go.AddComponent<Player>();
        Stats(p, one ? "Hero" : "Buddy", 100, 50);
        p.playerIndex = index;
        go.AddComponent<PlayerMove>().moveSpeed = 5f;
        var c = go.AddComponent<PlayerCombat>();
        // Firing at one shot per 0.2 seconds makes five shots, or 40 heat, a second against 25
        // cooling. That is a net gain of 15 a second toward the maximum of 100.
        c.rateOfFire = 0.2f;
        c.maxGunHeat = 100f;
        c.heatPerShot = 8f;
        c.coolingPerSecond = 25f;
        // The normal shot has unlimited ammo (-1). The buckshot fires 5 bullets with 30 ammo, and
        // the explosion fires 16 bullets with 10 ammo. Each shot carries its own icon sprite.
        c.shots = new List<Combat.Shot> { Shoot(Normal, 1, Prefabs.PlayerBullet, -1, new Sprite("ShotNormal", 0.5f, 0.5f)),
            Shoot(Buckshot, 5, Prefabs.PlayerBullet, 30, new Sprite("ShotBuckshot", 0.5f, 0.5f)),
            Shoot(Explosion, 16, Prefabs.PlayerBullet, 10, new Sprite("ShotExplosion", 0.5f, 0.5f)) };
        return go;
    }

    // An aim line; a child of the managers' object so it lasts as long as the GameManager that holds it.
    public static GameObject AimLine(Transform parent, string name)
    {
        var go = Obj(name, parent);
        var r = go.AddComponent<SpriteRenderer>();
        // A thin line, 0.05 wide and 8 long, in white at 30% opacity. It starts inactive.
        r.sprite = new Sprite(name, 0.05f, 8f);
        r.color = new Color(1f, 1f, 1f, 0.3f);
        go.SetActive(false);
        return go;
    }

    public static T MakeAlien<T>(GameObject go, float size, int health, int armor, float speed, float minDistance, float alert, float range,
        params Combat.Shot[] shots) where T : Alien
    {
        // The baby's death is its hatching: at its end the alien it became may move.
        Body(go, size, Aliens, true, typeof(T) == typeof(global::AlienBaby) ? new[] { "UnfreezeSpawn" } : new string[0]);
        var a = go.AddComponent<T>();
        // The display name drops "Alien" from the object's name, so "AlienTank" becomes "Tank
        // alien".
        Stats(a, go.name.Replace("Alien", "") + " alien", health, armor);
        a.moveSpeed = speed;
        a.minimumDistanceFromPlayer = minDistance;
        a.alertDistance = alert;
        a.defaultState = Alien.State.Waiting;
        // Every alien built here starts Waiting and targets only the Players layer. All share a
        // rate-of-fire range of 1.5 to 3.
        a.enemyLayer = 1 << Players;
        var c = go.AddComponent<AlienCombat>();
        c.shots = new List<Combat.Shot>(shots);
        c.rateOfFireRange = new Vector2(1.5f, 3f);
        c.range = range;
        return a;
    }

    // A prefab that others pass through, told when they touch it: sprite, rigidbody and a trigger box of the sprite's size.
    static GameObject TriggerBody(string name, int layer, float width, float height)
    {
        var go = Host.Prefab(name);
        go.layer = layer;
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(name, width, height);
        go.AddComponent<Rigidbody2D>();
        var col = go.AddComponent<BoxCollider2D>();
        col.size = new Vector2(width, height);
        // As a trigger, the box lets others pass through instead of pushing them.
        col.isTrigger = true;
        return go;
    }

    public static T Bullet<T>(string name, int layer, int damage, float speed, int lifetime) where T : Bullet
    {
        // Every bullet gets a 0.15 by 0.3 trigger box. Damage, speed and integer lifetime come
        // from the caller.
        var b = TriggerBody(name, layer, 0.15f, 0.3f).AddComponent<T>();
        b.damage = damage;
        b.moveSpeed = speed;
        b.lifetime = lifetime;
        return b;
    }

    public static GameObject Part<T>(string name, float size, System.Action<T> stats) where T : BodyPart
    {
        // A body part gets only a sprite and its component, with no collider or rigidbody. The
        // stats callback fills the new component's fields.
        var go = Host.Prefab(name);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(name, size, size);
        stats(go.AddComponent<T>());
        return go;
    }

    public static GameObject PowerUp(string name, params Augment[] augments)
    {
        // A 0.5 square trigger on the PowerUps layer, which Layers() leaves touching only Players
        // among the game layers.
        var go = TriggerBody(name, PowerUps, 0.5f, 0.5f);
        go.AddComponent<global::PowerUp>().augments = augments;
        return go;
    }

    // The HUD: both players' groupers, counters, boss bar, survival and story groupers.
    static HUDPanel Hud(Transform canvas)
    {
        var hud = Panel<HUDPanel>(canvas, "HUDPanel");
        var t = hud.transform;
        // The player grouper uses an empty prefix, giving names like "Sldr_Health". The buddy's
        // gets "Buddy", giving "Sldr_BuddyHealth".
        hud.playerHUDGrouper = Grouper(t, "PlayerHUD", "");
        hud.buddyHUDGrouper = Grouper(t, "BuddyHUD", "Buddy");
        hud.joinTag = Label(t, "JoinTag", "Press A to join");
        hud.questDisplayPrefab = Prefabs.QuestDisplay;
        hud.creditsCounter = Label(t, "Credits", "0");
        hud.metalCounter = Label(t, "Metal", "0");
        hud.augmentsContent = Ui(t, "Augments");

        // The boss grouper holds the name, health and armor sliders, and an image for each of the
        // three body parts.
        hud.bossGrouper = Ui(t, "BossGrouper");
        var b = hud.bossGrouper.transform;
        hud.bossNameTag = Label(b, "BossName", "");
        hud.bossHealthSlider = Slider(b, "Sldr_BossHealth");
        hud.bossArmorSlider = Slider(b, "Sldr_BossArmor");
        hud.bossHeadImage = Image(b, "BossHead");
        hud.bossTorsoImage = Image(b, "BossTorso");
        hud.bossLegsImage = Image(b, "BossLegs");

        // Each survival counter follows its label, which is created without a field to hold it.
        hud.survivalGrouper = Ui(t, "SurvivalGrouper");
        var s = hud.survivalGrouper.transform;
        hud.survivalWaveTag = Label(s, "Wave", "Wave:");
        hud.survivalWaveProgressSlider = Slider(s, "Sldr_WaveProgress");
        Label(s, "SpawnersDestroyedLabel", "$spawnersDestroyed");
        hud.totalSpawnersDestroyedCounter = Label(s, "SpawnersDestroyed", "0");
        Label(s, "AliensKilledLabel", "$aliensKilled");
        hud.totalEnemiesKilledCounter = Label(s, "AliensKilled", "0");

        hud.storyGrouper = Ui(t, "StoryGrouper");
        hud.questViewerScrollContent = Ui(hud.storyGrouper.transform, "QuestViewer");
        return hud;
    }

    static PCHUDGrouper Grouper(Transform parent, string name, string who)
    {
        var go = Ui(parent, name);
        go.AddComponent<CanvasGroup>();
        var g = go.AddComponent<PCHUDGrouper>();
        g.healthHigh = new Color(0.2f, 0.9f, 0.2f); g.healthLow = new Color(0.9f, 0.1f, 0.1f);
        g.heatHigh = new Color(1f, 0.3f, 0f); g.heatLow = new Color(1f, 1f, 0.6f);
        g.info = Ui(go.transform, who + "Info");
        var i = g.info.transform;
        // An empty prefix uses the "Hero" sprite; otherwise the prefix names the sprite. The
        // result is stored in the portait field.
        g.portait = Image(i, who + "Portrait", new Sprite(who == "" ? "Hero" : who, 1f, 1f)).gameObject;
        // The slider maxima (100, 50, 100, 100) match the players' 100 health, 50 armor and 100
        // maximum gun heat.
        g.healthSlider = Slider(i, "Sldr_" + who + "Health", 100);
        g.armorSlider = Slider(i, "Sldr_" + who + "Armor", 50);
        g.heatSlider = Slider(i, "Sldr_" + who + "Heat", 100);
        g.ammoSlider = Slider(i, "Sldr_" + who + "Ammo", 100);
        g.ammoBackground = Image(g.ammoSlider.transform, who + "AmmoBackground");
        g.ammoIcon = Image(g.ammoSlider.transform, who + "AmmoIcon");
        g.augmentsContent = Ui(go.transform, who + "Augments");
        return g;
    }
}
