/*
 * Destroys its own GameObject once the ParticleSystem fetched in Awake stops being alive.
 */
using UnityEngine;

public class OneShotParticleSystem : MonoBehaviour {
    private ParticleSystem ps;

    void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (!ps.IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
