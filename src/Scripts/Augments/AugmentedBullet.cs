/*
 * Bullet that hands its augments to actors, either on hit or while they are inside a circle around
 * it. In OnEnterArea mode, Start adds a radius graphic as a child, sizes it statically or pulses
 * it, and starts a scan that runs every 0.1 s. In OnHit mode the trigger override applies the
 * augments before the base bullet's damage and self-destroy. After a successful application the
 * bullet can destroy itself and leave a spawned object behind.
 */
using UnityEngine;

public class AugmentedBullet : Bullet
{
    public WhenToApplyAugments whenToApplyAugments;
    [Tooltip("All the layers this augmented bullet will gather collisions from when checking for entries into its area of effect.")]
    public LayerMask applicableLayers;

    [Tooltip("Only relevant if applies On Enter Area.")]
    public float effectRadius;
    public GameObject radiusGraphic;
    public RadiusGraphicStyle radiusGraphicStyle;

    public Augment[] augmentsToApply;

    public bool destroysAfterApplication;
    [Tooltip("The GameObject that this bullet spawns if it's destroyed from applying itself.")]
    public GameObject objectToSpawnOnDestroyFromApplication;

    private GameObject radiusGraphicRef;

    /// <summary>
    /// The scale equals the diameter divided by 10; for example, effectRadius 3 gives 0.6.
    /// </summary>
    private float RadiusTargetScale { get { return (effectRadius * 2) / 10; } }
    /// <summary>
    /// Color is a struct, so the setter writes back a new Color with only the alpha changed.
    /// </summary>
    private float RadiusAlpha { get { return radiusGraphicRef.GetComponent<SpriteRenderer>().color.a; } set { Color color = radiusGraphicRef.GetComponent<SpriteRenderer>().color; radiusGraphicRef.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, value); } }
    private Vector3 RadiusScale { get { return radiusGraphicRef.transform.localScale; } set { radiusGraphicRef.transform.localScale = value; } }
    private float PulseSpeed { get { return 2; } }


    protected override void Start()
    {
        base.Start();
        // OnHit needs no setup here because OnTriggerEnter2D handles it.
        switch (whenToApplyAugments)
        {
            case WhenToApplyAugments.OnEnterArea:
                radiusGraphicRef = Instantiate(radiusGraphic, transform);

                switch (radiusGraphicStyle)
                {
                    case RadiusGraphicStyle.Pulse:
                        radiusGraphicRef.transform.localScale = Vector3.zero;
                        StartCoroutine(PulseRadiusGraphic());
                        break;
                    case RadiusGraphicStyle.Static:
                        radiusGraphicRef.transform.localScale = new Vector3(RadiusTargetScale, RadiusTargetScale, RadiusTargetScale);
                        break;
                }
                
                StartCoroutine(CheckForEntries());
                break;
        }
    }


    protected override void Update()
    {
        base.Update();
    }


    private System.Collections.IEnumerator CheckForEntries()
    {
        while (true)
        {
            // Colliders without an Actor produce null, which ApplyAugments ignores.
            Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, effectRadius, applicableLayers);
            foreach (Collider2D col in cols)
            {
                ApplyAugments(col.GetComponent<Actor>());
            }
            // An actor that stays inside the circle receives the augments again on every scan.
            yield return new WaitForSeconds(0.1f);
        }
    }


    private System.Collections.IEnumerator PulseRadiusGraphic()
    {
        float leniency = 0.001f;
        RadiusAlpha = 1;
        while (true)
        {
            Vector3 curScale = radiusGraphicRef.transform.localScale;
            // Each frame closes PulseSpeed * deltaTime of the gap to the target scale and fades
            // alpha toward zero, about 3.3% per frame at 60 fps.
            RadiusScale = new Vector3(Mathf.Lerp(curScale.x, RadiusTargetScale, PulseSpeed * Time.deltaTime), 
                                      Mathf.Lerp(curScale.y, RadiusTargetScale, PulseSpeed * Time.deltaTime),
                                      Mathf.Lerp(curScale.z, RadiusTargetScale, PulseSpeed * Time.deltaTime));
            RadiusAlpha = Mathf.Lerp(RadiusAlpha, 0, PulseSpeed * Time.deltaTime);

            // Lerp only approaches the target, so the leniency lets a pulse end; it then resets to
            // zero scale and full alpha and pauses 0.1 s.
            if(radiusGraphicRef.transform.localScale.x >= RadiusTargetScale - leniency)
            {
                RadiusScale = Vector3.zero;
                RadiusAlpha = 1;
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return null;
            }
        }
    }


    private void ApplyAugments(Actor a)
    {
        bool appliedAugments = false;
        // The null check sits inside the loop, so a null actor or an empty augment list leaves
        // appliedAugments false and the bullet alive.
        foreach (Augment aug in augmentsToApply)
        {
            if (a != null)
            {
                a.GiveAugmentFromInspector(aug);
                appliedAugments = true;
            }
        }

        if (appliedAugments)
            DestroyFromApplication();
    }


    private void DestroyFromApplication()
    {
        if (destroysAfterApplication)
        {
            if (objectToSpawnOnDestroyFromApplication != null)
                Instantiate(objectToSpawnOnDestroyFromApplication, transform.position, objectToSpawnOnDestroyFromApplication.transform.rotation);
            Destroy(gameObject);
        }
    }


    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        Actor a = collision.gameObject.GetComponent<Actor>();
        // Colliders without an Actor, and every hit in OnEnterArea mode, skip the base handler, so
        // the bullet neither damages nor is destroyed by them.
        if(a != null && whenToApplyAugments == WhenToApplyAugments.OnHit)
        {
            ApplyAugments(a);
            // Unity defers Destroy until the end of the frame, so the base Hurt still runs after a
            // self-destroying application.
            base.OnTriggerEnter2D(collision);
        }
    }


    public enum RadiusGraphicStyle
    {
        Static,
        Pulse
    }


    public enum WhenToApplyAugments
    {
        OnHit,
        OnEnterArea
    }
}
