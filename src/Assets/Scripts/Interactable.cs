/*
 * Contract for objects exposing an interaction event and an Interact method.
 */
using UnityEngine;

public interface IInteractable
{
	event InputManager.InteractAction OnInteract;
	void Interact();
}
