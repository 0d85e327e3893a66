/*
 * Projectile that moves along its local up axis at moveSpeed each frame and can slow toward zero.
 * It destroys itself when its lifetime countdown ends or when it enters any trigger, and hurts the
 * entered object's Actor if it has one.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public int damage;
    public float moveSpeed;

    [Tooltip("If you want the bullet to slow down over time, give a value here.")]
    public float slowDownSpeed;
    public int lifetime;

    private CountdownTimer lifeWatch;
    protected Vector3 moveVector;



    protected virtual void Awake()
    {
        moveVector = transform.up * moveSpeed * Time.deltaTime;
    }


    protected virtual void Start()
    {
        lifeWatch = new CountdownTimer(lifetime);
        lifeWatch.Start();
    }


    protected virtual void Update()
    {
        lifeWatch.Update();
        if(slowDownSpeed > 0)
        {
            // Each frame removes the fraction slowDownSpeed * deltaTime of the remaining speed;
            // for example, 0.5 at 60 fps trims about 0.8% per frame.
            moveSpeed = Mathf.Lerp(moveSpeed, 0, slowDownSpeed * Time.deltaTime);
        }
        moveVector = transform.up * moveSpeed * Time.deltaTime;
        transform.position += moveVector;
        if(lifeWatch.Finished)
        {
            Destroy(gameObject);
        }
    }


    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        Actor actor = collision.gameObject.GetComponent<Actor>();
        if (actor != null)
            actor.Hurt(damage);

        Destroy(gameObject);
    }
}
