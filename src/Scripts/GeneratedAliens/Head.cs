using UnityEngine;

public class Head : BodyPart 
{
	public float minimumDistanceFromPlayer;	// how close we can get to the player
	public float alertDistance;	// how close the player has to get for us to attack them
	public float range;	// how close we should get when attacking the player
	/// <summary>
	/// These shots cannot fire until Initialize gives them a Combat owner.
	/// </summary>
	public Combat.Shot[] shots;
}
