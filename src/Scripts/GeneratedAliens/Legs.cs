/*
 * Holds leg settings: a fire-rate range and a move speed.
 */
using UnityEngine;

public class Legs : BodyPart 
{
	public Vector2 rateOfFireRange;
	public float moveSpeed;
}
