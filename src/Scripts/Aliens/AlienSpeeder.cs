/*
 * Speeder alien that shakes in place for secondsToPrepareForCharge seconds after Start and only
 * then moves toward its target. PrepareForCharge keeps charge false while it jitters, and
 * MoveToTarget skips the base movement until charge turns true.
 */
using System.Collections;
using UnityEngine;

public class AlienSpeeder : Alien
{
    public float secondsToPrepareForCharge;
    private bool charge;


    protected override void Awake()
    {
        base.Awake();
    }


    protected override void Start()
    {
        base.Start();
        StartCoroutine(PrepareForCharge());
    }


    protected override void Update()
    {
        base.Update();
    }


    protected override void MoveToTarget()
    {
        if (charge)
        {
            base.MoveToTarget();
        }
    }


    private System.Collections.IEnumerator PrepareForCharge()
    {
        float jitterDistance = 0.008f;
        CountdownTimer timer = new CountdownTimer(secondsToPrepareForCharge);
        timer.Start();
        charge = false;
        while (!timer.Finished)
        {
            timer.Update();
            // Moves each axis by up to 0.008 units per frame, scaled by Time.timeScale, so the
            // shake stops when the time scale is 0.
            Vector3 moveVector = new Vector3(Random.Range(-jitterDistance * Time.timeScale, jitterDistance * Time.timeScale), 
                                             Random.Range(-jitterDistance * Time.timeScale, jitterDistance * Time.timeScale), 0);
            transform.Translate(moveVector);
            yield return null;
        }
        charge = true;
    }
}
