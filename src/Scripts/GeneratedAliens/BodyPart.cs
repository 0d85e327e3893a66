/*
 * On Awake, stores the parent Alien for subclasses and exposes this object's sprite through
 * Sprite.
 */
using UnityEngine;

public class BodyPart : MonoBehaviour
{
    public Sprite Sprite { get; private set; }


    protected Alien alien;


    private void Awake()
    {
        alien = GetComponentInParent<Alien>();
        Sprite = GetComponent<SpriteRenderer>().sprite;
    }
}
