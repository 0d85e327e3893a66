using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pickup that gives its augments to the player who touches it.
/// </summary>
public class PowerUp : MonoBehaviour
{
    // Every power-up in play.
    private static List<PowerUp> powerUps = new List<PowerUp>();

    // The augments given to the player who picks this up.
    public Augment[] augments;

    public static int NumPowerUps
    {
        get { return powerUps.Count; }
    }

    public static void DestroyAllPowerUps()
    {
        foreach(PowerUp p in powerUps.ToArray())
            Destroy(p.gameObject);
    }

    void Awake()
    {
        powerUps.Add(this);
    }

    void OnDestroy()
    {
        powerUps.Remove(this);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        Player player = collision.gameObject.GetComponent<Player>();

        if(player == null)
            return;

        foreach(Augment a in augments)
            player.GiveAugmentFromInspector(a);

        Destroy(gameObject);
    }
}
