/*
 * Normal alien that starts its combat component's Fire loop in Start and otherwise behaves as
 * Alien.
 */
using UnityEngine;

public class AlienNormal : Alien
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(Combat.Fire());
    }

    protected override void Update()
    {
        base.Update();
    }
}
