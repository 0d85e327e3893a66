using UnityEngine;

public class LevelManager : Manager
{
	/// <summary>
	/// This empty Awake replaces Manager's, so no singleton or static setup runs for this
	/// component.
	/// </summary>
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
	}
}
